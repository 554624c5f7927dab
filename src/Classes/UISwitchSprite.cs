/*
 * Stores one Inspector-assigned sprite in _newSprite; Awake has an empty body.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Classes
{
    public class UISwitchSprite : MonoBehaviour
    {
        [SerializeField] private Sprite _newSprite;
        private void Awake()
        {
            
        }
    }
}
