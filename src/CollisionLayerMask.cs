/*
 * Named unions of CollisionLayer flags used as hit-test masks; CharacterLayerMask is the character
 * collision update mask without JellyBehaviourObjects.
 */
using UnityEngine;

public static class CollisionLayerMask {

    public static CollisionLayer CharacterCollisionUpdateLayerMask =
        CollisionLayer.Jellies
        | CollisionLayer.World
        | CollisionLayer.BlockingObjects
        | CollisionLayer.JellyBehaviourObjects
        | CollisionLayer.MovingPlatforms;

    public static CollisionLayer CharacterLayerMask =
        CollisionLayer.Jellies
        | CollisionLayer.World
        | CollisionLayer.BlockingObjects
        | CollisionLayer.MovingPlatforms;

    public static CollisionLayer AllJelliesMask =
        CollisionLayer.Jellies | CollisionLayer.JellyPassthrough;

    public static CollisionLayer AllObjectsMask =
        CollisionLayer.Objects
        | CollisionLayer.BlockingObjects
        | CollisionLayer.CollectibleObjects
        | CollisionLayer.JellyBehaviourObjects
        | CollisionLayer.ClimbableObjects
        | CollisionLayer.MovingPlatforms;

    public static CollisionLayer ObjectCollisionFeedback =
        CollisionLayer.BlockingObjects
        | CollisionLayer.JellyBehaviourObjects
        | CollisionLayer.MovingPlatforms;

    /// <summary>
    /// Static initializers run in textual order, so this must stay below AllJelliesMask and
    /// AllObjectsMask; moved above them it would combine their default zero values.
    /// </summary>
    public static CollisionLayer ObjectsAndJelliesMask = AllJelliesMask | AllObjectsMask;

}
