/*
 * Spins the transform every frame by rotateVector degrees per second, about local or world axes
 * depending on rotateSpace.
 */
using UnityEngine;

namespace EpicToonFX
{
	public class ETFXRotation : MonoBehaviour {

        public enum spaceEnum
        {
            Local,
            World
        }
		public spaceEnum rotateSpace;
		[Header("Rotate axises by degrees per second")]
		public Vector3 rotateVector = Vector3.zero;
	
		// Use this for initialization
		void Start () {
		
		}
	
		// Update is called once per frame
		void Update () {
			// Scaling by deltaTime keeps the rate independent of frame rate, so (0, 90, 0) gives a
			// quarter turn per second.
			if(rotateSpace == spaceEnum.Local)
				transform.Rotate(rotateVector * Time.deltaTime);
            if (rotateSpace == spaceEnum.World)
                transform.Rotate(rotateVector * Time.deltaTime, Space.World);
        }
	}
}
