/*
 * Holds entities announced by id and type, with the messages that arrive for them, until each is
 * taken out whole or dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ServerDefinitions;

namespace Game.Managers.EntityManager
{
    public class EntityQueue
    {
        /// <summary>
        /// The tuple repeats the key id so a dequeued value stands alone.
        /// </summary>
        private readonly Dictionary<UInt64, Tuple<UInt64, EntityType, List<QueuedMessage>>> _queue =
            new Dictionary<UInt64, Tuple<UInt64, EntityType, List<QueuedMessage>>>();

        public void Clear()
        {
            _queue.Clear();
        }

        public int GetCount()
        {
            return _queue.Count;
        }

        public void Remove(UInt64 id)
        {
            _queue.Remove(id);
        }

        public void Enqueue(UInt64 id, EntityType type)
        {
            // Dictionary.Add throws if the id is already queued.
            _queue.Add(id, new Tuple<UInt64, EntityType, List<QueuedMessage>>(id, type, new List<QueuedMessage>(10)));
        }

        public void QueueMessage(UInt64 id, QueuedMessage networkMessage)
        {
            Tuple<UInt64, EntityType, List<QueuedMessage>> entity;

            // Messages for ids that were never enqueued are dropped.
            if (_queue.TryGetValue(id, out entity))
            {
                entity.Item3.Add(networkMessage);
            }
        }

        public Tuple<UInt64, EntityType, List<QueuedMessage>> Dequeue()
        {
            if (_queue.Count > 0)
            {
                // Takes the first entry in dictionary enumeration order; an empty queue returns
                // null.
                var first = _queue.First();
                _queue.Remove(first.Key);
                return first.Value;
            }

            return null;
        }
    }
}
