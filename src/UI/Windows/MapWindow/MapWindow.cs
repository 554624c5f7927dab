/*
 * Shows the team map as a window whose fixed pool of marker views mirrors the navigation manager's
 * points, and lets a team admin edit those marks. A click either removes the mark nearest the
 * click or opens a text input window whose OK requests a new named mark at that spot. Construct
 * receives the managers, registers the window and subscribes to the navigation and team signals.
 * Awake then fills the markers and the admin hint, Initialize hides the window, and hovering only
 * changes the canvas alpha.
 */
using System.Linq;
using Game.Managers.CameraManager;
using Game.Managers.TeamManager;
using Game.Systems.LocalizationSystem;
using Game.UI.Windows.BuildingWindow;
using Game.UI.Windows.CraftWindow;
using Game.UI.Windows.InventoryWindow.Views;
using Game.UI.Windows.Interfaces;
using Game.UI.Windows.ShopWindow;
using Game.UI.Windows.TeamWindow;
using Game.UI.Windows.UIChatInput;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace Game.UI.Windows.MapWindow
{
    public class MapWindow : MonoBehaviour, IWindow, IInitializable, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
    {
        /// <summary>
        /// Fixed pool of marker views; points beyond its length are not shown.
        /// </summary>
        [SerializeField] private MapWindowNavigationPoint[] _navigationPoints;
        [SerializeField] private RectTransform _inputTransform;
        [SerializeField] private GameObject _helpTeamNavigationObject;
        
        private CanvasGroup _canvasGroup;
        private InterfaceCamera _interfaceCamera;
        private SignalBus _signalBus;
        private TeamManager _teamManager;
        private TeamNavigationManager _teamNavigationManager;
        private WindowManager _windowManager;
        private LocalizationSystem _localizationSystem;

        private void Awake()
        {
            _canvasGroup = GetComponent<CanvasGroup>();
            // Both refresh handlers read managers that only Construct sets, so injection has to
            // happen before Awake.
            OnTeamNavigationUpdated();
            OnTeamChangedSignal();
        }

        private void OnDestroy()
        {
            // Null-conditional so destroying the object before Construct ran does not throw.
            _signalBus?.Unsubscribe<TeamNavigationUpdateSignal>(OnTeamNavigationUpdated);
            _signalBus?.Unsubscribe<TeamChangedSignal>(OnTeamChangedSignal);
        }

        public void Initialize()
        {
            // Starts hidden; the signal subscriptions stay live until OnDestroy, so markers keep
            // updating while the window is hidden.
            Hide();
        }

        public void OnPointerDown(PointerEventData pointerEventData)
        {
            // Only an admin of a team can edit marks, the same condition that shows the help
            // object.
            if (!_teamManager.IsInTeam() || !_teamManager.IsAdmin()) return;
            // Mouse offset from the input rect's pivot, divided by lossy scale to get local units;
            // this treats the transform's world position as screen pixels.
            var offset = (Vector2)Input.mousePosition - new Vector2(_inputTransform.position.x, _inputTransform.position.y);
            offset = new Vector2(offset.x / _inputTransform.lossyScale.x, offset.y / _inputTransform.lossyScale.y);
            // PointToNormalized maps the local point to 0..1 across the rect and clamps it at the
            // edges.
            var pos = Rect.PointToNormalized(_inputTransform.rect, offset);

            // Picks the closest stored point among those within 0.05 in normalized space; e.g. a
            // mark at (0.50, 0.50) and a click at (0.53, 0.52) are about 0.036 apart, so that mark
            // is removed instead of a new one being made.
            var samePoint =  _teamNavigationManager
                .GetPoints()
                .OrderBy(x => Vector2.Distance(_teamNavigationManager.NormalizePoint(new Vector2(x.X, x.Y)), pos))
                .Where(x => Vector2.Distance(_teamNavigationManager.NormalizePoint(new Vector2(x.X, x.Y)), pos) < 0.05)
                .FirstOrDefault();
            if (samePoint != null)
            {
                _teamNavigationManager.RemovePoint(samePoint.X, samePoint.Y);
                return;
            }

            // No mark is close enough, so ask for a name and send the request with the captured
            // click position only when OK is pressed.
            _windowManager.Show<UIGenericInputWindow>(new GenericInputWindowArgs
            {
                HeaderText = _localizationSystem._("ui.map.createmark.header"),
                CancelButtonText = _localizationSystem._("ui.cancel"),
                OkButtonText = _localizationSystem._("ui.ok"),
                PlaceHolderText = _localizationSystem._("ui.map.createmark.placeholder"),
                OkCallback = (s) => { _teamNavigationManager.RequestPoint(pos, s); }
            });
            
        }
     
        public void OnPointerEnter(PointerEventData eventData)
        {
            _canvasGroup.alpha = 1f;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _canvasGroup.alpha = 0.8f;
        }

        public void Show(params object[] args)
        {
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
            gameObject.SetActive(false);
        }

        public bool IsShowing()
        {
            return gameObject.activeSelf;
        }

        /// <summary>
        /// Fills slot i with point i and hides the remaining slots; e.g. 3 points and 5 slots show
        /// slots 0 to 2 and hide 3 and 4.
        /// </summary>
        private void OnTeamNavigationUpdated()
        {
            var points = _teamNavigationManager.GetPoints();
            for (var i = 0; i < _navigationPoints.Length; i++)
            {
                if (i < points.Count)
                {
                    var point = new Vector2(points[i].X, points[i].Y);
                    point = _teamNavigationManager.NormalizePoint(point);
                    _navigationPoints[i].Toggle(true);
                    _navigationPoints[i].SetData(point.x, point.y, points[i].Name);
                }
                else
                {
                    _navigationPoints[i].Toggle(false);
                }
            }
        }

        [Inject]
        public void Construct(WindowManager windowManager,
            SignalBus signalBus,
            TeamNavigationManager teamNavigationManager,
            InterfaceCamera interfaceCamera,
            TeamManager teamManager,
            LocalizationSystem localizationSystem)
        {
            _localizationSystem = localizationSystem;
            _teamManager = teamManager;
            _windowManager = windowManager;
            _interfaceCamera = interfaceCamera;
            _teamNavigationManager = teamNavigationManager;
            _signalBus = signalBus;
            // Registering lets WindowManager show, hide and fetch this window by type.
            windowManager.RegisterWindow(this);
            _signalBus.Subscribe<TeamNavigationUpdateSignal>(OnTeamNavigationUpdated);
            _signalBus.Subscribe<TeamChangedSignal>(OnTeamChangedSignal);
        }

        private void OnTeamChangedSignal()
        {
            _helpTeamNavigationObject.SetActive(_teamManager.IsInTeam() && _teamManager.IsAdmin());
        }
    }
}
