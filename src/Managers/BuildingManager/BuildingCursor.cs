/*
 * Shows a sprite of the chosen building that follows the mouse, and places the building through
 * the server. Show sets the definition and sprite and activates the object. Each LateUpdate then
 * snaps the mouse position by the definition's BuildMode, sends a test build request when the
 * position moves, sends a real request on left click, and cancels on the cancel button. Server
 * build responses either tint the sprite by validity or, on a confirmed real build, raise
 * BuildingComplete and hide. The cursor also cancels when the availability signal reports its
 * building unavailable.
 */
using System;
using Game.Managers.BuildingManager.Interfaces;
using Game.Managers.BuildingManager.Signals;
using Game.Managers.CameraManager;
using Game.Managers.ConnectionManager;
using Game.Managers.InputManager;
using Game.Managers.SpriteAtlasManager;
using ServerDefinitions;
using UnityEngine;
using Zenject;
using Input = UnityEngine.Input;

namespace Game.Managers.BuildingManager
{
    public class BuildingCursor : MonoBehaviour, IBuildingCursor, IInitializable
    {
        public event Action<BuildingConfiguration.BuildingDef> BuildingComplete;
        public event Action<BuildingConfiguration.BuildingDef> BuildingCancelled;
        public Color AviableColor = Color.green;
        public Color UnaviableColor = Color.red;

        /// <summary>
        /// Starts at negative infinity, so the first frame that runs always sends a test request.
        /// Hide does not reset it.
        /// </summary>
        private Vector2 _previousPosition = Vector2.negativeInfinity;
        private BuildingConfiguration.BuildingDef _buildingDef;
        private ConnectionManager.ConnectionManager _connectionManager;
        private IInputManager _inputManager;
        private MainCamera _mainCamera;
        private SignalBus _signalBus;
        /// <summary>
        /// Set by Show so that the LateUpdate of the same frame does nothing, which keeps a click
        /// in that frame from counting as placement.
        /// </summary>
        private bool _skipFrame;
        private SpriteLoader _spriteLoader;
        private SpriteRenderer _spriteRenderer;

        public void Initialize()
        {
            Hide();
        }

        public BuildingConfiguration.BuildingDef GetBuildingType()
        {
            return _buildingDef;
        }

        [Inject]
        public void Construct(ConnectionManager.ConnectionManager connectionManager, MainCamera mainCamera,
            IInputManager inputManager, SpriteLoader spriteLoader, SignalBus signalBus)
        {
            _signalBus = signalBus;
            _spriteLoader = spriteLoader;
            _inputManager = inputManager;
            _mainCamera = mainCamera;
            _connectionManager = connectionManager;
            _connectionManager.ListenMessage(MessageType.BuildResponse, OnBuildResponse);
            // Construct subscribes to both the network message and the availability signal, and
            // OnDestroy removes both.
            _spriteRenderer = GetComponent<SpriteRenderer>();
            _signalBus.Subscribe<BuildingAviabilityChangedSignal>(OnBuildingAviabilityChanged);
            Hide();
        }

        public void Cancel()
        {
            // BuildingCancelled is raised only while a building is shown.
            if (_buildingDef != null)
            {
                OnBuildingCancelled(_buildingDef);
                Hide();
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            // Clearing the definition turns later responses and availability signals into no-ops
            // until the next Show.
            _buildingDef = null;
        }

        private void OnDestroy()
        {
            _signalBus.Unsubscribe<BuildingAviabilityChangedSignal>(OnBuildingAviabilityChanged);
            _connectionManager?.UnlistenMessage(MessageType.BuildResponse, OnBuildResponse);
        }

        /// <summary>
        /// Cancels placement only when the shown building's type becomes unavailable; signals for
        /// other types, or signals that a type became available, are ignored.
        /// </summary>
        private void OnBuildingAviabilityChanged(BuildingAviabilityChangedSignal signal)
        {
            if (_buildingDef != null)
            {
                if (signal.EntityType == _buildingDef.EntityType)
                {
                    if (!signal.Aviable)
                    {
                        OnBuildingCancelled(_buildingDef);
                        Hide();
                    }
                }
            }

        }

        private void OnBuildResponse(NetworkMessage obj)
        {
            BuildResponse response = (BuildResponse) obj.Content;
            // Test responses and rejected real responses only tint the sprite: green when Flag is
            // set, red otherwise. Only a real request that passed, with a building shown,
            // completes placement. For example, TestPass=false with Flag=false leaves the cursor
            // open and red.
            if (response.TestPass || !response.Flag)
            {
                _spriteRenderer.color = response.Flag ? AviableColor : UnaviableColor;
            }
            else if (!response.TestPass && _buildingDef != null)
            {
                OnBuildingComplete(_buildingDef);
                Hide();
            }
        }

        public bool IsShowing()
        {
            return gameObject.activeSelf;
        }

        public void Show(BuildingConfiguration.BuildingDef buildingDef)
        {
            _skipFrame = true;
            _buildingDef = buildingDef;
            _spriteRenderer.sprite =
                _spriteLoader.GetSpriteFromAtlas("Buildings", _buildingDef.EntityType.ToString().ToLower());
            gameObject.SetActive(true);
        }

        public void LateUpdate()
        {
            if (_skipFrame)
            {
                _skipFrame = false;
                return;
            }

            if (_buildingDef != null)
            {
                // The Vector3 from the camera conversion is narrowed to its x and y.
                Vector2 pos = _mainCamera.GetView().ScreenToWorldPoint(Input.mousePosition);
                if (_buildingDef.BuildMode == BuildingConfiguration.BuildMode.Tile)
                {
                    // Tile mode centres the building on a 1.28-wide cell. For x=2.0,
                    // 2.0/1.28=1.5625 floors to 1, so x becomes 1.28+0.64=1.92.
                    pos.x = Mathf.Floor(pos.x / 1.28f) * 1.28f + 0.64f;
                    pos.y = Mathf.Floor(pos.y / 1.28f) * 1.28f + 0.64f;
                }
                else if (_buildingDef.BuildMode == BuildingConfiguration.BuildMode.SubTile)
                {
                    // SubTile mode snaps to the nearest multiple of 1.28. For x=2.0, 1.5625 rounds
                    // to 2, so x becomes 2.56. Free mode keeps the raw position.
                    pos.x = Mathf.Round(pos.x / 1.28f) * 1.28f;
                    pos.y = Mathf.Round(pos.y / 1.28f) * 1.28f;
                }

                // A test request is sent only after the cursor moves more than 0.2 units from the
                // last sent position, so small movements do not resend it.
                if ((_previousPosition - pos).magnitude > 0.2f)
                {
                    _previousPosition = pos;
                    transform.position = pos;
                    _connectionManager.SendMessage(new NetworkMessage()
                    {
                        MessageType = MessageType.InputBuildRequest,
                        Content = new InputBuildRequest()
                        {
                            Angle = 0, BuildType = (uint) _buildingDef.EntityType, Id = 0, TestPass = true, X = pos.x, Y = pos.y
                        }
                    });
                }

                if (Input.GetMouseButtonDown(0))
                {
                    // A click sends the same request with TestPass=false. Completion waits for the
                    // server's reply in OnBuildResponse.
                    _connectionManager.SendMessage(new NetworkMessage()
                    {
                        MessageType = MessageType.InputBuildRequest,
                        Content = new InputBuildRequest()
                        {
                            Angle = 0, BuildType = (uint) _buildingDef.EntityType, Id = 0, TestPass = false, X = pos.x, Y = pos.y
                        }
                    });
                    // Marks the click as consumed by the input manager.
                    _inputManager.EatPointerEvent();
                }

                if (_inputManager.IsCancelButtonWasPressed())
                {
                    OnBuildingCancelled(_buildingDef);
                    Hide();
                }
            }
        }

        protected virtual void OnBuildingComplete(BuildingConfiguration.BuildingDef obj)
        {
            BuildingComplete?.Invoke(obj);
        }

        protected virtual void OnBuildingCancelled(BuildingConfiguration.BuildingDef obj)
        {
            BuildingCancelled?.Invoke(obj);
        }
    }
}
