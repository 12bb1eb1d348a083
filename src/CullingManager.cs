using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A sub-component of the game root (Jellies.cullingManager) that renders the sections of the
/// current realm that the game camera sees, after every frame: a section coming into view loads
/// its objects' views, one going out of view unloads them. The characters in the sections shown
/// are active, the others wait.
/// </summary>
[System.Serializable]
public class CullingManager : SubComponent
{
	List<Section> rendered = new List<Section>();
	List<Section> inView = new List<Section>();

	public override void LateTick()
	{
		Rect frustum = SingleMasterBehaviour<GameCamera>.Instance.GetFrustum();
		Vector2i size = Jellies.Settings.SectionSize;
		SectionManager sectionManager = Jellies.CurrentWorld.CurrentRealm.SectionManager;
		inView.Clear();
		for (int row = Mathf.FloorToInt(frustum.yMin / size.Y); row * size.Y < frustum.yMax; row++)
		{
			for (int column = Mathf.FloorToInt(frustum.xMin / size.X); column * size.X < frustum.xMax; column++)
			{
				inView.Add(sectionManager.SectionAtPosition(new Vector2(column * size.X, row * size.Y)));
			}
		}
		foreach (Section section in rendered)
		{
			if (section.Visible && !inView.Contains(section))
			{
				section.Visible = false;
				section.OnStopRender();
			}
		}
		foreach (Section section in inView)
		{
			if (!section.Visible)
			{
				section.Visible = true;
				section.OnStartRender();
			}
			section.OnRender(frustum);
		}
		List<Section> last = rendered;
		rendered = inView;
		inView = last;
		// A character runs while its section is shown, and stops (its object put away) while not.
		foreach (JCharacterController character in Jellies.CharacterManager.CharacterControllers)
		{
			if (character != null)
			{
				bool shown = rendered.Contains(sectionManager.SectionAtPosition(character.Data.Position));
				character.gameObject.SetActive(shown);
				character.Active = shown;
			}
		}
	}
}
