using UnityEngine;
using System.Collections.Generic;


public class LoadingAnimation : MasterBehaviour {

	// Serialized fields
	public Material[] Materials;
	public List<Material> materialList;

	//List for materials ready to be re-used, will swap with other material list once far in rotation.
	public List<Material> usedMaterialList;


	private float lastHidden;

	private int count =0;

	/// <summary>
	/// lastHidden starts at -100 so IsHidden reports false until changeMaterial has been called at
	/// least twice.
	/// </summary>
	public override void Init(){
		lastHidden = -100;
		count = 0;
	}

	public override void Setup(){
		materialList = new List<Material>(Materials);
		usedMaterialList = new List<Material>();
		changeMaterial();
	}

	public void changeMaterial(){
		//we have destinct materials, so swap array back around.
		if (materialList.Count != 0) {
			// Random.Range with int arguments excludes the upper bound, so the index always falls
			// inside the list.
			int random = UnityEngine.Random.Range (0, materialList.Count);
			Material selectedMaterial = materialList [random];
			GetComponent<Renderer>().material = selectedMaterial;
			usedMaterialList.Add (selectedMaterial);
			// Moving the picked material to the used list means no material repeats until every
			// one has been shown once.
			materialList.Remove (selectedMaterial);
		}
		//Did not have enough materials to last a full rotation, need to add to the back of the queue.
		if (materialList.Count == 0) {
			List<Material> temp = materialList;
			materialList = usedMaterialList;
			usedMaterialList = temp;
		}
		count++;

		//For my machine the loading sometimes takes 0.5 seconds, by this point in the rotation its always invisible
		if (count >= 2) {
			lastHidden = Time.time;
		}
			
	}

	/// <summary>
	/// Hidden only for 0.1 seconds after a swap; callers must poll every frame to catch that
	/// window.
	/// </summary>
	public bool IsHidden(){
		return (UnityEngine.Time.time - lastHidden) < 0.1f;
	}
}
