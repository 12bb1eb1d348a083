using UnityEngine;

/// <summary>
/// The base of the data assets that describe what can be unlocked and placed: a jelly type
/// (JellyBlueprint) or an object (JObjectBlueprint); merge recipes give one as their result.
/// </summary>
public class Blueprint : ScriptableObject
{
}
