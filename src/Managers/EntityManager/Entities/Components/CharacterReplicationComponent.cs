/*
 * Records a character's transport status from replicated character data so other components can
 * query it. CharacterAnimatorComponent uses it to hold the walk animation at zero while the status
 * is not None. The subscription is made in the constructor and removed in Dispose.
 */
using Game.Managers.EntityManager.Entities.Classes;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class CharacterReplicationComponent : System.IDisposable, IComponent
    {
        private readonly IEntity _entity;
        /// <summary>
        /// None until a replication carries a Transport value.
        /// </summary>
        private ETransportStatus _transportStatus;

        public enum ETransportStatus
        {
            None,
            Locked,
            Free
        }
        
        public CharacterReplicationComponent(IEntity entity)
        {
            _entity = entity;

            _entity.GetReplicationHandler()
                .CharacterReplicationHandler += OnCharacterReplicated;
        }

        public bool IsTickable()
        {
            return false;
        }

        public bool IsLateTickable()
        {
            return false;
        }

        public void Initialize()
        {
        }

        public void Tick()
        {
        }

        public void LateTick()
        {
        }

        public void Dispose()
        {
            _entity.GetReplicationHandler()
                .CharacterReplicationHandler -= OnCharacterReplicated;
        }

        private void OnCharacterReplicated(CharacterComponentRepl obj)
        {
            if (obj.Transport != null)
            {
                // The replicated integer is cast directly, so 0, 1 and 2 map to None, Locked and
                // Free in declaration order; values outside that range are stored as they are.
                _transportStatus = (ETransportStatus) obj.Transport.Value;
            }
        }

        public ETransportStatus GetTransportStatus()
        {
            return _transportStatus;
        }
    }
}
