/*
 * Position and rotation providers for effects. One returns a position fixed at construction, and
 * the other two read a Transform's current position or rotation on each call, so an effect using
 * them follows that object while it moves.
 */
using UnityEngine;

namespace Game.Effects.FXPlayer
{
    public class VectorPositionProvider : IPositionProvider
    {
        /// <summary>
        /// Vector3 is a struct, so this is a copy, and later changes to the caller's vector do not
        /// move the effect.
        /// </summary>
        private readonly Vector3 _position;

        public VectorPositionProvider(Vector3 position)
        {
            _position = position;
        }

        public Vector3 GetPosition()
        {
            return _position;
        }
    }
    
    public class TransformPositionProvider : IPositionProvider
    {
        private readonly Transform _transform;

        public TransformPositionProvider(Transform transform)
        {
            _transform = transform;
        }

        public Vector3 GetPosition()
        {
            return _transform.position;
        }
    }
    
    public class TransformRotationProvider : IRotationProvider
    {
        private readonly Transform _transform;

        public TransformRotationProvider(Transform transform)
        {
            _transform = transform;
        }

        public Quaternion GetRotation()
        {
            return _transform.rotation;
        }
    }
}
