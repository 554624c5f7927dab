/*
 * On injection, sets the text of the first TextMeshPro label under this object to "Alpha "
 * followed by the VersionManager's version.
 */
using Game.Managers.VersionManager;
using TMPro;
using UnityEngine;
using Zenject;

namespace Game.UI
{
    public class UIVersionText : MonoBehaviour
    {
        [Inject]
        public void Construct(VersionManager versionManager)
        {
            GetComponentInChildren<TextMeshProUGUI>().text = "Alpha " + versionManager.Version;
        }
    }
}
