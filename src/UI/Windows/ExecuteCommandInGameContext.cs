/*
 * Wraps one callback that takes a Zenject DiContainer as its argument.
 */
using System;
using Zenject;

namespace Game.UI.Windows
{
    public struct ExecuteCommandInGameContext
    {
        public Action<DiContainer> Command;
    }
}
