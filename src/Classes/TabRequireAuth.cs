/*
 * Marker component: TabController checks a tab button for it to decide whether that tab needs
 * authentication.
 */
using UnityEngine;

namespace Game.Classes
{
    public class TabRequireAuth : MonoBehaviour{}
}
