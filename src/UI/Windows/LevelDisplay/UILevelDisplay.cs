/*
 * Shows the local player's level text and experience bar. The level text changes on
 * LevelUpdatedSignal, using the localization key ui.level.display with the level number as its
 * argument. The bar's fill comes straight from the server's ReplicateLocalExp message. Construct
 * subscribes both handlers and registers the window, and OnDestroy removes both.
 */
using ServerDefinitions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Game.Managers.ConnectionManager;
using Game.Managers.LevelManager.Signals;
using Game.UI.Windows.Interfaces;
using Game.Systems.LocalizationSystem;

namespace Game.UI.Windows.LevelDisplay
{
    public class UILevelDisplay : MonoBehaviour, IWindow
    {
        ConnectionManager _connectionManager;
        [SerializeField] Image _expImage;
        [SerializeField] TextMeshProUGUI _levelText;
        LevelUpdatedSignal _levelUpdatedSignal;
        LocalizationSystem _localizationSystem;
        SignalBus _signalBus;

        public void Show(params object[] args)
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public bool IsShowing()
        {
            return gameObject.activeSelf;
        }

        [Inject]
        public void Construct(ConnectionManager connectionManager, SignalBus signalBus, WindowManager windowManager, 
            LocalizationSystem localizationSystem)
        {
            _signalBus = signalBus;
            _localizationSystem = localizationSystem;
            _connectionManager = connectionManager;
            _connectionManager.ListenMessage(MessageType.ReplicateLocalExp, OnReplicateLocalExp);
            _signalBus.Subscribe<LevelUpdatedSignal>(OnLevelUpdated);

            windowManager.RegisterWindow(this);
        }

        void OnLevelUpdated(LevelUpdatedSignal signal)
        {
            _levelText.text = _localizationSystem._("ui.level.display", signal.Level.ToString());
        }

        /// <summary>
        /// Removes both handlers so the connection and the signal bus no longer call back into a
        /// destroyed object.
        /// </summary>
        void OnDestroy()
        {
            _connectionManager.UnlistenMessage(MessageType.ReplicateLocalExp, OnReplicateLocalExp);
            _signalBus.Unsubscribe<LevelUpdatedSignal>(OnLevelUpdated);
        }

        void OnReplicateLocalExp(NetworkMessage obj)
        {
            var msg = (ReplicateLocalExp)obj.Content;
            // Exp is used as the fill value exactly as sent; Image.fillAmount clamps it to 0..1,
            // so the server value has to be a fraction of the bar already.
            _expImage.fillAmount = msg.Exp;
        }
    }
}
