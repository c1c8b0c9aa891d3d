using UnityEngine;

[System.Serializable] public class GetBrakeMaterial : MonoBehaviour
{
	public void GetFromParent () {
		// Shares the root Car's brakeLights material, since parent.root is the same as root.
		renderer.material = transform.parent.root.GetComponent<Car>().brakeLights;
	}
}
