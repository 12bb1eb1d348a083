/*
 * Owns the data for three characters and spawns or destroys their scene controllers so that only
 * characters in the active realm have one. Characters and CharacterControllers are parallel arrays
 * indexed by character id, and a loaded controller shares the same JCharacter instance through its
 * Data field. Setup reads the current world's realm, so it needs that world to exist.
 */
using UnityEngine;

public class JCharacterManager {
    const int CHARACTER_COUNT = 3;

    public JCharacterController[] CharacterControllers;
    public JCharacter[] Characters;

    public JCharacterManager() {
        Characters = new JCharacter[CHARACTER_COUNT];
        CharacterControllers = new JCharacterController[CHARACTER_COUNT];

        for (int i = 0; i < Characters.Length; i++) {
            Characters[i] = new JCharacter();
            Characters[i].CharacterID = i;
            // Spaces the characters two units apart around zero: with three entries
            // Characters.Length / 2 is 1, giving x values of -2, 0 and 2.
            Characters[i].Position = new Vector2((i - (Characters.Length / 2)) * 2, 0);
        }
    }

    public void Setup() {
        UpdateLoadedCharactersForRealm(Jellies.CurrentWorld.CurrentRealm);
    }

    private void ClearBoneAttachedEffectEmitters(JCharacterController character) {
        if (character != null && character.View != null) {
            // Detaching first keeps objects parented under the chest alive when the controller's
            // GameObject is destroyed.
            character.View.ChestTransform.DetachChildren();
        }
    }

    public void UpdateLoadedCharactersForRealm(Realm realm) {
        for (int i = 0; i < Characters.Length; i++) {
            if (Characters[i].CurrentRealm == realm.Id && CharacterControllers[i] == null) {
                LoadCharacter(i);
            }
            else if (Characters[i].CurrentRealm != realm.Id && CharacterControllers[i] != null) {
                ClearBoneAttachedEffectEmitters(CharacterControllers[i]);
                GameObject.Destroy(CharacterControllers[i].gameObject);
                CharacterControllers[i] = null;
            }

            // Runs for every controller still loaded after the swap, not only the ones just
            // loaded.
            if (CharacterControllers[i] != null) {
                CharacterControllers[i].MoveToCollisionRealm(realm);
            }
        }
    }

    private void LoadCharacter(int characterId) {
        var characterPrefab = Resources.Load(PathForJCharacterId(characterId)) as GameObject;
        // A missing prefab leaves the slot null, so the next realm update tries the load again.
        if (characterPrefab == null)
            return;
        var character = Root.Instantiate<JCharacterController>(characterPrefab.GetComponent<JCharacterController>());
        character.Data = Characters[characterId];
        CharacterControllers[characterId] = character;
    }

    public JCharacterController GetCharacterController(JCharacterId chracterId) {
        return CharacterControllers[(int)chracterId];
    }

    /// <summary>
    /// Linear reference search; returns NONE for null or for a controller this manager does not
    /// hold.
    /// </summary>
    public JCharacterId GetCharacterId(JCharacterController controller) {
        JCharacterId result = JCharacterId.NONE;
        if (controller != null) {
            for (int i = 0; i < CharacterControllers.Length; i++) {
                if (CharacterControllers[i] == controller) {
                    return (JCharacterId)i;
                }
            }
        }
        return result;
    }

    public JCharacter GetCharacter(JCharacterId characterId) {
        return Characters[(int)characterId];
    }

    string PathForJCharacterId(int characterId) {
        switch ((JCharacterId)characterId) {
            case JCharacterId.JONZE:
                return "Characters/Jonze";
            case JCharacterId.XBIRD:
                return "Characters/XBird";
            case JCharacterId.LUX:
                return "Characters/Lux";
            default:
                Debug.LogError("Unknown character id");
                return null;
        }
    }
}
