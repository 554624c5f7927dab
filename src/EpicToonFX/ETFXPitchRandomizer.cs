/*
 * Once at start, multiplies the AudioSource pitch by a random factor; randomPercent 10 gives a
 * factor between 0.9 and 1.1.
 */
using UnityEngine;

namespace EpicToonFX
{
	public class ETFXPitchRandomizer : MonoBehaviour {
	
		public float randomPercent = 10.0f;
	
		// Use this for initialization
		void Start () {
			transform.GetComponent<AudioSource>().pitch *= (1.0f + Random.Range(-randomPercent / 100.0f, randomPercent / 100.0f));
		}
	}
}
