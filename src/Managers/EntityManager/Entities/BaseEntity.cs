/*
 * Base MonoBehaviour for networked entities. It holds the id, parent id, local-player and friend
 * flags, owns a ComponentManager and an EntityReplicationHandler, and re-raises state changes as
 * events for UI and components. OnCreated must run first: it stores the container, creates the
 * handler, runs Install and PostInstall so subclasses can register components, then initializes
 * them. After that, Tick drives the components, network messages are forwarded to the handler, and
 * Reinitialize and OnDespawned recycle the object by setting and clearing its id.
 */
using System;
using Game.Managers.AudioManager;
using Game.Managers.EntityManager.Entities.Components;
using Game.Managers.EntityManager.Entities.Classes;
using Game.Managers.PingManager;
using Game.Managers.SpriteAtlasManager;
using Game.UI.Health;
using Game.UI.Name;
using Game.UI.TeamCrown;
using Game.UI.TeamLabel;
using ServerDefinitions;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities
{
    public class BaseEntity : MonoBehaviour, IEntity, ITickable, IDisposable
    {
        /// <summary>
        /// Created with the object and shared with subclasses, which register into it from Install.
        /// </summary>
        protected readonly ComponentManager _componentManager = new ComponentManager();

        /// <summary>
        /// ulong.MaxValue marks "no id": it is the value before Reinitialize and is restored by
        /// OnDespawned, and _parentId uses the same marker.
        /// </summary>
        ulong _id = ulong.MaxValue;
        bool _isFriend;
        bool _localPlayer = false;
        ulong _parentId = ulong.MaxValue;


        EntityReplicationHandler _replicationHandler;


        public EntityAudioSettings AudioSettings;
        public EntityType EntityType = EntityType.Floor;
        public bool EnableAudio;

        /// <summary>
        /// Null until OnCreated, and Install and GetEntityManager resolve from it, so neither works
        /// before that call.
        /// </summary>
        protected DiContainer ParentContainer;

        public void Dispose()
        {
            _componentManager.Dispose();
        }

        public event Action ReinitializeHandler;

        public event Action DespawnedHandler;

        public event Action FriendStatusChangedSignal;
        
        public event Action<bool> UpdateGUIVisibility;
        public event Action<bool> UpdateNicknameVisibility;
        public event Action<float> UpdateGUIAlpha;

        /// <summary>
        /// Both forwarding methods rely on OnCreated having created the handler.
        /// </summary>
        public void ProcessReplication(NetworkMessage msg)
        {
            _replicationHandler.ProcessReplication(msg);
        }

        public void ProcessRPC(NetworkMessage message)
        {
            _replicationHandler.ProcessRPC(message);
        }

        public Transform GetTransform()
        {
            return transform;
        }

        public void SetParentId(ulong id)
        {
            _parentId = id;
        }

        public void SetIsLocalPlayer(bool isLocal)
        {
            _localPlayer = isLocal;
        }

        public bool GetIsLocalPlayer()
        {
            return _localPlayer;
        }

        public ulong GetId()
        {
            return _id;
        }

        public ulong GetParentId()
        {
            return _parentId;
        }

        public virtual EntityType GetEntityType()
        {
            return EntityType;
        }

        public EntityReplicationHandler GetReplicationHandler()
        {
            return _replicationHandler;
        }

        /// <summary>
        /// Sets the new id first, then reactivates the GameObject and raises ReinitializeHandler,
        /// which undoes the deactivation done when the handler reports WillBeRemoved.
        /// </summary>
        public virtual void Reinitialize(ulong p1)
        {
            _id = p1;
            OnReinitializeHandler();
        }

        /// <summary>
        /// Clears both ids before notifying, so DespawnedHandler subscribers already see
        /// ulong.MaxValue.
        /// </summary>
        public void OnDespawned()
        {
            _id = ulong.MaxValue;
            _parentId = ulong.MaxValue;
            OnDespawnedHandler();
        }

        public void SetIsFriend(bool isFriend)
        {
            _isFriend = isFriend;
            OnFriendStatusChangedSignal();
        }

        public bool GetIsFriend()
        {
            return _isFriend;
        }

        public void SetGUIVisibility(bool flag)
        {
            OnUpdateGUIVisibility(flag);
        }

        public void SetNicknameVisibility(bool flag)
        {
            OnUpdateNicknameVisibility(flag);
        }

        public void SetGUIAlpha(float alpha)
        {
                OnUpdateGUIAlpha(alpha);
        }

        public void OnInitialized()
        {
            OnInitializedHandler();
        }

        public void Tick()
        {
            _componentManager.Tick();
        }

        public event Action BecameVisible;

        public event Action BecameInvisible;

        public event Action InitializedHandler;

        /// <summary>
        /// Initialize runs only after Install and PostInstall, so all components registered there
        /// are in place before initialization starts.
        /// </summary>
        public virtual void OnCreated(DiContainer parentContainer)
        {
            ParentContainer = parentContainer;
            _replicationHandler = new EntityReplicationHandler();

            _replicationHandler.WillBeRemovedHandler += OnWillBeRemoved;

            Install();
            PostInstall();

            _componentManager.Initialize();
        }

        protected virtual void PostInstall()
        {

        }

        /// <summary>
        /// The base step only adds a generic audio component when EnableAudio is set; subclasses
        /// call it first and then add their own.
        /// </summary>
        protected virtual void Install()
        {
            if (EnableAudio == true)
            {
                _componentManager.Register(new BaseEntityAudioComponent(this, ParentContainer.Resolve<AudioManager.AudioManager>()));
            }
        }

        public EntityManager GetEntityManager()
        {
            return ParentContainer.Resolve<EntityManager>();
        }

        /// <summary>
        /// Hides rather than destroys the object, so Reinitialize can bring the same instance back.
        /// </summary>
        void OnWillBeRemoved()
        {
            gameObject.SetActive(false);
        }

        protected virtual void OnReinitializeHandler()
        {
            gameObject.SetActive(true);
            ReinitializeHandler?.Invoke();
        }

        protected virtual void OnDespawnedHandler()
        {
            DespawnedHandler?.Invoke();
        }

        protected virtual void OnFriendStatusChangedSignal()
        {
            FriendStatusChangedSignal?.Invoke();
        }

        protected virtual void OnUpdateGUIVisibility(bool obj)
        {
            UpdateGUIVisibility?.Invoke(obj);
        }
        
        protected virtual void OnUpdateNicknameVisibility(bool obj)
        {
            UpdateNicknameVisibility?.Invoke(obj);
        }
        
        protected virtual void OnUpdateGUIAlpha(float obj)
        {
            UpdateGUIAlpha?.Invoke(obj);
        }

        protected virtual void OnInitializedHandler()
        {
            InitializedHandler?.Invoke();
        }
        
        public void SetEntityType(EntityType entityType)
        {
            EntityType = entityType;
        }

        public ComponentManager GetComponentManager()
        {
            return _componentManager;
        }

        /// <summary>
        /// Unity calls these when a renderer on the object becomes visible or invisible to a
        /// camera; they go through virtual hooks so subclasses can change what happens before the
        /// events are raised.
        /// </summary>
        public void OnBecameVisible()
        {
            OnOnBecameVisible();
        }

        public void OnBecameInvisible()
        {
            OnOnBecameInvisible();
        }

        protected virtual void OnOnBecameVisible()
        {
            BecameVisible?.Invoke();
        }

        protected virtual void OnOnBecameInvisible()
        {
            BecameInvisible?.Invoke();
        }
    }
}
