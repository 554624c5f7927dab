/*
 * Signal payload naming, by Id, an entity about to be removed.
 */
using System;

namespace Game.Managers.EntityManager
{
    public class EntityWillBeRemovedSignal
    {
        public UInt64 Id;
    }

}
