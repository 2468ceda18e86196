// Stand-in for the Spine runtime (spine-csharp and spine-unity), which animates and draws skeletal art.
// A plain stand-in that lets the game's code run: there is no art, so a skeleton has no bones and no
// events, and any animation asked for exists with a fixed length. An animation set on track 0 advances
// with the frame time and raises Complete at its end; a non-looping one then leaves the track empty.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    /// <summary>A list whose backing array is exposed.</summary>
    public class ExposedList<T>
    {
        public T[] Items = new T[0];

        internal void Add(T item)
        {
            T[] items = new T[Items.Length + 1];
            Items.CopyTo(items, 0);
            items[Items.Length] = item;
            Items = items;
        }
    }

    public class Animation
    {
        internal Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; private set; }

        internal float Duration { get; private set; }
    }

    /// <summary>An event keyed in an animation; the stand-in's animations have none.</summary>
    public class Event
    {
    }

    public class BoneData
    {
    }

    public class Bone
    {
        public float WorldX { get; private set; }

        public float WorldY { get; private set; }
    }

    /// <summary>The setup data of a skeleton. Without art it has no bones; animations are made when asked for.</summary>
    public class SkeletonData
    {
        /// <summary>Length in seconds of every animation, as the art that would give it is absent.</summary>
        internal const float AnimationDuration = 1.0f;

        readonly ExposedList<Animation> animations = new ExposedList<Animation>();

        public ExposedList<Animation> Animations
        {
            get { return animations; }
        }

        public Animation FindAnimation(string animationName)
        {
            if (string.IsNullOrEmpty(animationName)) return null;
            foreach (Animation animation in animations.Items)
            {
                if (animation.Name == animationName) return animation;
            }
            Animation added = new Animation(animationName, AnimationDuration);
            animations.Add(added);
            return added;
        }

        public BoneData FindBone(string boneName)
        {
            return null;
        }
    }

    public class Skeleton
    {
        internal Skeleton(SkeletonData data)
        {
            Data = data;
        }

        public SkeletonData Data { get; private set; }

        public Bone FindBone(string boneName)
        {
            return null;
        }
    }

    public class AnimationStateData
    {
        internal AnimationStateData(SkeletonData skeletonData)
        {
            SkeletonData = skeletonData;
        }

        public SkeletonData SkeletonData { get; private set; }
    }

    /// <summary>One animation playing on a track.</summary>
    public class TrackEntry
    {
        internal Animation Animation;
        internal bool Loop;
        internal float Time;
    }

    /// <summary>The animations playing on a skeleton's tracks.</summary>
    public class AnimationState
    {
        public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

        /// <summary>Raised for events keyed in an animation; the stand-in's animations have none, so it never is.</summary>
#pragma warning disable 0067
        public event EventDelegate Event;
#pragma warning restore 0067

        /// <summary>Raised each time an animation reaches its end (every loop for a looping one).</summary>
        public event CompleteDelegate Complete;

        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        internal AnimationState(AnimationStateData data)
        {
            Data = data;
            TimeScale = 1.0f;
        }

        public AnimationStateData Data { get; private set; }

        public float TimeScale { get; set; }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        internal void SetAnimation(int trackIndex, string animationName, bool loop)
        {
            while (tracks.Count <= trackIndex) tracks.Add(null);
            tracks[trackIndex] = new TrackEntry { Animation = Data.SkeletonData.FindAnimation(animationName), Loop = loop };
        }

        internal void ClearTrack(int trackIndex)
        {
            if (trackIndex < tracks.Count) tracks[trackIndex] = null;
        }

        /// <summary>Advances every track by delta seconds (times TimeScale).</summary>
        internal void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < tracks.Count; ++i)
            {
                TrackEntry entry = tracks[i];
                if (entry == null) continue;

                float duration = entry.Animation.Duration;
                float before = entry.Time;
                entry.Time += delta;
                int loopsBefore = (int)(before / duration);
                int loopsAfter = (int)(entry.Time / duration);
                if (loopsAfter <= loopsBefore) continue;

                if (entry.Loop)
                {
                    if (Complete != null) Complete(this, i, loopsAfter);
                    continue;
                }

                if (Complete != null) Complete(this, i, 1);
                // A handler may already have put another animation on the track.
                if (i < tracks.Count && tracks[i] == entry) tracks[i] = null;
            }
        }
    }
}

/// <summary>The asset holding a skeleton's setup data.</summary>
public class SkeletonDataAsset : ScriptableObject
{
    public Spine.SkeletonData GetSkeletonData(bool quiet)
    {
        return new Spine.SkeletonData();
    }
}

/// <summary>Draws a skeleton; `valid` is false while it is paused.</summary>
public class SkeletonRenderer : MonoBehaviour
{
    public Spine.Skeleton skeleton;

    public bool valid;

    protected virtual void Awake()
    {
        Reset();
    }

    /// <summary>Builds the skeleton again (from empty data, as there is no art).</summary>
    public virtual void Reset()
    {
        skeleton = new Spine.Skeleton(new Spine.SkeletonData());
        valid = true;
    }
}

/// <summary>Plays animations on a skeleton: AnimationName is the animation on track 0. It is drawn by the Renderer beside it.</summary>
[RequireComponent(typeof(Renderer))]
public class SkeletonAnimation : SkeletonRenderer
{
    public Spine.AnimationState state;

    public bool loop;

    public float timeScale = 1.0f;

    /// <summary>The animation last set, played again by Reset.</summary>
    [SerializeField]
    string _animationName;

    /// <summary>Name of the animation playing on track 0; null when none is.</summary>
    public string AnimationName
    {
        get
        {
            if (state == null) return _animationName;
            Spine.TrackEntry entry = state.GetCurrent(0);
            return entry == null ? null : entry.Animation.Name;
        }
        set
        {
            if (value == AnimationName) return;
            _animationName = value;
            if (state == null) return;
            if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
            else state.SetAnimation(0, value, loop);
        }
    }

    /// <summary>Builds the skeleton and a new animation state (without handlers), and starts the last animation set.</summary>
    public override void Reset()
    {
        base.Reset();
        state = new Spine.AnimationState(new Spine.AnimationStateData(skeleton.Data));
        if (!string.IsNullOrEmpty(_animationName)) state.SetAnimation(0, _animationName, loop);
    }

    protected virtual void Update()
    {
        if (!valid || state == null) return;
        state.Update(Time.deltaTime * timeScale);
    }
}

/// <summary>A transform that follows a skeleton's bone.</summary>
public class SkeletonUtilityBone : MonoBehaviour
{
    public string boneName;
}
