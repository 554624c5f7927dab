/*
 * Fills a dropdown with the available servers, grouped by region, once the server list reports it
 * is ready. Each region gets a header entry, followed by one entry per server and a final total
 * line. A dictionary maps only the server rows' dropdown indices to servers, so header and total
 * rows map to nothing. Picking a different server saves its label in PlayerPrefs and disconnects.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.Managers.ConnectionManager;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace Game.UI.UIServerList
{
	public class UIServerList : MonoBehaviour
	{
		private ConnectionManager _connectionManager;

		private TMP_Dropdown _dropdown;

		private ServerList _serverList;
		private ServerInfo[] _servers;
		/// <summary>
		/// Holds only the indices of server rows. Header rows and the total row are absent.
		/// </summary>
		private readonly Dictionary<int, ServerInfo> _indexToServer = new Dictionary<int, ServerInfo>();

		[Inject]
		public void Construct(ServerList serverList, ConnectionManager connectionManager)
		{
			_serverList = serverList;
			_connectionManager = connectionManager;
		}

		/// <summary>
		/// Does nothing until Construct has run, because the server list is only available after
		/// injection.
		/// </summary>
		private void OnEnable()
		{
			if (_serverList != null)
			{
				StartCoroutine(WaitingForServerList());
			}
		}

		/// <summary>
		/// Polls once per frame until the list is ready, then rebuilds the dropdown.
		/// </summary>
		private IEnumerator WaitingForServerList()
		{
			while (!_serverList.IsReady())
			{
				yield return null;
			}

			_dropdown = GetComponentInChildren<TMP_Dropdown>();
			_dropdown.ClearOptions();
			_indexToServer.Clear();

			_servers = _serverList.GetServers();
			// Tracks the dropdown index of the next added option. For example, region A with two
			// servers and region B with one produce: 0 header A, 1 and 2 servers, 3 header B, 4
			// server, 5 total. The dictionary then holds keys 1, 2 and 4.
			var i = 0;
			foreach (var serversPerRegions in _servers.GroupBy(x => x.GetRegion()))
			{
				_dropdown.AddOptions(new List<string>
				{
					$"<color=#888>[{serversPerRegions.Key} - {serversPerRegions.Sum(x => x.ClientCount)} players]</color>"
				});
				i++;

				foreach (var server in serversPerRegions)
				{
					_dropdown.AddOptions(new List<string>
						{$"{server.GetLabel()} ({server.ClientCount}/{server.ConnectionsLimit})"});
					_indexToServer.Add(i, server);
					i++;
				}
			}

			_dropdown.AddOptions(new List<string> {$"[Total players: {_servers.Sum(x => x.ClientCount)}]"});

			// Preselects the row whose label matches the server currently connected.
			foreach (var serverInfo in _indexToServer)
			{
				if (serverInfo.Value.Label == _connectionManager.GetCurrentServer().Label)
				{
					_dropdown.value = serverInfo.Key;
					break;
				}
			}

			_dropdown.onValueChanged.AddListener(OnValueChanged);
		}

		/// <summary>
		/// A header pick moves to a neighbouring server row, trying the next index first. With the
		/// example layout, 3 becomes 4 and 0 becomes 1, while the total row 5 falls back to 4.
		/// </summary>
		private void OnValueChanged(int idx)
		{
			if (!_indexToServer.ContainsKey(idx))
			{
				if (_indexToServer.ContainsKey(idx + 1))
				{
					idx++;
				}
				else if (_indexToServer.ContainsKey(idx - 1))
				{
					idx--;
				}
			}

			// Only a server other than the current one triggers the saved choice and a disconnect.
			if (_indexToServer.ContainsKey(idx) && _indexToServer[idx].Label != _connectionManager.GetCurrentServer().Label)
			{
				PlayerPrefs.SetString("_selected_server", _indexToServer[idx].Label);
				PlayerPrefs.Save();

				_connectionManager.Disconnect("switch_server");
			}
		}
	}
}
