using UnityEngine;

[System.Serializable] public class CameraFollow : MonoBehaviour
{
	public float distance = 10;
	public float height = 5;
	private bool following = true;

	// Keeps the camera behind the player's car until the race is finished.
	public void Update(){
		GameObject car = GameObject.FindGameObjectWithTag("Player");
		if(following && car != null){
			transform.position = car.transform.position - car.transform.forward * distance + Vector3.up * height;
		}
	}

	public void FinishTurns(){
		following = false;
	}
}
