using UnityEngine;

[System.Serializable] public class Car : MonoBehaviour
{
	public float maximumTurn = 10;
	public float topSpeed = 30;
	public Material brakeLights;
	private bool open = false;

	// Once the flag is open the car answers the throttle and the steering, turning at most
	// maximumTurn degrees a second.
	public void Update(){
		if(open){
			transform.Rotate(Vector3.up, Input.GetAxis("Horizontal") * maximumTurn * Time.deltaTime);
			transform.position += transform.forward * (Input.GetAxis("Vertical") * topSpeed * Time.deltaTime);
		}
	}

	public void Openflag(){
		open = true;
	}

	public void CloseFlag(){
		open = false;
	}
}
