/*
 * Injected but empty component whose transform is the parent of the pooled unlocked-recipe
 * entries.
 */
using Zenject;
using UnityEngine;

namespace Game.UI.Windows.WillUnlockedWindow
{
    public class UnlockedContent : MonoBehaviour
    {
        [Inject]
        public void Construct()
        {
        }
    }
}
