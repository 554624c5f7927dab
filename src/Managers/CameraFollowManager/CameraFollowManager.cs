/*
 * Each late frame, while a player entity exists, places the main camera at the player's position
 * pulled back ten units on z. It adds an optional look-ahead toward the input look direction and a
 * decaying shake offset, then rounds x and y. Shake seeds the offset, and LateTick shrinks it and
 * re-randomises its direction every frame.
 */
using System;
using Game.Managers.CameraManager;
using Game.Managers.EntityManager;
using Game.Managers.InputManager;
using Game.Managers.SettingsManager;
using Frost;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Zenject;
using Random = UnityEngine.Random;

namespace Game.Managers.CameraFollowManager
{
    public class CameraFollowManager : ILateTickable
    {
        private readonly MainCamera _camera;
        private readonly EntityManager.EntityManager _entityManager;
        private readonly IInputManager _inputManager;
        private readonly float _maxOffset;
        private readonly SettingsManager.SettingsManager _settingsManager;

        /// <summary>
        /// Zero means no shake. Shake gives it a length of at most one, and LateTick decays it.
        /// </summary>
        private Vector3 _shakeOffset;

        public CameraFollowManager(EntityManager.EntityManager entityManager, MainCamera camera,
            IInputManager inputManager, float maxOffset, SettingsManager.SettingsManager settingsManager)
        {
            _entityManager = entityManager;
            _camera = camera;
            _inputManager = inputManager;
            _maxOffset = maxOffset;
            _settingsManager = settingsManager;
        }


        public void LateTick()
        {
            if (_entityManager.PlayerEntity != null)
            {
                // The length is kept but scaled by a random unit-circle point and by (1 -
                // 2·deltaTime), so the offset shrinks and jitters. At deltaTime 0.016 that factor
                // is 0.968, and the random point can only reduce the length further.
                if (_shakeOffset.sqrMagnitude > 0)
                {
                    _shakeOffset = _shakeOffset.magnitude * UnityEngine.Random.insideUnitCircle *
                                   (1 - Time.deltaTime * 2);
                }

                if (_settingsManager.CameraMovement)
                {
                    // The look-ahead is 10% of the look direction, clamped to _maxOffset. A look
                    // vector of (40, 0) becomes (4, 0), then (3, 0) with the installer's default
                    // of 3.
                    _camera.GetView().transform.position = RoundCameraCoords(_entityManager.PlayerEntity.GetTransform().position +
                                                           Vector3.back * 10 + Vector3.ClampMagnitude(
                                                               (Vector3) (_inputManager.GetLookDirection() * 0.1f),
                                                               _maxOffset) + _shakeOffset);
                }
                else
                {
                    _camera.GetView().transform.position = RoundCameraCoords(_entityManager.PlayerEntity.GetTransform().position +
                                                           Vector3.back * 10 + _shakeOffset);
                }
            }
        }

        /// <summary>
        /// Rounds x and y to 0.01 units and leaves z as it is.
        /// </summary>
        private Vector3 RoundCameraCoords(Vector3 vector3)
        {
            vector3.x = (float) Math.Round(vector3.x, 2);
            vector3.y = (float) Math.Round(vector3.y, 2);
            return vector3;
        }

        public void Shake()
        {
            // When the CameraShake setting is off, the offset stays as it is and no new shake
            // starts.
            if (_settingsManager.CameraShake)
            {
                // Produces a random point within radius one on the x/y plane.
                _shakeOffset = UnityEngine.Random.insideUnitCircle * Vector3.one;
            }
        }
    }
}
