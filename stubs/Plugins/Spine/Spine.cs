// Stand-in for the Spine runtime and Spine.Unity. There is no skeleton data here, so every named animation
// lasts a fixed 1 second (Animation.Duration); tracks advance on the engine clock (times timeScale) and fire
// Start when set and Complete when the animation ends (each loop for looping ones). Skeletons keep the skin
// and slot attachments set on them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public delegate void TrackEntryDelegate(TrackEntry trackEntry);

    public class TrackEntry
    {
        public int TrackIndex;
        public string AnimationName;
        public bool Loop;
        public float TrackTime;
        public bool IsComplete => TrackTime >= AnimationState.Duration;
        public event TrackEntryDelegate Start, Complete;
        internal void OnStart() { Start?.Invoke(this); }
        internal void OnComplete() { Complete?.Invoke(this); }
    }

    public class AnimationState
    {
        public const float Duration = 1f;
        readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();
        public event TrackEntryDelegate Start, Complete;

        public TrackEntry GetCurrent(int trackIndex) { tracks.TryGetValue(trackIndex, out var e); return e; }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var e = new TrackEntry { TrackIndex = trackIndex, AnimationName = animationName, Loop = loop };
            tracks[trackIndex] = e;
            e.OnStart();
            Start?.Invoke(e);
            return e;
        }

        public void ClearTrack(int trackIndex) { tracks.Remove(trackIndex); }

        public void Update(float delta)
        {
            foreach (var e in new List<TrackEntry>(tracks.Values))
            {
                float before = e.TrackTime;
                e.TrackTime += delta;
                int ends = e.Loop ? (int)(e.TrackTime / Duration) - (int)(before / Duration) : (before < Duration && e.TrackTime >= Duration ? 1 : 0);
                for (int i = 0; i < ends && GetCurrent(e.TrackIndex) == e; i++) { e.OnComplete(); Complete?.Invoke(e); }
            }
        }
    }

    public class SlotData { public string name; }

    public class Slot
    {
        public SlotData Data;
        public float R = 1, G = 1, B = 1, A = 1;
        public string AttachmentName;
    }

    public class Skeleton
    {
        public readonly List<Slot> Slots = new List<Slot>();
        public string Skin;

        public void SetSkin(string skinName) { Skin = skinName; }
        public Slot FindSlot(string slotName) { return Slots.Find(s => s.Data.name == slotName); }

        // Without skeleton data a slot exists once something is attached to it by name.
        public void SetAttachment(string slotName, string attachmentName)
        {
            var s = FindSlot(slotName);
            if (s == null) Slots.Add(s = new Slot { Data = new SlotData { name = slotName } });
            s.AttachmentName = attachmentName;
        }
    }
}

namespace Spine.Unity
{
    public class AtlasAsset { public Material[] materials; }
    public class SkeletonDataAsset { public AtlasAsset[] atlasAssets; }

    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public Spine.AnimationState state = new Spine.AnimationState();
        public Skeleton skeleton = new Skeleton();
        public bool loop;
        public float timeScale = 1;

        public Spine.AnimationState AnimationState => state;

        // Fresh state and skeleton per object (copies made by Instantiate don't share them).
        void Awake() { state = new Spine.AnimationState(); skeleton = new Skeleton(); }

        public string AnimationName
        {
            get => state.GetCurrent(0)?.AnimationName;
            set
            {
                if (value == AnimationName) return;
                if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
                else state.SetAnimation(0, value, loop);
            }
        }

        public void Update() { state.Update(Time.deltaTime * timeScale); }
    }

    public class SkeletonUtilityBone : MonoBehaviour
    {
        public bool scale = true;
    }

    // Waits until the track entry's animation completes.
    public class WaitForSpineAnimationComplete : CustomYieldInstruction
    {
        bool done;
        public WaitForSpineAnimationComplete(TrackEntry trackEntry) { trackEntry.Complete += e => done = true; }
        public override bool keepWaiting => !done;
    }
}
