/*
 * Keeps pending team join requests and shows them one at a time in a panel with the requester's
 * name and approve and decline buttons. Requests arrive and leave through queue, dequeue and clear
 * signals and are stored by request id. _currentId holds the id on screen, and ulong.MaxValue
 * means none. Approving or declining sends the current id to the team manager, drops it and shows
 * another pending request if any remain. Construct ends with Hide, so the panel starts closed with
 * no current id.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Managers.TeamManager;
using Game.UI.Windows.Interfaces;
using Game.UI.Windows.TeamWindow.Signals;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.TeamWindow
{
    public class UIJoinRequestManager : MonoBehaviour, IWindow
    {
        #region Serialized Values

        [SerializeField] private Button _approveButton;
        [SerializeField] private Button _declineButton;
        [SerializeField] private TextMeshProUGUI _nameText;

        #endregion

        /// <summary>
        /// Keyed by request id, so a second request with the same id replaces the first instead of
        /// being queued twice.
        /// </summary>
        private readonly Dictionary<ulong, TeamManager.JoinRequest> _joinQueue = new Dictionary<ulong, TeamManager.JoinRequest>();
        /// <summary>
        /// ulong.MaxValue marks that no request is displayed; AddJoinRequest only puts a new
        /// request on screen while this sentinel is set.
        /// </summary>
        private ulong                                               _currentId = ulong.MaxValue;

        private SignalBus _signalBus;

        private TeamManager _teamManager;

        /// <inheritdoc />
        public void Show(params object[] args)
        {
            gameObject.SetActive(true);
        }

        /// <inheritdoc />
        public void Hide()
        {
            // Resetting the sentinel lets the next AddJoinRequest or removal pick a new request to
            // show.
            _currentId = ulong.MaxValue;
            gameObject.SetActive(false);
        }

        /// <inheritdoc />
        public bool IsShowing()
        {
            return gameObject.activeSelf;
        }

        [Inject]
        public void Construct(SignalBus signalBus, TeamManager teamManager)
        {
            _signalBus   = signalBus;
            _teamManager = teamManager;
            
            _approveButton.onClick.AddListener(OnApprove);
            _declineButton.onClick.AddListener(OnDecline);

            _signalBus.Subscribe<QueueJoinRequestSignal>(AddJoinRequest);
            _signalBus.Subscribe<DequeueJoinRequestSignal>(RemoveJoinRequest);
            _signalBus.Subscribe<ClearJoinRequestsSignal>(Clear);

            Hide();
        }

        private void OnDestroy()
        {
            _signalBus?.TryUnsubscribe<QueueJoinRequestSignal>(AddJoinRequest);
            _signalBus?.TryUnsubscribe<DequeueJoinRequestSignal>(RemoveJoinRequest);
            _signalBus?.TryUnsubscribe<ClearJoinRequestsSignal>(Clear);
        }

        private void OnApprove()
        {
            _teamManager.RequestApprove(_currentId);
            // The request is dropped locally right after it goes to the team manager; a later
            // DequeueJoinRequestSignal for the same id finds nothing and changes nothing.
            RemoveJoinRequestById(_currentId);
        }

        private void OnDecline()
        {
            _teamManager.RequestDecline(_currentId);
            RemoveJoinRequestById(_currentId);
        }

        private void Clear()
        {
            // The keys are copied to an array first because RemoveJoinRequestById removes entries,
            // and a Dictionary cannot be modified while its keys are being enumerated.
            foreach (var key in _joinQueue.Keys.ToArray())
            {
                RemoveJoinRequestById(key);
            }
        }
        
        private void AddJoinRequest(QueueJoinRequestSignal signal)
        {
            _joinQueue[signal.JoinRequest.Id] = signal.JoinRequest;

            // A request that arrives while another is shown waits in the dictionary. Example:
            // requests 7 and then 9 arrive; 7 is shown, and 9 waits until 7 is approved, declined
            // or dequeued.
            if (_currentId == ulong.MaxValue)
            {
                ShowRequest(signal.JoinRequest.Id);
            }
        }
        
        private void RemoveJoinRequestById(ulong id)
        {
            _joinQueue.Remove(id);

            if (_currentId == id)
            {
                Hide();
                
                // Removing a request that is not on screen leaves the panel as it is; only
                // removing the shown one moves on to the next.
                if (_joinQueue.Count > 0)
                {
                    // Keys.First() takes whichever key the dictionary enumerates first, which is
                    // not necessarily the oldest request.
                    ShowRequest(_joinQueue.Keys.First());
                }
            }
        } 
        
        private void RemoveJoinRequest(DequeueJoinRequestSignal signal)
        {
            _joinQueue.Remove(signal.Id);

            if (_currentId == signal.Id)
            {
                Hide();
                
                if (_joinQueue.Count > 0)
                {
                    ShowRequest(_joinQueue.Keys.First());
                }
            }
        }

        private void ShowRequest(ulong id)
        {
            // An id that is no longer in the dictionary is ignored, and the panel and _currentId
            // stay unchanged.
            if (_joinQueue.ContainsKey(id))
            {
                _currentId           = id;
                _nameText.text = _joinQueue[id].MemberName;
                
                Show();
            }
        }
    }
}
