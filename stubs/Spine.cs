// Stand-in for the Spine runtime (Spine, Spine.Unity), which can't be had here: tracks of named
// animations with placeholder skeleton data, where each animation lasts one second unless the scene
// gives another length and carries only the events the scene keys into it.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class EventData
    {
        public string Name;
        public EventData(string name) { Name = name; }
    }

    public class Event
    {
        public EventData Data;
        public float Time;
        public Event(string name, float time) { Data = new EventData(name); Time = time; }
    }

    public class Animation
    {
        public string Name;
        public float Duration = 1;
        public List<Event> events = new List<Event>();
        public Animation(string name) { Name = name; }
    }

    public class SkeletonData
    {
        private readonly Dictionary<string, Animation> animations = new Dictionary<string, Animation>();

        public Animation FindAnimation(string name)
        {
            if (!animations.TryGetValue(name, out var animation))
                animations[name] = animation = new Animation(name);
            return animation;
        }
    }

    public class Skeleton { public bool FlipX; }

    public class TrackEntry
    {
        public Animation animation;
        public bool Loop;
        public float Delay;
        public float TrackTime;
    }

    public class AnimationState
    {
        private const string Empty = "<empty>";
        private readonly SkeletonData data;
        private readonly Dictionary<int, TrackEntry> current = new Dictionary<int, TrackEntry>();
        private readonly Dictionary<int, Queue<TrackEntry>> queued = new Dictionary<int, Queue<TrackEntry>>();
        public float TimeScale = 1;
        public event Action<TrackEntry, Spine.Event> Event;
        public event Action<TrackEntry> Complete;

        public AnimationState(SkeletonData data) { this.data = data; }

        // The empty animation counts as nothing playing.
        public TrackEntry GetCurrent(int track) =>
            current.TryGetValue(track, out var entry) && entry.animation.Name != Empty ? entry : null;

        public TrackEntry SetAnimation(int track, string name, bool loop)
        {
            ClearTrack(track);
            return current[track] = new TrackEntry { animation = data.FindAnimation(name), Loop = loop };
        }

        public TrackEntry AddAnimation(int track, string name, bool loop, float delay)
        {
            if (!current.ContainsKey(track)) return name == Empty ? null : SetAnimation(track, name, loop);
            var entry = new TrackEntry { animation = name == Empty ? new Animation(Empty) { Duration = 0 } : data.FindAnimation(name), Loop = loop, Delay = delay };
            Queue(track).Enqueue(entry);
            return entry;
        }

        // The empty animation ends what plays on the track when it is reached.
        public TrackEntry AddEmptyAnimation(int track, float mixDuration, float delay) => AddAnimation(track, Empty, false, delay);

        public void ClearTrack(int track)
        {
            current.Remove(track);
            Queue(track).Clear();
        }

        private Queue<TrackEntry> Queue(int track) =>
            queued.TryGetValue(track, out var queue) ? queue : queued[track] = new Queue<TrackEntry>();

        public void Update(float delta)
        {
            foreach (var track in new List<int>(current.Keys)) Update(track, delta * TimeScale);
        }

        private void Update(int track, float delta)
        {
            var entry = current[track];
            float before = entry.TrackTime, after = before + delta, duration = entry.animation.Duration;
            entry.TrackTime = after;
            bool completed = false;
            if (duration > 0)
            {
                for (int loop = (int)(before / duration); loop * duration <= after && (entry.Loop || loop == 0); loop++)
                {
                    foreach (var e in entry.animation.events)
                    {
                        float time = loop * duration + e.Time;
                        if (time > before && time <= after) Event?.Invoke(entry, e);
                    }
                }
                // Every loop of a looping animation completes; a one-shot completes once.
                completed = entry.Loop ? (int)(after / duration) > (int)(before / duration) : before < duration && after >= duration;
                if (completed) Complete?.Invoke(entry);
            }
            if (current.GetValueOrDefault(track) != entry) return;
            if (Queue(track).Count == 0)
            {
                if (duration == 0) current.Remove(track);
                return;
            }

            // A delay over 0 counts from the start of this entry; 0 waits until it ends.
            var next = Queue(track).Peek();
            if (next.Delay > 0 ? after >= next.Delay : completed || (!entry.Loop && after >= duration))
                current[track] = Queue(track).Dequeue();
        }
    }
}

namespace Spine.Unity
{
    using UnityEngine;

    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonData skeletonData = new SkeletonData();
        public Spine.AnimationState state;
        public Skeleton skeleton = new Skeleton();

        void Awake()
        {
            state = new Spine.AnimationState(skeletonData);
        }

        void Update()
        {
            state.Update(Time.deltaTime);
        }
    }
}
