/*
 * Base for every game state. GameManager calls Start once on entry, Tick every frame and Dispose
 * on exit, and each method does nothing by default.
 */
using System;
using Zenject;

namespace Game.Managers.GameManager.States
{
    public abstract class GameStateEntity : ITickable,  IDisposable
    {
        public virtual void Start()
        {

        }
        

        public virtual void Tick()
        {
            
        }

        public virtual void Dispose()
        {
            
        }
    }
}
