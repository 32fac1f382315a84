// Stand-in for Spine's AnimationState and TrackEntry (the Spine runtime is not on this machine): tracks, queued animations, track time and Start/Complete/End events, advanced by the stand-in's frames.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public event TrackEntryDelegate Start, End, Complete;

        static readonly Animation EmptyAnimation = new Animation("<empty>", 0f);

        readonly AnimationStateData data;
        readonly ExposedList<TrackEntry> tracks = new ExposedList<TrackEntry>();
        readonly List<(int kind, TrackEntry entry)> queue = new List<(int, TrackEntry)>();
        bool draining, drainDisabled;
        const int StartEvent = 0, EndEvent = 1, CompleteEvent = 2;

        public AnimationState(AnimationStateData data) { this.data = data ?? throw new ArgumentNullException(nameof(data)); }

        public AnimationStateData Data => data;
        public ExposedList<TrackEntry> Tracks => tracks;
        public float TimeScale { get; set; } = 1f;

        // Advances every track: delays count down first, then track time; Complete when an animation reaches its end (each loop);
        // a queued entry takes over once the current one's track time reaches the queued entry's delay.
        public void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry current = tracks.Items[i];
                if (current == null) continue;
                float step = delta * current.TimeScale;
                if (current.delay > 0f)
                {
                    current.delay -= step;
                    if (current.delay > 0f) continue;
                    step = -current.delay;
                    current.delay = 0f;
                }

                float before = current.trackTime;
                current.trackTime += step;
                if (Completed(current, before)) Enqueue(CompleteEvent, current);
                current.updated = true;

                TrackEntry next = current.next;
                if (next != null && current.trackTime >= next.delay)
                {
                    float over = current.trackTime - next.delay;
                    next.delay = 0f;
                    next.trackTime = current.TimeScale == 0f ? 0f : over / current.TimeScale * next.TimeScale;
                    current.next = null;
                    tracks.Items[i] = next;
                    Enqueue(EndEvent, current);
                    Enqueue(StartEvent, next);
                }
                else if (current.trackTime >= current.TrackEnd)
                {
                    tracks.Items[i] = null;
                    Enqueue(EndEvent, current);
                }
            }
            Drain();
        }

        static bool Completed(TrackEntry entry, float before)
        {
            float duration = entry.AnimationEnd - entry.AnimationStart;
            float now = entry.trackTime;
            if (entry.Loop)
                return duration == 0f || Math.Floor(now / duration) > Math.Floor(before / duration);
            return now >= duration && (before < duration || !entry.updated);
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
            => SetAnimation(trackIndex, data.SkeletonData.FindAnimation(animationName), loop);

        // Replaces the track's current entry (End for it; its queue is dropped) and starts the new one at once (Start).
        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            if (animation == null) throw new ArgumentNullException(nameof(animation), "animation cannot be null.");
            TrackEntry current = ExpandToIndex(trackIndex);
            if (current != null)
            {
                current.next = null;
                Enqueue(EndEvent, current);
            }
            TrackEntry entry = NewEntry(trackIndex, animation, loop, current);
            tracks.Items[trackIndex] = entry;
            Enqueue(StartEvent, entry);
            Drain();
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
            => AddAnimation(trackIndex, data.SkeletonData.FindAnimation(animationName), loop, delay);

        // Queues after the track's last entry. delay > 0: seconds after the previous entry starts; delay <= 0: the previous
        // entry's duration (its next loop end when looping) minus the mix, plus delay. An empty track starts it at once.
        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            if (animation == null) throw new ArgumentNullException(nameof(animation), "animation cannot be null.");
            TrackEntry last = ExpandToIndex(trackIndex);
            if (last != null) while (last.next != null) last = last.next;
            TrackEntry entry = NewEntry(trackIndex, animation, loop, last);
            if (last == null)
            {
                tracks.Items[trackIndex] = entry;
                Enqueue(StartEvent, entry);
                Drain();
            }
            else
            {
                last.next = entry;
                if (delay <= 0f)
                {
                    float duration = last.AnimationEnd - last.AnimationStart;
                    if (duration != 0f)
                    {
                        if (last.Loop) delay += duration * (1 + (int)(last.trackTime / duration));
                        else delay += Math.Max(duration, last.trackTime);
                        delay -= data.GetMix(last.Animation, animation);
                    }
                    else delay += last.trackTime;
                }
            }
            entry.delay = delay;
            return entry;
        }

        public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration)
        {
            TrackEntry entry = SetAnimation(trackIndex, EmptyAnimation, false);
            entry.MixDuration = mixDuration;
            entry.TrackEnd = mixDuration;
            return entry;
        }

        public void ClearTracks()
        {
            bool old = drainDisabled;
            drainDisabled = true;
            for (int i = 0; i < tracks.Count; i++) ClearTrack(i);
            tracks.Clear();
            drainDisabled = old;
            Drain();
        }

        public void ClearTrack(int trackIndex)
        {
            if (trackIndex < 0 || trackIndex >= tracks.Count) return;
            TrackEntry current = tracks.Items[trackIndex];
            if (current == null) return;
            current.next = null;
            tracks.Items[trackIndex] = null;
            Enqueue(EndEvent, current);
            Drain();
        }

        public TrackEntry GetCurrent(int trackIndex)
            => trackIndex >= 0 && trackIndex < tracks.Count ? tracks.Items[trackIndex] : null;

        TrackEntry ExpandToIndex(int index)
        {
            if (index < 0) throw new ArgumentOutOfRangeException(nameof(index), "index must be >= 0.");
            if (index < tracks.Count) return tracks.Items[index];
            tracks.EnsureSize(index + 1);
            return null;
        }

        TrackEntry NewEntry(int trackIndex, Animation animation, bool loop, TrackEntry last) => new TrackEntry
        {
            TrackIndex = trackIndex,
            animation = animation,
            Loop = loop,
            AnimationStart = 0f,
            AnimationEnd = animation.Duration,
            TrackEnd = float.MaxValue,
            MixDuration = last == null ? 0f : data.GetMix(last.Animation, animation),
        };

        void Enqueue(int kind, TrackEntry entry) => queue.Add((kind, entry));

        // Fires the queued events in order; events raised by handlers (a SetAnimation in a Complete handler) join the same pass.
        void Drain()
        {
            if (draining || drainDisabled) return;
            draining = true;
            try
            {
                for (int i = 0; i < queue.Count; i++)
                {
                    (int kind, TrackEntry entry) = queue[i];
                    switch (kind)
                    {
                        case StartEvent: entry.RaiseStart(); Start?.Invoke(entry); break;
                        case EndEvent: entry.RaiseEnd(); End?.Invoke(entry); break;
                        default: entry.RaiseComplete(); Complete?.Invoke(entry); break;
                    }
                }
            }
            finally
            {
                queue.Clear();
                draining = false;
            }
        }
    }

    public class TrackEntry
    {
        internal Animation animation;
        internal TrackEntry next;
        internal bool updated;

        public float delay;
        public float trackTime;

        public event AnimationState.TrackEntryDelegate Start, End, Complete;

        public Animation Animation => animation;
        public int TrackIndex { get; internal set; }
        public bool Loop { get; set; }
        public float Delay { get => delay; set => delay = value; }
        public float TrackTime { get => trackTime; set => trackTime = value; }
        public float TrackEnd { get; set; }
        public float AnimationStart { get; set; }
        public float AnimationEnd { get; set; }
        public float TimeScale { get; set; } = 1f;
        public float Alpha { get; set; } = 1f;
        public float MixDuration { get; set; }
        public TrackEntry Next => next;

        // Time within the animation: wraps while looping, stops at the end otherwise.
        public float AnimationTime
        {
            get
            {
                float duration = AnimationEnd - AnimationStart;
                if (Loop) return duration == 0f ? AnimationStart : trackTime % duration + AnimationStart;
                return Math.Min(trackTime + AnimationStart, AnimationEnd);
            }
        }

        public bool IsComplete => trackTime >= AnimationEnd - AnimationStart;

        internal void RaiseStart() => Start?.Invoke(this);
        internal void RaiseEnd() => End?.Invoke(this);
        internal void RaiseComplete() => Complete?.Invoke(this);

        public override string ToString() => animation == null ? "<none>" : animation.name;
    }
}
