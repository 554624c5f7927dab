/*
 * Fades the Light on the same GameObject linearly to zero over life seconds, and with
 * killAfterLife set removes the Light component once it is dark.
 */
using UnityEngine;
namespace EpicToonFX
{
	public class ETFXLightFade : MonoBehaviour
	{
		Light li;
		float initIntensity = 0;
		[Header("Seconds to dim the light")]
		public float life = 0.2f;
		public bool killAfterLife = true;

		void Start ()
		{
			if ((bool)gameObject.GetComponent<Light>()) {
				li = gameObject.GetComponent<Light> ();
				initIntensity = li.intensity;
			} else {
				print ("No light object found on " + gameObject.name);
			}
		}

		void Update ()
		{
			if ((bool)gameObject.GetComponent<Light>()) {
				// Example: initial intensity 2, life 0.2, 60 fps subtracts about 0.167 per frame,
				// reaching zero after roughly 12 frames.
				li.intensity -= initIntensity * (Time.deltaTime / life);
				if (killAfterLife) {
					if (li.intensity <= 0) {
						Destroy (gameObject.GetComponent<Light> ());
					}
				}
			}
		}
	}
}
