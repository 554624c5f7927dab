/*
 * A pooled line segment drawn between two world points. It uses the LineRenderer on the same
 * GameObject, which Awake caches before SetPoints may be called.
 */
using UnityEngine;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class Rope : MonoBehaviour
    {
        public class Pool : Zenject.MonoMemoryPool<Rope>
        {
        }

        private LineRenderer _lineRenderer;

        public void Awake()
        {
            _lineRenderer = GetComponent<LineRenderer>();
        }

        public void SetPoints(Vector3 v1, Vector3 v2)
        {
            _lineRenderer.SetPositions(new[] {v1, v2});
        }
    }
}
