using UnityEngine;
using System.Collections;

[System.Serializable] public class SoundController : MonoBehaviour
{
	// Plays the car's crash sound at the given volume.
	public IEnumerator Crash(float volume){
		audio.volume = volume;
		audio.Play();
		yield break;
	}
}
