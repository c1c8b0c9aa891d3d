using UnityEngine;

[System.Serializable] public class CrashController : MonoBehaviour
{	
	// Dependencias	
	public SoundController sound;
	private Car car;

	// Eventos de unity
	// http://docs.unity3d.com/Documentation/ScriptReference/Collision.relativeVelocity.html
	public void OnCollisionEnter (Collision collInfo) {
		
		if (enabled && collInfo.contacts.Length > 0) {
			// Ajustamos el volumen en base a la fuerza del impacto y el ángulo de colisión.
			var vol = Mathf.Clamp01(collInfo.relativeVelocity.magnitude * 0.08f); // Ajustado pasando por la fórmula
			// A glancing hit keeps at least 0.3. For example, speed 5 at dot 0 gives 0.4 × 0.3 =
			// 0.12, which becomes 0.56 below.
			vol *= Mathf.Clamp01(0.3f + Mathf.Abs(Vector3.Dot(collInfo.relativeVelocity.normalized, collInfo.contacts[0].normal)));
			// Maps the range 0..1 onto 0.5..1, so every crash is at least half volume.
			vol = vol * 0.5f + 0.5f;

			// Reproducimos el sonido
			StartCoroutine (sound.Crash (vol));
		}
	}

	public void Start () {
		sound = transform.root.GetComponent<SoundController>();
		car = transform.GetComponent<Car>();
	}
}
