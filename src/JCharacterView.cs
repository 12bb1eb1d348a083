/*
 * Drives the character's mesh: it picks the material, flips and turns the mesh to face left, right
 * or back, and shows or hides the renderer. Setup must run before Center or any facing call,
 * because it assigns renderer and meshTrans.
 */
using UnityEngine;

[System.Serializable]
public class JCharacterView : SubComponent {
    SkinnedMeshRenderer renderer;
    Transform meshTrans;
    public Transform ChestTransform;
    float localRotationOffset = 0;

    public Vector3 Center {
        get {
            return renderer.bounds.center;
        }
    }

    public float FaceAngle = 90;

    public JCharacterView() {
    }


    public override void Setup() {
        var controller = master as JCharacterController;
        renderer = master.GetComponentInChildren<SkinnedMeshRenderer>();
        var name = controller.Blueprint.Name;
        var highEnd = Jellies.DevicePerformance.IsAtleastSemiHighEnd() ? "_highend" : string.Empty;
        // The path is built from the blueprint name, so a name of Lux on a semi-high-end device
        // loads CharacterMaterials/LuxMaterial_highend.
        renderer.material = Resources.Load("CharacterMaterials/" + name + "Material" + highEnd) as Material;
        renderer.material.SetFloat("_FixedZ", controller.GetZ());
        meshTrans = renderer.rootBone;
    }

    public void FaceLeft() {
        // Facing changes the root bone's parent. Facing left mirrors its x scale rather than only
        // rotating it. With the default FaceAngle of 90, the stored offset is 0.
        meshTrans.parent.localScale = new Vector3(-1f, 1f, 1f);
        meshTrans.parent.eulerAngles = new Vector3(0, -90f, 0);
        localRotationOffset = FaceAngle - 90;
    }

    public void FaceRight() {
        meshTrans.parent.localScale = new Vector3(1f, 1f, 1f);
        meshTrans.parent.eulerAngles = new Vector3(0, 90f, 0);
        localRotationOffset = FaceAngle - 90;
    }

    public void FaceBack() {
        meshTrans.parent.localScale = new Vector3(1f, 1f, 1f);
        meshTrans.parent.eulerAngles = new Vector3(0, 90f, 0);
        localRotationOffset = 0;
    }

    public override void LateTick() {
        // On every late tick, the yaw offset is composed onto whatever local rotation the root
        // bone has at that moment.
        meshTrans.localRotation = Quaternion.Euler(0, localRotationOffset, 0) * meshTrans.localRotation;
    }

    public void Hide() {
        renderer.enabled = false;
    }

    public void Show() {
        renderer.enabled = true;
    }
}
