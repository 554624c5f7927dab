/*
 * Shows or hides the building-range indicator and moves it to the player entity each frame, so the
 * cursor can measure its placement range from the player.
 */
using Game.Managers.EntityManager;
using UnityEngine;
using Zenject;

namespace Game.Managers.BuildingManager
{
    public class BuildingRadius : MonoBehaviour
    {
        private EntityManager.EntityManager _entityManager;
        [Inject]
        public void Construct(EntityManager.EntityManager entityManager)
        {
            _entityManager = entityManager;
            // Starts hidden until a manager calls Show.
            gameObject.SetActive(false);
        }
        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void LateUpdate()
        {
            // LateUpdate runs only while the object is active. With no player entity, the
            // indicator keeps its last position.
            if (_entityManager.PlayerEntity != null)
            {
                transform.position = _entityManager.PlayerEntity.GetTransform().position;
            }
        }
    }
}
