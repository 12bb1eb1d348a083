/// <summary>
/// One of the character controls of the game GUI (GUIManager hands them to CharacterMode); no
/// caller uses a member of it yet.
/// </summary>
public class CharacterControl : MasterBehaviour
{
}
