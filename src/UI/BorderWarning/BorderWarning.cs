/*
 * Holds the border warning object, which is shown or hidden by toggling its GameObject and starts
 * hidden when Zenject calls Initialize.
 */
using ServerDefinitions;
using UnityEngine;
using Zenject;

namespace Game.UI.BorderWarning
{
    public class BorderWarning : MonoBehaviour, IInitializable
    {
        public void Initialize()
        {
            Toggle(false);
        }

        [Inject]
        public void Construct()
        {
        }

        public void Toggle(bool b)
        {
            gameObject.SetActive(b);
        }
    }
}
