/*
 * Shows the local stamina bar as a fraction of maximum stamina. It is updated from the server's
 * StaminaComponentRepl message, which Construct subscribes to and OnDestroy unsubscribes from.
 */
using Game.UI.Windows.Interfaces;
using ServerDefinitions;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Game.Managers.ConnectionManager;

namespace Game.UI.Windows.LevelDisplay
{
    public class UIStaminaDisplay : MonoBehaviour, IWindow
    {
        [SerializeField] Image _staminaBar;
        ConnectionManager _connectionManager;
        
        void OnDestroy()
        {
            _connectionManager.UnlistenMessage(MessageType.StaminaComponentRepl, OnStaminaReplicated);
        }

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
        public void Construct(
            ConnectionManager connectionManager,
            WindowManager windowManager
        )
        {
            _connectionManager = connectionManager;
            _connectionManager.ListenMessage(MessageType.StaminaComponentRepl, OnStaminaReplicated);
            windowManager.RegisterWindow(this);
        }

        void OnStaminaReplicated(NetworkMessage obj)
        {
            var msg = (StaminaComponentRepl)obj.Content;
            // The fill is stamina divided by maximum stamina. A ratio under 0.2, such as 0.15,
            // turns the bar red, while 0.2 or more keeps it white.
            var value = msg.Stamina.Value / msg.MaxStamina.Value;
            _staminaBar.color = value < 0.2f ? Color.red : Color.white;
            _staminaBar.fillAmount = value;
        }
    }
}
