// Stands in for the Spine runtime here: animation tracks with queued entries and Complete events.
// Skeleton data is art, so every animation lasts one second.
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public readonly string name;
        public readonly float duration = 1f;

        public Animation(string name)
        {
            this.name = name;
        }
    }

    public class TrackEntry
    {
        public Animation animation;
        public bool loop;
        public float timeScale = 1;
        public float MixDuration;
        public float TrackTime;
        internal int completions;

        public float TimeScale
        {
            get { return timeScale; }
            set { timeScale = value; }
        }

        public float AnimationTime
        {
            get { return loop ? TrackTime % animation.duration : System.Math.Min(TrackTime, animation.duration); }
        }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public event TrackEntryDelegate Complete;

        private readonly Dictionary<int, TrackEntry> current = new Dictionary<int, TrackEntry>();
        private readonly Dictionary<int, Queue<TrackEntry>> queued = new Dictionary<int, Queue<TrackEntry>>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Queue(trackIndex).Clear();
            // Any name gets a new animation in this stub, unlike Spine, which throws when the
            // skeleton has no animation of that name.
            var entry = new TrackEntry { animation = new Animation(animationName), loop = loop };
            current[trackIndex] = entry;
            return entry;
        }

        /// <summary>
        /// The delay is ignored here, and the queued entry starts when the current one completes,
        /// unlike Spine, which uses the delay to time its start.
        /// </summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            if (GetCurrent(trackIndex) == null) return SetAnimation(trackIndex, animationName, loop);
            var entry = new TrackEntry { animation = new Animation(animationName), loop = loop };
            Queue(trackIndex).Enqueue(entry);
            return entry;
        }

        public void ClearTrack(int trackIndex)
        {
            current.Remove(trackIndex);
            Queue(trackIndex).Clear();
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return current.TryGetValue(trackIndex, out var entry) ? entry : null;
        }

        private Queue<TrackEntry> Queue(int trackIndex)
        {
            if (!queued.ContainsKey(trackIndex)) queued[trackIndex] = new Queue<TrackEntry>();
            return queued[trackIndex];
        }

        public void Update(float delta)
        {
            foreach (var track in new List<int>(current.Keys))
            {
                var entry = current[track];
                entry.TrackTime += delta * entry.timeScale;
                int loops = (int)(entry.TrackTime / entry.animation.duration);
                if (!entry.loop && loops > 1) loops = 1;
                bool completed = false;
                while (entry.completions < loops && GetCurrent(track) == entry)
                {
                    entry.completions++;
                    completed = true;
                    if (Complete != null) Complete(entry);
                }
                if (GetCurrent(track) == entry && (completed || (!entry.loop && entry.completions > 0)) && Queue(track).Count > 0)
                {
                    current[track] = Queue(track).Dequeue();
                }
            }
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : UnityEngine.MonoBehaviour
    {
        [System.NonSerialized] public AnimationState state;

        private void Awake()
        {
            state = new AnimationState();
        }

        private void Update()
        {
            state.Update(UnityEngine.Time.deltaTime);
        }
    }
}
