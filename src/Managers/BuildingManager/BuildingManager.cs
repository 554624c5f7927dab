/*
 * Coordinates building placement using an availability handler, the placement cursor and the
 * radius indicator. It starts placement only for available entity types, showing both cursor and
 * radius. Initialize must run before use: it subscribes to the cursor's complete and cancel events
 * and asks the server for unlocked buildings, and Dispose undoes the subscriptions. Completion is
 * reported as an analytics signal. After one frame the same building is reopened if Left Shift is
 * held and the type is still available, otherwise the radius is hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Managers.AsyncManager;
using Game.Managers.BuildingManager.Interfaces;
using Game.Managers.ConnectionManager;
using UnityEngine;
using Zenject;
using static Game.Managers.BuildingManager.BuildingConfiguration;
using ServerDefinitions;

namespace Game.Managers.BuildingManager
{
    public class BuildingManager : IBuildingManager, IInitializable, IDisposable
    {
        private readonly AsyncManager.AsyncManager _asyncManager;
        private readonly BuildingAviabilityHandler _buildingAviabilityHandler;
        private readonly IBuildingCursor _buildingCursor;
        private readonly BuildingRadius _buildingRadius;
        private readonly ConnectionManager.ConnectionManager _connectionManager;
        private readonly SignalBus _signalBus;

        public BuildingManager(ConnectionManager.ConnectionManager connectionManager,
            BuildingAviabilityHandler buildingAviabilityHandler, IBuildingCursor buildingCursor,
            AsyncManager.AsyncManager asyncManager, BuildingRadius buildingRadius, SignalBus signalBus)
        {
            _connectionManager = connectionManager;
            _buildingAviabilityHandler = buildingAviabilityHandler;
            _buildingCursor = buildingCursor;
            _asyncManager = asyncManager;
            _buildingRadius = buildingRadius;
            _signalBus = signalBus;
        }

        /// <summary>
        /// Delegates to the availability handler, which owns all visibility and availability state.
        /// </summary>
        public bool IsHidden(BuildingDef def)
        {
            return _buildingAviabilityHandler.IsHidden(def);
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
        /// Returns false and shows nothing when the type is unavailable, so callers can tell
        /// whether placement began.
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

        public void Dispose()
        {
            _connectionManager.UnlistenMessage(MessageType.BuildResponse, OnBuildResponse);
            _buildingCursor.BuildingCancelled -= OnBuildingCancelled;
            _buildingCursor.BuildingComplete -= OnBuildingComplete;
        }

        public void Initialize()
        {
            _connectionManager.ListenMessage(MessageType.BuildResponse, OnBuildResponse);
            _buildingCursor.BuildingCancelled += OnBuildingCancelled;
            _buildingCursor.BuildingComplete += OnBuildingComplete;
            // The unlocked-buildings request is sent once, after the listeners are registered.
            _connectionManager.SendMessage(new NetworkMessage
            {
                MessageType = MessageType.RequestUnlockedBuildings,
                Content = new RequestUnlockedBuildings()
            });
        }

        private void OnBuildingComplete(BuildingDef obj)
        {
            // Action is the lower-case entity type name and the "target" parameter is the type
            // name as written.
            _signalBus.Fire(new SimpleAnalyticsSignal
            {
                Category = "building",
                Action = obj.EntityType.ToString().ToLower(),
                EventName = "build",
                Parameters = new Dictionary<string, string>()
                {
                    {"target", obj.EntityType.ToString()}
                }
            });
            // The follow-up runs as a coroutine because the cursor calls Hide right after raising
            // BuildingComplete. A synchronous reopen would be undone by that Hide.
            _asyncManager.StartCoroutine(OnBuildingCompleteCoroutine(obj));
        }

        public IEnumerator OnBuildingCompleteCoroutine(BuildingDef buildingDef)
        {
            // Waiting for the end of frame lets the cursor's Hide finish before Show can run
            // again.
            yield return new WaitForEndOfFrame();
            if (Input.GetKey(KeyCode.LeftShift))
            {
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

        /// <summary>
        /// Cancelling only hides the radius, since the cursor has already hidden itself.
        /// </summary>
        private void OnBuildingCancelled(BuildingDef obj)
        {
            _buildingRadius.Hide();
        }

        private void OnBuildResponse(NetworkMessage obj)
        {
            var message = (BuildResponse)obj.Content;
        }
    }
}
