/*
 * Shows global game statistics that the server pushes as a GlobalStatistics message. Each
 * message's JSON becomes five tabs of text lines, one each for kill, build, craft, gather and
 * death. Each tab is sorted by count, highest first, and stored in _data in that order. Child
 * buttons select a tab by index, and the reusable text fields show that tab's lines. The message
 * listener is removed on destroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Managers.ConnectionManager;
using Game.UI.Windows.Interfaces;
using ServerDefinitions;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.GlobalStatisticsWindow
{
    public class UIGlobalStatisticsWindow : MonoBehaviour, IWindow
    {
        private UnityEngine.UI.Button[] _buttons;
        private ConnectionManager _connectionManager;
        /// <summary>
        /// One array of formatted lines per tab, indexed like the buttons.
        /// </summary>
        private readonly List<string[]> _data = new List<string[]>();
        /// <summary>
        /// Stays false until the first message arrives. Until then, clicks only record the
        /// selection and recolor the buttons.
        /// </summary>
        private bool _ready;
        private int _selected;
        public Transform TextContainer;
        private TextMeshProUGUI[] _textFields;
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
        public void Construct(ConnectionManager connectionManager)
        {
            _connectionManager = connectionManager;
            _buttons = GetComponentsInChildren<UnityEngine.UI.Button>();
            for (var i = 0;i < _buttons.Length;i++)
            {
                var idx = i;
                _buttons[i].onClick.AddListener(() =>
                {
                    OnButtonClick(idx);
                });
            }
            _connectionManager.ListenMessage(MessageType.GlobalStatistics, OnStatisticsReceived);
            // Fields start hidden and are shown only once a tab has a line for them.
            _textFields = TextContainer.GetComponentsInChildren<TextMeshProUGUI>();
            foreach (var field in _textFields)
            {
                field.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Keys are numeric ids written as strings, and values are counts, so {"4": 12} maps 4 to
        /// 12. A non-numeric key makes int.Parse throw.
        /// </summary>
        private static Dictionary<int, int> BuildDictFromJson(JSONObject obj)
        {
            var dict = new Dictionary<int, int>();
            foreach (var key in obj.Keys)
            {
                dict[int.Parse(key)] = obj[key].AsInt;
            }
            return dict;
        }

        private void OnStatisticsReceived(NetworkMessage obj)
        {
            var dict = JSON.Parse(((global::GlobalStatistics) obj.Content).Json);

            var killedData = BuildDictFromJson(dict["kill"].AsObject);

            // Each message replaces all tabs rather than adding to them.
            _data.Clear();
            var list = new List<string>();
            foreach (var kv in killedData.OrderByDescending(x => x.Value))
            {
                // Each id becomes an entity_ sprite tag built from the lowercased EntityType name,
                // followed by the count. The craft and gather sections use ItemType with an item_
                // prefix instead.
                list.Add($"<sprite name=\"entity_{((EntityType)kv.Key).ToString().ToLower()}\"> x {kv.Value}");
            }
            _data.Add(list.ToArray());
            // The list is reused for the next section, and ToArray has already copied its lines.
            list.Clear();

            var buildData = BuildDictFromJson(dict["build"].AsObject);
            foreach (var kv in buildData.OrderByDescending(x => x.Value))
            {
                list.Add($"<sprite name=\"entity_{((EntityType)kv.Key).ToString().ToLower()}\"> x {kv.Value}");
            }
            _data.Add(list.ToArray());
            list.Clear();

            var craftData = BuildDictFromJson(dict["craft"].AsObject);
            foreach (var kv in craftData.OrderByDescending(x => x.Value))
            {
                list.Add($"<sprite name=\"item_{((ItemType)kv.Key).ToString().ToLower()}\"> x {kv.Value}");
            }
            _data.Add(list.ToArray());
            list.Clear();

            var gatherData = BuildDictFromJson(dict["gather"].AsObject);
            foreach (var kv in gatherData.OrderByDescending(x => x.Value))
            {
                list.Add($"<sprite name=\"item_{((ItemType)kv.Key).ToString().ToLower()}\"> x {kv.Value}");
            }
            _data.Add(list.ToArray());
            list.Clear();

            var deathData = BuildDictFromJson(dict["death"].AsObject);
            foreach (var kv in deathData.OrderByDescending(x => x.Value))
            {
                list.Add($"<sprite name=\"entity_{((EntityType)kv.Key).ToString().ToLower()}\"> x {kv.Value}");
            }
            _data.Add(list.ToArray());
            _ready = true;
            // Redraws whichever tab was selected before, so the view stays on that tab across
            // updates.
            OnButtonClick(_selected);
        }

        private void OnDestroy()
        {
            _connectionManager?.UnlistenMessage(MessageType.GlobalStatistics, OnStatisticsReceived);
        }

        private void OnButtonClick(int idx)
        {
            if (_ready)
            {
                for (var j = 0; j < _textFields.Length; j++)
                {
                    // Fields past the tab's line count are hidden. For example, 4 lines with 10
                    // fields show fields 0 to 3.
                    _textFields[j].gameObject.SetActive(j < _data[idx].Length);
                    
                    if (j < _data[idx].Length)
                    {
                        _textFields[j].text = _data[idx][j];
                    }
                }
            }
            // Recorded even before data is ready, so the first message opens this tab.
            _selected = idx;

            for (var i = 0; i < _buttons.Length;i++)
            {
                _buttons[i].targetGraphic.color = i == idx ? Color.white : Color.gray;
            }
        }
    }
}
