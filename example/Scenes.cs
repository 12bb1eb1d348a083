// The host's scene builders: each creates the behaviours that its scene's code reaches, on plain
// GameObjects, and binds the references between them that the code dereferences.
using UnityEngine;

public static class Scenes
{
	public const string First = "Intro";

	public static void Register()
	{
		Player.RegisterScene(First, BuildIntro);
	}

	/// <summary>The first scene: the intro, and the SDK's controller that lives on across scenes.</summary>
	public static void BuildIntro()
	{
		new GameObject("MelreDor", typeof(MelreDor.Controller));
		new GameObject("Intro", typeof(IntroController));
	}
}
