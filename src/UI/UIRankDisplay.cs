/*
 * Shows the player's level and progress to the next level from RankUpdated server messages.
 * Construct listens for the message and finds the fill image and level text by child name if they
 * were not assigned. While the object is inactive, incoming values are stored and applied in
 * OnEnable. OnDestroy sets a flag and stops listening, and any later message also unlistens.
 */
using System.Linq;
using Game.Helpers;
using Game.Managers.ConnectionManager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI
{
    public class UIRankDisplay : MonoBehaviour
    {
        private ConnectionManager _connectionManager;
        /// <summary>
        /// Values held back while the object was inactive, applied and cleared by OnEnable.
        /// </summary>
        private float _delayFill;
        private string _delayText;
        private bool _useDelayedValues;

        [SerializeField] private Image _fill;

        [SerializeField] private TextMeshProUGUI _text;

        /// <summary>
        /// Set in OnDestroy so a message that still arrives afterwards unlistens instead of
        /// touching the UI.
        /// </summary>
        private bool _destroyed;

        [Inject]
        public void Construct(ConnectionManager connectionManager)
        {
            _connectionManager = connectionManager;
            _connectionManager.ListenMessage(ServerDefinitions.MessageType.RankUpdated, OnRankUpdated);
            if (_fill == null)
                _fill = gameObject.GetComponentsInChildren<Image>().Where(x => x.name == "Filler").ToArray()[0];
            if (_text == null)
                _text = gameObject.GetComponentsInChildren<TextMeshProUGUI>().Where(x => x.name == "LevelText")
                    .ToArray()[0];
        }

        private void OnEnable()
        {
            // Only the most recent hidden update is kept, because each one overwrites the stored
            // values.
            if (_useDelayedValues)
            {
                _fill.fillAmount = _delayFill;
                _text.text = _delayText;
                _useDelayedValues = false;
            }
        }

        private void OnRankUpdated(ServerDefinitions.NetworkMessage obj)
        {
            // Unity's == reports a destroyed object as null, so this catches messages that arrive
            // after destruction.
            if (gameObject == null)
            {
                OnDestroy();
                return;
            }
            if (!_destroyed)
            {
                // The cast assumes every RankUpdated message carries RankUpdated content.
                var msg = (RankUpdated) obj.Content;
                if (gameObject != null && gameObject.activeSelf)
                {
                    // Example: Exp 30 and NextExp 120 give a fill of 0.25.
                    _fill.fillAmount = msg.Exp / (float) msg.NextExp;
                    // Level is shown one higher, so Level 4 displays "5".
                    _text.text = (msg.Level + 1).ToString();
                }
                else
                {
                    _delayFill = msg.Exp / (float) msg.NextExp;
                    _delayText = (msg.Level + 1).ToString();
                    _useDelayedValues = true;
                }
            }
            else
            {
                _connectionManager.UnlistenMessage(ServerDefinitions.MessageType.RankUpdated, OnRankUpdated);
            }
        }

        private void OnDestroy()
        {
            _destroyed = true;
            _connectionManager.UnlistenMessage(ServerDefinitions.MessageType.RankUpdated, OnRankUpdated);
        }
    }
}
