/*
 * Payload for on-screen notifications: the text to show and its color.
 */
using UnityEngine;

namespace Game.UI.InventoryNotify
{
    public class NotifySignal
    {
        public Color Color;
        public string Notify;
    }
}
