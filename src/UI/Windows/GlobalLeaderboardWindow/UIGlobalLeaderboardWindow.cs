/*
 * Shows tabbed leaderboards fetched once from the server at injection. The response's data array
 * holds one list of nickname and score entries per tab, stored in _data. The child button at each
 * index selects the list at the same index. The window stays hidden until the fetch succeeds and
 * the first list is shown. List rows are reused, and rows beyond the entry count are hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Managers.AsyncManager;
using Game.UI.Windows.Interfaces;
using Game.UI.Windows.LeaderboardWindow;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.GlobalLeaderboardWindow
{
    public class UIGlobalLeaderboardWindow : MonoBehaviour, IWindow
    {
        /// <summary>
        /// The outer index is the tab, and the inner list holds that tab's entries in server order.
        /// </summary>
        private readonly List<List<Tuple<string, int>>> _data = new List<List<Tuple<string, int>>>();
        private UnityEngine.UI.Button[] _buttons;
        private UILeaderboardListItem[] _items;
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
        public void Construct(AsyncManager asyncManager)
        {
            _items = GetComponentsInChildren<UILeaderboardListItem>();
            foreach (var item in _items)
            {
                item.gameObject.SetActive(false);
            }
            _buttons = GetComponentsInChildren<UnityEngine.UI.Button>();
            for (var i = 0; i < _buttons.Length;i++)
            {
                // A per-iteration copy, so each listener keeps its own index instead of sharing
                // the loop variable.
                var idx = i;
                _buttons[i].onClick.AddListener(() =>
                {
                    OnButtonClick(idx);
                });
            }
            // The coroutine runs on the async manager because this object has just been
            // deactivated.
            gameObject.SetActive(false);
            asyncManager.StartCoroutine(FetchData());
        }

        private void OnButtonClick(int idx)
        {
            // Clicks on buttons past the number of fetched lists, and any click before the fetch
            // finishes, do nothing.
            if (idx < _data.Count)
            {
                ShowData(idx, _data[idx]);
            }
        }

        private IEnumerator FetchData()
        {
            var url = Helpers.SslDetector.IsSecureConnection() ? "https://auth.game-backend.example/leaderboard/list_all" : "http://auth.game-backend.example/leaderboard/list_all";
            using (var dataRequest = UnityWebRequest.Get(url))
            {
                yield return dataRequest.SendWebRequest();
                if (!dataRequest.isHttpError && !dataRequest.isNetworkError)
                {
                    var dict = JSON.Parse(dataRequest.downloadHandler.text);
                    var arr = dict["data"].AsArray;
                    for (var i = 0; i < arr.Count; i++)
                    {
                        var dataItem = new List<Tuple<string, int>>();
                        var innerArr = arr[i].AsArray;
                        for (var j = 0; j < innerArr.Count; j++)
                        {
                            var nickname = innerArr[j]["nickname"].Value;
                            var amount = innerArr[j]["score"].AsInt;
                            dataItem.Add(new Tuple<string, int>(nickname, amount));
                        }
                        _data.Add(dataItem);
                    }

                    // An empty data array leaves the window hidden.
                    if (_data.Count > 0)
                    {
                        ShowData(0, _data[0]);
                    }
                }
            }
        }

        private void ShowData(int index, List<Tuple<string, int>> data)
        {
            gameObject.SetActive(true);

            for (var i =0; i < _buttons.Length;i++)
            {
                _buttons[i].targetGraphic.color = i == index ? Color.white : Color.gray;
            }

            for (var i = 0; i < _items.Length; i++)
            {
                // Example: with 3 entries and 10 rows, rows 0 to 2 are shown and each gets its own
                // index, while rows 3 to 9 are hidden.
                if ( i < data.Count)
                {
                    _items[i].gameObject.SetActive(true);
                    _items[i].SetData(i, false, data[i].Item1, data[i].Item2);
                }
                else
                {
                    _items[i].gameObject.SetActive(false);
                }
            }
        }
    }
}
