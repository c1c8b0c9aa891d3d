using UnityEngine;
using System.Collections;

[System.Serializable] public class ContadorVueltas : MonoBehaviour
{
	public GameObject winnerIndicator;
	public GameObject looserIndicator;
	/// <summary>
	/// Starts at -1 so the first crossing (num_vueltas 0) counts. The finish branch leaves
	/// num_vueltas at 2, so later entries match this value and cannot finish the race again.
	/// </summary>
	private int numVuAnt = -1;
	private int numWaypointsAnt = 0;
	private bool finish = false;
	private GameObject cam;
	private GameObject car;
	private Vector3 actualPos;
	private Vector3 wantedPos;
	private float speed = 0.3f;
	private GameObject enemy;
	private float startTime;
	private float journeyLength;
	public bool isReverse;
	
	public void Start(){
		
		GetObjects();
	}
	
	/// <summary>
	/// Keeps retrying the lookup until both the camera and the player car are found.
	/// </summary>
	public void Update(){
		if(cam==null || car==null){
			GetObjects();
		}else{
			if(finish){
				// Lerp clamps at 1, so the camera stops at wantedPos. At 0.3 units per second over
				// about 53.9 units, the move takes roughly 180 s.
				var distCovered = (Time.time - startTime) * speed;
				var fracJourney = distCovered / journeyLength;
				cam.transform.position = Vector3.Lerp(actualPos, wantedPos, fracJourney);
				
				// This is reapplied every frame after the finish, so the player car keeps slowing
				// down.
				car.rigidbody.drag = 2;
			} 
		}
	}
	
	public void OnTriggerEnter(Collider other){

		// Waypoints passed since the last counted crossing keep the crossing at the start line, and the
		// other colliders of a car that already crossed, from counting as a lap.
		if(other.gameObject.transform.parent.tag == "Player" && other.gameObject.transform.parent.GetComponent<WaypointsCar>().total_waypoints > numWaypointsAnt){
			int vuelta = other.gameObject.transform.parent.GetComponent<WaypointsCar>().num_vueltas;
			var position = other.gameObject.transform.parent.GetComponent<WaypointsCar>().position;
			if(vuelta != numVuAnt){
				numVuAnt = vuelta;
				numWaypointsAnt = other.gameObject.transform.parent.GetComponent<WaypointsCar>().total_waypoints;
				vuelta++;
				// This is reached when the stored count was 2, which is the third counted
				// crossing.
				if(vuelta == 3){
					Finish();
					UnlockContent(position);
					StartCoroutine(GoCircuitSelectionMenu(3));
				}else{
					other.gameObject.transform.parent.GetComponent<WaypointsCar>().num_vueltas = vuelta;
					GameObject.Find("GuiTurns").GetComponent<GUIText>().guiText.text = "Turn "+vuelta+"/3";
				}
			}
		}else if(other.gameObject.tag == "enemy"){
			if(other.gameObject.GetComponent<WaypointsCar>().total_waypoints > 0)
			{
				enemy = other.gameObject;
				int vueltaEnemy = enemy.GetComponent<WaypointsCar>().num_vueltas;
				vueltaEnemy ++;
				enemy.GetComponent<WaypointsCar>().num_vueltas = vueltaEnemy;
				// The enemy count has no repeat guard. Drag is raised only on its first crossing.
				if(vueltaEnemy == 1){
					enemy.rigidbody.drag = 10;
				}
			}
		}
	}
	
	public void Finish(){
		startTime = Time.time;
		cam.SendMessage("FinishTurns");
		car.SendMessage("CloseFlag");
		finish = true;
		actualPos = cam.transform.position;
		// The camera rises 20 and backs 50 along z, on the side set by the track direction. The
		// distance is sqrt(20² + 50²) ≈ 53.85.
		if(isReverse){
			wantedPos = new Vector3(actualPos.x, actualPos.y + 20, actualPos.z + 50);
		}else{
			wantedPos = new Vector3(actualPos.x, actualPos.y + 20, actualPos.z - 50);
		}
		journeyLength = Vector3.Distance(actualPos, wantedPos);
	}
	
	public void GetObjects(){
		cam = GameObject.Find("Main Camera");		
		car = GameObject.FindGameObjectWithTag("Player");
	}
	
	
	//carga la seleccion del circuito al acabar la prueba
	public IEnumerator GoCircuitSelectionMenu(float time) {
		yield return new WaitForSeconds(time);
		Application.LoadLevel("CircuitSelector");
	}

	//if the race was won, unlock the next circuit (or the next level after the last circuit)
	public void UnlockContent(int position) {
		if(position == 1){	//if adversaries were defeated
			Instantiate(winnerIndicator, new Vector3(0, 0, 400), Quaternion.identity);
			// Circuit 6 ends a level. For example, level 0 and circuit 6 unlock "level1" and
			// "1.1". Level 0 and circuit 2 unlock "0.3".
			if(PlayerPrefs.GetInt("actualCircuit", 1) == 6){
				Debug.Log("Nuevo nivel desbloqueado");
				PlayerPrefs.SetInt("level" + (PlayerPrefs.GetInt("actualLevel", 0) + 1), 1);	//increment high levels by 1
				PlayerPrefs.SetInt((PlayerPrefs.GetInt("actualLevel", 0) + 1)+".1", 1);
			}else{
				PlayerPrefs.SetInt((PlayerPrefs.GetInt("actualLevel", 0))+"."+(PlayerPrefs.GetInt("actualCircuit", 1) + 1), 1);
			}
		}else{ //if adversaries won
			Instantiate(looserIndicator, new Vector3(0, 0, 400), Quaternion.identity);
			// 2 and 3 have their own endings: "2nd", "3rd", then "4th".
			GameObject.Find("Info").guiText.text = position + (position == 2 ? "nd" : position == 3 ? "rd" : "th");
		}
		
	}
}
