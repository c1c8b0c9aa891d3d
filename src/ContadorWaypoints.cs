/*
 * Ranks the race cars about every tenth of a second. The first tick past 0.1 seconds collects each
 * enemy's WaypointsCar, with the player's added, into one array. Later ticks sort that array by
 * waypoints passed and write each car's 1-based position.
 */
using UnityEngine;

[System.Serializable] public class ContadorWaypoints : MonoBehaviour
{
	private WaypointsCar[] listWaypointsCar;
	private float elapsed_time = 0;

	public void Update(){
	
	elapsed_time += Time.deltaTime;
	if(elapsed_time > 0.1f) {
			if(listWaypointsCar != null)
				CheckWinner();
			else
				GetCarList();
	
			elapsed_time = 0;
     }
	}

	public void CheckWinner() {
		
		int i;
		int x;
		int numWayA;
		int numWayB;
		WaypointsCar temp;
		for(i = 0; i<listWaypointsCar.Length; i++)
		{
			for(x = i; x<listWaypointsCar.Length; x++)
			{
				numWayA = listWaypointsCar[i].total_waypoints;
				numWayB = listWaypointsCar[x].total_waypoints;
				// Swapping whenever slot x has more waypoints leaves the leader at index 0, so it
				// gets position 1.
				if(numWayB > numWayA)
				{
					temp = listWaypointsCar[i];
					listWaypointsCar[i] = listWaypointsCar[x];
					listWaypointsCar[x] = temp;
				}
			}
		}
		
		for(i = 0; i<listWaypointsCar.Length; i++)
		{
			listWaypointsCar[i].position = i + 1;
		
		}
	}
	
	public void GetCarList(){
		
		GameObject[] listcars = GameObject.FindGameObjectsWithTag("enemy");
		listWaypointsCar = new WaypointsCar[listcars.Length + 1];
		for(int i=0; i<listcars.Length; i++){
		listWaypointsCar[i] = listcars[i].GetComponent<WaypointsCar>();
		}
		
		listWaypointsCar[listcars.Length] = GameObject.FindGameObjectWithTag("Player").GetComponent<WaypointsCar>();

	}
}
