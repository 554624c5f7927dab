/*
 * Drives the mobile building-placement cursor, a sprite that snaps to a 1.28-unit grid and follows
 * touch drags within a 6-unit range. Each move sends the server a trial InputBuildRequest with
 * TestPass true, and the BuildResponse reply tints the sprite green or red. Build sends the same
 * request with TestPass false at the current position. A BuildResponse with TestPass false and
 * Flag true then raises BuildingComplete and hides the cursor. Cancel, the close button, or a
 * signal that the shown type became unavailable raise BuildingCancelled instead. The building
 * managers subscribe to these two events and decide whether to reopen the cursor.
 */
using System;
using Game.Managers.BuildingManager.Interfaces;
using Game.Managers.CameraManager;
using Game.Managers.ConnectionManager;
using Game.Managers.InputManager;
using Game.Managers.SpriteAtlasManager;
using Game.UI.BuildingCursor;
using UnityEngine;
using Zenject;
using static Game.Managers.BuildingManager.BuildingConfiguration;
using ServerDefinitions;
using Mathf = UnityEngine.Mathf;

namespace Game.Managers.BuildingManager
{
    public class BuildingCursorMobile : MonoBehaviour, IBuildingCursor, IInitializable
    {
        private BuildingDef _buildingDef;
        private ConnectionManager.ConnectionManager _connectionManager;
        private IInputManager _inputManager;
        private MainCamera _mainCamera;
        /// <summary>
        /// Negative infinity makes the first drag always exceed the 0.2 threshold in LateUpdate,
        /// unless Show has already stored a snapped position.
        /// </summary>
        private Vector2 _previousPosition = Vector2.negativeInfinity;
        private SignalBus _signalBus;
        /// <summary>
        /// Set by Show so that the next LateUpdate returns without reading touches.
        /// </summary>
        private bool _skipFrame;
        private SpriteLoader _spriteLoader;
        private SpriteRenderer _spriteRenderer;
        private UIBuildingCursor _uiBuildingCursor;
        private BuildingRadius _buildingRadius;
        /// <summary>
        /// Range in world units. Show measures it from the cursor's own position, LateUpdate from
        /// the BuildingRadius object.
        /// </summary>
        private float _radius = 6;

        /// <summary>
        /// Tints applied to the sprite from the Flag of a trial BuildResponse.
        /// </summary>
        public Color AviableColor = Color.green;
        public Color UnaviableColor = Color.red;

        public void Initialize()
        {
            Hide();
        }

        public event Action<BuildingDef> BuildingComplete;
        public event Action<BuildingDef> BuildingCancelled;

        public BuildingDef GetBuildingType()
        {
            return _buildingDef;
        }

        /// <summary>
        /// Handlers registered here are removed in OnDestroy. Hide needs _uiBuildingCursor, so it
        /// must run after the field is assigned. Both build buttons call Build.
        /// </summary>
        [Inject]
        public void Construct(ConnectionManager.ConnectionManager connectionManager, MainCamera mainCamera, IInputManager inputManager,
            BuildingRadius buildingRadius, SpriteLoader spriteLoader, SignalBus signalBus,
            UIBuildingCursor uiBuildingCursor)
        {
            _uiBuildingCursor = uiBuildingCursor;
            _buildingRadius = buildingRadius;
            _signalBus = signalBus;
            _spriteLoader = spriteLoader;
            _inputManager = inputManager;
            _mainCamera = mainCamera;
            _connectionManager = connectionManager;
            _connectionManager.ListenMessage(MessageType.BuildResponse, OnBuildResponse);
            _spriteRenderer = GetComponent<SpriteRenderer>();
            _signalBus.Subscribe<Signals.BuildingAviabilityChangedSignal>(OnBuildingAviabilityChanged);
            Hide();
            _uiBuildingCursor.Hide();
            _uiBuildingCursor.ButtonBuild.onClick.AddListener(Build);
            _uiBuildingCursor.ButtonBuildAndEnable.onClick.AddListener(Build);
            _uiBuildingCursor.ButtonClose.onClick.AddListener(Cancel);
        }

        /// <summary>
        /// Does nothing when no building is shown, so a repeated cancel raises no second event. The
        /// event fires before Hide clears _buildingDef.
        /// </summary>
        public void Cancel()
        {
            if (_buildingDef != null)
            {
                OnBuildingCancelled(_buildingDef);
                Hide();
            }
        }

        public void Hide()
        {
            _uiBuildingCursor.Hide();
            gameObject.SetActive(false);
            _buildingDef = null;
        }

        private void OnDestroy()
        {
            _signalBus.Unsubscribe<Signals.BuildingAviabilityChangedSignal>(OnBuildingAviabilityChanged);
            _connectionManager?.UnlistenMessage(MessageType.BuildResponse, OnBuildResponse);
            _uiBuildingCursor.ButtonBuild.onClick.RemoveListener(Build);
            _uiBuildingCursor.ButtonClose.onClick.RemoveListener(Cancel);
        }

        /// <summary>
        /// Only a signal for the shown entity type with Aviable false cancels placement. Other
        /// types and availability gains are ignored.
        /// </summary>
        private void OnBuildingAviabilityChanged(Signals.BuildingAviabilityChangedSignal signal)
        {
            if (_buildingDef != null && signal.EntityType == _buildingDef.EntityType && !signal.Aviable)
            {
                OnBuildingCancelled(_buildingDef);
                Hide();
            }
        }

        /// <summary>
        /// Cases: TestPass true gives a tint from Flag. TestPass false with Flag false gives a red
        /// tint and the cursor stays. TestPass false with Flag true completes, but only while a
        /// building is shown.
        /// </summary>
        private void OnBuildResponse(NetworkMessage obj)
        {
            var content = (BuildResponse)obj.Content;
            if (content.TestPass || !content.Flag)
            {
                _spriteRenderer.color = content.Flag ? AviableColor : UnaviableColor;
            }
            else if (!content.TestPass && _buildingDef != null)
            {
                OnBuildingComplete(_buildingDef);
                Hide();
            }
        }

        public bool IsShowing()
        {
            return gameObject.activeSelf;
        }

        public void Show(BuildingDef buildingDef)
        {
            _skipFrame = true;
            _buildingDef = buildingDef;
            _spriteRenderer.sprite = _spriteLoader.GetSpriteFromAtlas(
                "Buildings",
                _buildingDef.EntityType.ToString().ToLower());
            gameObject.SetActive(true);
            // The camera view's centre is the candidate spot. It is used only if the cursor last
            // stood more than 6 units away, otherwise the old position is kept and no trial
            // request is sent.
            var position = (Vector2)_mainCamera.GetView().transform.position;
            if (Vector2.Distance(transform.position, position) > _radius)
            {
                if (_buildingDef.BuildMode == BuildMode.Tile)
                {
                    // Tile mode snaps to cell centres, e.g. x = 2.0: 2.0 / 1.28 = 1.5625, floor 1,
                    // so 1.28 + 0.64 = 1.92.
                    position.x = Mathf.Floor(position.x / 1.280f) * 1.280f + 0.64f;
                    position.y = Mathf.Floor(position.y / 1.280f) * 1.280f + 0.64f;
                }
                else if (_buildingDef.BuildMode == BuildMode.SubTile)
                {
                    // SubTile mode snaps to grid lines, e.g. x = 2.0: round(1.5625) = 2, so 2.56.
                    // Other modes keep the raw position.
                    position.x = Mathf.Round(position.x / 1.280f) * 1.280f;
                    position.y = Mathf.Round(position.y / 1.280f) * 1.280f;
                }

                _previousPosition = position;
                transform.position = position;
                // Trial request: the reply only tints the sprite and never completes the build.
                _connectionManager.SendMessage(
                    new NetworkMessage
                    {
                        MessageType = MessageType.InputBuildRequest,
                        Content = new InputBuildRequest
                        {
                            Angle = 0,
                            BuildType = (uint)_buildingDef.EntityType,
                            Id = 0,
                            TestPass = true,
                            X = position.x,
                            Y = position.y
                        }
                    });
            }

            _uiBuildingCursor.Show();
            _uiBuildingCursor.UpdatePosition(transform.position);
        }

        public void LateUpdate()
        {
            // Skipping one frame keeps the frame of Show from being treated as a drag.
            if (_skipFrame)
            {
                _skipFrame = false;
                return;
            }

            // Only the first touch in the Moved phase repositions the cursor. Stationary or ended
            // touches leave it in place.
            if (_buildingDef != null && Input.touches.Length > 0 && Input.touches[0].phase == TouchPhase.Moved)
            {
                var position = (Vector2)_mainCamera.GetView().ScreenToWorldPoint(Input.touches[0].position);
                if (_buildingDef.BuildMode == BuildMode.Tile)
                {
                    position.x = Mathf.Floor(position.x / 1.280f) * 1.280f + 0.64f;
                    position.y = Mathf.Floor(position.y / 1.280f) * 1.280f + 0.64f;
                }
                else if (_buildingDef.BuildMode == BuildMode.SubTile)
                {
                    position.x = Mathf.Round(position.x / 1.280f) * 1.280f;
                    position.y = Mathf.Round(position.y / 1.280f) * 1.280f;
                }

                // Snapped positions move in steps of 1.28, so any change passes. The 0.2 threshold
                // only limits requests in unsnapped modes.
                if ((_previousPosition - position).magnitude > 0.200f)
                {
                    // BuildingRadius follows the player entity, so the cursor cannot be dragged 6
                    // or more units from the player. Out-of-range positions are dropped without
                    // updating _previousPosition.
                    if (Vector2.Distance(_buildingRadius.transform.position, position) < _radius)
                    {
                        _previousPosition = position;
                        transform.position = position;
                        _uiBuildingCursor.UpdatePosition(position);
                        _connectionManager.SendMessage(
                            new NetworkMessage
                            {
                                MessageType = MessageType.InputBuildRequest,
                                Content = new InputBuildRequest
                                {
                                    Angle = 0,
                                    BuildType = (uint)_buildingDef.EntityType,
                                    Id = 0,
                                    TestPass = true,
                                    X = position.x,
                                    Y = position.y
                                }
                            });
                    }
                }
            }
        }

        /// <summary>
        /// Uses _buildingDef, so it is meant to run only while a building is shown. The result
        /// arrives later through OnBuildResponse.
        /// </summary>
        public void Build()
        {
            _connectionManager.SendMessage(
                new NetworkMessage
                {
                    MessageType = MessageType.InputBuildRequest,
                    Content = new InputBuildRequest
                    {
                        Angle = 0,
                        BuildType = (uint)_buildingDef.EntityType,
                        Id = 0,
                        TestPass = false,
                        X = transform.position.x,
                        Y = transform.position.y
                    }
                });
            _inputManager.EatPointerEvent(5);
        }

        /// <summary>
        /// Protected virtual so subclasses can intercept completion before subscribers are
        /// notified.
        /// </summary>
        protected virtual void OnBuildingComplete(BuildingDef obj)
        {
            BuildingComplete?.Invoke(obj);
        }

        protected virtual void OnBuildingCancelled(BuildingDef obj)
        {
            BuildingCancelled?.Invoke(obj);
        }
    }
}
