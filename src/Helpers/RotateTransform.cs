using UnityEngine;

namespace Game.Helpers
{
    /// <summary>
    /// Spins its transform about the z axis while enabled.
    /// </summary>
    public class RotateTransform : MonoBehaviour
    {
        // Degrees per second; negative turns clockwise.
        public float Speed = 180f;

        private void Update()
        {
            transform.localRotation = transform.localRotation * Quaternion.Euler(0f, 0f, Speed * Time.deltaTime);
        }
    }
}
