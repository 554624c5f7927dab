// Stand-in for the Spine runtime (Spine): skeleton, slots, bones and an animation state that keeps the animations set on its tracks; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Animation
    {
        public Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; }

        public float Duration { get; set; }
    }

    public class SkeletonData
    {
        private readonly Dictionary<string, Animation> _animations = new Dictionary<string, Animation>();

        public Animation FindAnimation(string animationName)
        {
            if (animationName == null)
            {
                return null;
            }
            // Unknown names make and keep a new 1-second animation here, as FindSlot and FindBone
            // do with slots and bones, where Spine returns null; a null name gives null here,
            // where Spine throws.
            if (!_animations.TryGetValue(animationName, out var animation))
            {
                animation = new Animation(animationName, 1f);
                _animations[animationName] = animation;
            }
            return animation;
        }
    }

    public class Skin
    {
        public Skin(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class Attachment
    {
        public Attachment(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class Slot
    {
        private Color _color = Color.white;

        public Attachment Attachment { get; set; }

        public void SetColor(Color color)
        {
            _color = color;
        }
    }

    public class Bone
    {
        public float WorldX;
        public float WorldY;
        public float WorldRotationX;

        public Vector3 GetWorldPosition(Transform parentTransform)
        {
            return parentTransform.TransformPoint(new Vector3(WorldX, WorldY, 0f));
        }

        public Quaternion GetQuaternion()
        {
            return Quaternion.Euler(0f, 0f, WorldRotationX);
        }
    }

    public class Skeleton
    {
        private readonly Dictionary<string, Slot> _slots = new Dictionary<string, Slot>();
        private readonly Dictionary<string, Bone> _bones = new Dictionary<string, Bone>();

        public Skin Skin { get; private set; }

        public void SetSkin(string skinName)
        {
            // Any name gives a new skin, whereas Spine's SetSkin(string) throws when no skin has
            // that name.
            Skin = skinName == null ? null : new Skin(skinName);
        }

        public void SetAttachment(string slotName, string attachmentName)
        {
            FindSlot(slotName).Attachment = attachmentName == null ? null : new Attachment(attachmentName);
        }

        public Slot FindSlot(string slotName)
        {
            if (slotName == null)
            {
                return null;
            }
            if (!_slots.TryGetValue(slotName, out var slot))
            {
                _slots[slotName] = slot = new Slot();
            }
            return slot;
        }

        public Bone FindBone(string boneName)
        {
            if (boneName == null)
            {
                return null;
            }
            if (!_bones.TryGetValue(boneName, out var bone))
            {
                _bones[boneName] = bone = new Bone();
            }
            return bone;
        }
    }

    public class TrackEntry
    {
        public float timeScale = 1f;

        public Animation Animation { get; internal set; }

        public bool Loop { get; internal set; }

        public float Delay { get; internal set; }

        public float TrackTime { get; internal set; }
    }

    public class AnimationState
    {
        private readonly Dictionary<int, TrackEntry> _current = new Dictionary<int, TrackEntry>();
        private readonly Dictionary<int, List<TrackEntry>> _queued = new Dictionary<int, List<TrackEntry>>();

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            Queue(trackIndex).Clear();
            var entry = new TrackEntry { Animation = animation, Loop = loop };
            _current[trackIndex] = entry;
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            var queue = Queue(trackIndex);
            var last = queue.Count > 0 ? queue[queue.Count - 1] : GetCurrent(trackIndex);
            if (last == null)
            {
                var first = SetAnimation(trackIndex, animation, loop);
                first.Delay = delay;
                return first;
            }
            // Adds the previous entry's full duration once and ignores its loop flag, track time
            // and any mix time, which Spine's AddAnimation takes into account.
            if (delay <= 0f)
            {
                delay += last.Animation?.Duration ?? 0f;
            }
            var entry = new TrackEntry { Animation = animation, Loop = loop, Delay = delay };
            queue.Add(entry);
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return _current.TryGetValue(trackIndex, out var entry) ? entry : null;
        }

        /// <summary>
        /// Only track time moves here, and queued entries take over once their delay is due; unlike
        /// Spine, no events are raised and nothing is applied to a skeleton.
        /// </summary>
        public void Update(float delta)
        {
            foreach (var track in new List<int>(_current.Keys))
            {
                var entry = _current[track];
                entry.TrackTime += delta * entry.timeScale;
                var queue = Queue(track);
                while (queue.Count > 0 && entry.TrackTime >= queue[0].Delay)
                {
                    var next = queue[0];
                    queue.RemoveAt(0);
                    next.TrackTime = (entry.TrackTime - next.Delay) / (entry.timeScale == 0f ? 1f : entry.timeScale) * next.timeScale;
                    _current[track] = entry = next;
                }
            }
        }

        private List<TrackEntry> Queue(int trackIndex)
        {
            if (!_queued.TryGetValue(trackIndex, out var queue))
            {
                _queued[trackIndex] = queue = new List<TrackEntry>();
            }
            return queue;
        }
    }
}
