using UnityEngine;

[System.Serializable] public class GetBrakeMaterial : MonoBehaviour
{
	public void GetFromParent () {
		// Shares its car's brakeLights material. The lights sit at "Body/Lights", so the car is the
		// parent's parent; an enemy's root is the object that holds all the enemies.
		renderer.material = transform.parent.parent.GetComponent<Car>().brakeLights;
	}
}
