/*
 * Mobile variant of the building manager, with the same availability checks, start and cancel
 * handling and unlocked-buildings request on Initialize. Placement chaining is driven by the
 * "build and enable" button instead of a held key. Clicking that button sets a flag. When the
 * cursor then reports completion, a coroutine waits one frame and reopens the same building if the
 * flag is set and the type is still available. The flag is cleared when this happens. Any other
 * completion or cancellation hides the radius.
 */
using System;
using System.Collections;
using Game.Managers.AsyncManager;
using Game.Managers.BuildingManager.Interfaces;
using Game.Managers.ConnectionManager;
using Game.UI.BuildingCursor;
using UnityEngine;
using Zenject;
using static Game.Managers.BuildingManager.BuildingConfiguration;
using ServerDefinitions;

namespace Game.Managers.BuildingManager
{
    public class BuildingManagerMobile : IBuildingManager, IInitializable, IDisposable
    {
        private readonly AsyncManager.AsyncManager _asyncManager;
        private readonly BuildingAviabilityHandler _buildingAviabilityHandler;
        private readonly UIBuildingCursor _uiBuildingCursor;
        private readonly IBuildingCursor _buildingCursor;
        private readonly BuildingRadius _buildingRadius;
        private readonly ConnectionManager.ConnectionManager _connectionManager;
        /// <summary>
        /// Set only by OnBuildAndEnable and cleared only in the completion coroutine, so it stays
        /// set until a build completes.
        /// </summary>
        private bool _isEnableBuilding;

        public BuildingManagerMobile(ConnectionManager.ConnectionManager connectionManager,
            BuildingAviabilityHandler buildingAviabilityHandler, IBuildingCursor buildingCursor,
            AsyncManager.AsyncManager asyncManager, BuildingRadius buildingRadius, UIBuildingCursor uiBuildingCursor)
        {
            _connectionManager = connectionManager;
            _buildingAviabilityHandler = buildingAviabilityHandler;
            _buildingCursor = buildingCursor;
            _asyncManager = asyncManager;
            _buildingRadius = buildingRadius;
            _uiBuildingCursor = uiBuildingCursor;
        }

        /// <summary>
        /// Mirrors Initialize so that no handler outlives the manager.
        /// </summary>
        public void Dispose()
        {
            _connectionManager.UnlistenMessage(MessageType.BuildResponse, OnBuildResponse);
            _buildingCursor.BuildingCancelled -= OnBuildingCancelled;
            _buildingCursor.BuildingComplete -= OnBuildingComplete;
            _uiBuildingCursor.ButtonBuildAndEnable.onClick.RemoveListener(OnBuildAndEnable);
        }

        public void Initialize()
        {
            _connectionManager.ListenMessage(MessageType.BuildResponse, OnBuildResponse);
            _buildingCursor.BuildingCancelled += OnBuildingCancelled;
            _buildingCursor.BuildingComplete += OnBuildingComplete;
            // The same button also triggers the cursor's Build, so the click both sends the real
            // request and arms reopening.
            _uiBuildingCursor.ButtonBuildAndEnable.onClick.AddListener(OnBuildAndEnable);
            _connectionManager.SendMessage(new NetworkMessage
            {
                MessageType = MessageType.RequestUnlockedBuildings,
                Content = new RequestUnlockedBuildings()
            });
        }

        public bool IsHidden(BuildingDef def)
        {
            return _buildingAviabilityHandler.IsHidden(def);
        }

        

        /// <summary>
        /// Deferred to a coroutine because the cursor hides itself right after raising
        /// BuildingComplete.
        /// </summary>
        private void OnBuildingComplete(BuildingDef obj)
        {
            _asyncManager.StartCoroutine(OnBuildingCompleteCoroutine(obj));
        }

        public IEnumerator OnBuildingCompleteCoroutine(BuildingDef buildingDef)
        {
            // Waiting for the end of frame lets the cursor's Hide run before RequestStartBuilding
            // shows it again.
            yield return new WaitForEndOfFrame();
            if (_isEnableBuilding)
            {
                _isEnableBuilding = false;
                if (IsCanBuild(buildingDef.EntityType))
                {
                    RequestStartBuilding(buildingDef);
                }
                else
                {
                    _buildingRadius.Hide();
                }
            }
            else
            {
                _buildingRadius.Hide();
            }
        }

        private void OnBuildingCancelled(BuildingDef obj)
        {
            _buildingRadius.Hide();
        }

        public bool IsCanBuild(EntityType entityType)
        {
            return _buildingAviabilityHandler.IsAviable(entityType);
        }

        public bool IsCanBuild(BuildingDef buildingDef)
        {
            return IsCanBuild(buildingDef.EntityType);
        }

        /// <summary>
        /// Returns false without showing the cursor or radius when the type is unavailable.
        /// </summary>
        public bool RequestStartBuilding(BuildingDef buildingDef)
        {
            if (IsCanBuild(buildingDef))
            {
                _buildingCursor.Show(buildingDef);
                _buildingRadius.Show();
                return true;
            }

            return false;
        }

        public void OnBuildAndEnable()
        {
            _isEnableBuilding = true;
        }

        private void OnBuildResponse(NetworkMessage obj)
        {
            var message = (BuildResponse)obj.Content;
        }
    }
}
