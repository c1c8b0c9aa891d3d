using UnityEngine;

[System.Serializable] public class WaypointsCar : MonoBehaviour
{
	public int total_waypoints = 0;
	public int num_vueltas = 0;
	public int position;
	public float speed = 20;
	public float reach = 10;
	private Transform waypoints;
	private int next = 0;
	private bool open = false;

	// The track's waypoints are the children of "Waypoints", in the order they are driven.
	public void Start(){
		waypoints = GameObject.Find("Waypoints").transform;
	}

	// Counts each waypoint that the car passes, in order, lap after lap; after Openflag an enemy
	// drives itself from one to the next.
	public void Update(){
		Transform waypoint = waypoints.GetChild(next);
		if(open){
			transform.position = Vector3.MoveTowards(transform.position, waypoint.position, speed * Time.deltaTime);
		}
		if(Vector3.Distance(transform.position, waypoint.position) < reach){
			total_waypoints++;
			next = (next + 1) % waypoints.childCount;
		}
	}

	public void Openflag(){
		open = true;
	}
}
