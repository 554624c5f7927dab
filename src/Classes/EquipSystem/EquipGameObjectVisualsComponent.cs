/*
 * Keeps a hat object, created by the injected HatsFactory for the injected entity, pinned to a
 * named bone of a Spine skeleton. Start resolves the bone, and every Update copies the bone's
 * world position and combined rotation onto the attachment. Equip and Clear replace or remove the
 * attachment, and both destroy the old one through the factory.
 */
using Game.Managers.EntityManager.Entities;
using Game.Managers.EntityManager.Entities.Hats;
using ServerDefinitions;
using Spine;
using Spine.Unity;
using UnityEngine;
using Zenject;

namespace Game.Classes.EquipSystem
{
    public class EquipGameObjectVisualsComponent : MonoBehaviour, IHasSkeletonDataAsset
    {
        private Bone _bone;
        private IEntity _entity;
        private HatsFactory _hatsFactory;
        public BaseHat Attachment;

        [SpineBone]
        public string Bone;

        public SkeletonAnimation SkeletonAnimator;

        public SkeletonDataAsset SkeletonDataAsset;

        /// <summary>
        /// Exposes the public SkeletonDataAsset field through the IHasSkeletonDataAsset interface.
        /// </summary>
        SkeletonDataAsset IHasSkeletonDataAsset.SkeletonDataAsset
        {
            get { return SkeletonDataAsset; }
        }

        [Inject]
        public void Construct(HatsFactory hatsFactory, IEntity entity)
        {
            _entity = entity;
            _hatsFactory = hatsFactory;
        }

        // Use this for initialization
        private void Start()
        {
            _bone = SkeletonAnimator.skeleton.FindBone(Bone);
        }

        // Update is called once per frame
        private void Update()
        {
            Sync();
        }

        private void Sync()
        {
            // Before Start has resolved the bone, or while nothing is equipped, Sync does nothing.
            if (Attachment != null && _bone != null)
            {
                Attachment.transform.position = _bone.GetWorldPosition(gameObject.transform);
                // The bone's rotation is composed with the object's own rotation, so the
                // attachment turns with both the animation and the whole object.
                Attachment.transform.rotation = _bone.GetQuaternion() * gameObject.transform.rotation;
            }
        }

        public void Clear()
        {
            if (Attachment != null)
            {
                _hatsFactory.Destroy(Attachment);
            }

            Attachment = null;
        }

        public void Equip(ItemType itemType)
        {
            if (Attachment != null)
            {
                _hatsFactory.Destroy(Attachment);
            }

            Attachment = _hatsFactory.Create(itemType, _entity);
            // Syncing at once puts the new attachment on the bone in this frame instead of waiting
            // for the next Update.
            Sync();
        }
    }
}
