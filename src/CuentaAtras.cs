/*
 * Runs a timed start sequence. Update adds up frame time and, in one-second windows, switches the
 * GUI texture from rojo to amarillo to verde, resizes and moves it, and plays the beep. The paso
 * flags let each window's actions happen once. From 3 to 3.5 seconds a louder, higher beep plays.
 * After 3.5 seconds OpenFlags releases every enemy-tagged car and the Player car, and then the
 * object destroys itself.
 */
using UnityEngine;

[System.Serializable]
public class CuentaAtras : MonoBehaviour 
{
	/// <summary>
	/// Seconds since the first Update. Its value alone picks which phase runs.
	/// </summary>
	float elapsedTime;
	WaypointsCar[] listWaypointsCar;
	public Texture  amarillo;
	public Texture  verde;
	public Texture  rojo;
	
	public float scalex2=0.3f;
	public float scaley2=0.4f;
	public float scalex3=0.52f;
	public float scaley3=0.39f;
	
	float posx2 = 0.4f;
	float posx3 = 0.48f;
	/// <summary>
	/// Update lands in the same time window on many frames, so each flag makes its phase's texture,
	/// scale and beep change happen only on the first of those frames.
	/// </summary>
	bool paso0=false;
	bool paso1=false;
	bool paso2=false;
	bool paso3=false;
	public AudioSource pitido1;
	
	public virtual void Start(){
		
		// Sets the starting position to x 0.4, y 0.7 before the first texture is shown.
		Vector3 position = transform.position;
		position.x=0.4f;
		transform.position = position;
		position = transform.position;
		position.y=0.7f;
		transform.position = position;
	}
	
	public virtual void Update()
	{
		
		elapsedTime += Time.deltaTime;
		
		
		if ( (elapsedTime < 1) && (elapsedTime > 0)){
			if(!paso0){
				//Change image
				Vector3 scale = transform.localScale;
				scale.x=0.2f;
				transform.localScale = scale;
				scale = transform.localScale;
				scale.y=0.34f;
				transform.localScale = scale;
				this.guiTexture.texture= rojo;
				pitido1.Play();
				paso0=true;
			}
		}
		else if( (elapsedTime > 1) && (elapsedTime < 2)) {
			if(!paso1){
				//Change image
				pitido1.Play();
				paso1=true;
				this.guiTexture.texture= amarillo;
				Vector3 scale = transform.localScale;
				scale.x=scalex2;
				transform.localScale = scale;
				scale = transform.localScale;
				scale.y=scaley2;
				transform.localScale = scale;
				Vector3 position = transform.position;
				position.x=posx2;
				transform.position = position;
			}
			
		}
		else if( (elapsedTime > 2) && (elapsedTime < 3)) {
			if(!paso2){
				//Change image
				pitido1.Play();
				paso2=true;
				this.guiTexture.texture= verde;
				Vector3 scale = transform.localScale;
				scale.x=scalex3;
				transform.localScale = scale;
				scale = transform.localScale;
				scale.y=scaley3;
				transform.localScale = scale;
				Vector3 position = transform.position;
				position.x=posx3;
				transform.position = position;
			}
			
		}
		else if((elapsedTime > 3) && (elapsedTime < 3.5f)){
			// The louder, higher beep plays once, from 3 to 3.5 seconds.
			if(!paso3){
				paso3=true;
				//Change image
				this.guiTexture.texture= verde;
				pitido1.volume=3;
				pitido1.pitch=2;
				pitido1.Play();
			}
		}
		else if (elapsedTime > 3.5f ){
			// Unity destroys the object at the end of this frame, so OpenFlags is not reached
			// again.
			OpenFlags();
			GameObject.Destroy(this.gameObject);
            
		}
	}
	
	public virtual void OpenFlags()
         {
			 GameObject[] listCars;
             // Each object found with the enemy tag must carry a WaypointsCar component, and a
             // Player-tagged object must exist, or the GetComponent calls that follow fail.
             listCars = GameObject.FindGameObjectsWithTag("enemy");
             listWaypointsCar = new WaypointsCar[listCars.Length];
             for(int i = 0 ; i < listCars.Length ; i++)
                 listCars[i].GetComponent<WaypointsCar>().Openflag();
             GameObject carGO = GameObject.FindGameObjectWithTag("Player");
             carGO.GetComponent<Car>().Openflag();
         }
	
}
