/*
 * Runs per-frame animation callbacks for object views from a single shared queue, and eases global
 * volume and master playback speed toward their targets. Each Update call first measures the time
 * since the previous call, capped at 60 ms, and caches it in deltaTime for GetDeltaTime. It then
 * converts that time into 60 fps frames to scale the speed ramps. Next it runs every queued
 * animation, found by name through reflection on Animations and cached, for views whose room layer
 * is active. Physics and interactions are then stepped on the last layer it reached.
 */
using Bags;
using CocosSharp;
using Interactive;
using Localization;
using BriroVia;
using Randomness;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace App.Animation
{
    class AnimationQueue
    {
        public bool IsSuspended;
        /// <summary>
        /// Keyed by animation name; it stores misses as null, so a missing method is looked up by
        /// reflection only once.
        /// </summary>
        static Dictionary<string, Action<ObjectView>> animationCache = new Dictionary<string, Action<ObjectView>>();
        double deltaTime;
        static AnimationQueue instance;
        List<Tuple<ObjectView, string>> queue;
        DateTime lastUpdate;
        DateTime lastReset;

        /// <summary>
        /// Created lazily on first access; every static helper goes through this one instance.
        /// </summary>
        public static AnimationQueue GetInstance()
        {
            if (instance == null)
                instance = new AnimationQueue();
            return instance;
        }

        /// <summary>The older version's name (Animator.SharedAnimator).</summary>
        public static AnimationQueue SharedAnimator => GetInstance();

        public DateTime GetLastUpdate()
        {
            return lastUpdate;
        }
        public void SetLastUpdate(DateTime a)
        {
            lastUpdate = a;
        }
        public DateTime GetLastReset()
        {
            return lastReset;
        }
        public void SetLastReset(DateTime a)
        {
            lastReset = a;
        }

        AnimationQueue()
        {
            Resume();
            queue = new List<Tuple<ObjectView, string>>();
        }
        /// <summary>
        /// Update sets lastUpdate to the previous reset and lastReset to now, so the negated offset
        /// is the elapsed seconds. For example, 30 ms elapsed gives 0.03. The result is cached
        /// until Update zeroes deltaTime. The first call measures from DateTime.MinValue and is
        /// therefore capped at 0.06.
        /// </summary>
        public static double GetDeltaTime()
        {
            if (GetInstance().deltaTime == 0)
            {
                TimeSpan offset = GetInstance().GetLastUpdate().Subtract(GetInstance().GetLastReset());
                double ret = -offset.TotalMilliseconds / 1000;
                if (ret > 0.06)
                {
                    ret = 0.06;
                    GetInstance().SetLastUpdate(DateTime.UtcNow.AddMilliseconds(-60));
                }
                GetInstance().deltaTime = ret;
            }
            return GetInstance().deltaTime;
        }

        /// <summary>
        /// The name's first letter is upper-cased before the lookup, so "bounce" and "Bounce"
        /// resolve to the same method. An empty name throws from Substring.
        /// </summary>
        public static Action<ObjectView> FindAnimation(string a)
        {
            Action<ObjectView> ret = null;
            if (!animationCache.TryGetValue(a, out ret))
            {
                // Get animation method by name
                MethodInfo info = typeof(Animations).GetMethod(a.Substring(0, 1).ToUpper() + a.Substring(1), new Type[] { typeof(ObjectView) });
                if (info != null)
                    ret = (Action<ObjectView>)Delegate.CreateDelegate(typeof(Action<ObjectView>), info);

                // Save new animation method or null if it was not found
                animationCache[a] = ret;
            }

            return ret;
        }

        public void Pause()
        {
            IsSuspended = true;
        }

        public void Resume()
        {
            IsSuspended = false;
        }

        public void Update()
        {
            // While paused, no time is measured, so the first frame after Resume can see a long
            // gap, which is capped at 0.06 s.
            if (IsSuspended)
                return;

            var previous = GetLastReset();
            SetLastUpdate(new DateTime(previous.Ticks));
            SetLastReset(DateTime.UtcNow);
            deltaTime = 0;

            // Converts seconds into 60 fps frames: 0.03 s gives 1.8, and the 0.06 s cap gives 3.6.
            var perFrame = (float)(GetDeltaTime() / (1.0 / 60.0));
            PlayfieldLayer layer = null;

            var volume = ResourceCache.GetGlobalVolume();
            // Volume moves 0.01 per call and is not scaled by frame time, then clamped to 0..1.
            if (ResourceCache.GetIsMuted())
            {
                volume -= 0.01f;
                if (volume < 0)
                    volume = 0;
            }
            else
            {
                volume += 0.01f;
                if (volume > 1)
                    volume = 1;
            }
            ResourceCache.SetGlobalVolume(volume);

            var speed = ResourceCache.GetMasterSpeed();
            // Playing raises the speed, recording lowers it ten times faster, and muting or a
            // speed below 1 lowers it slowly. The result is clamped to 0..5.
            if (ResourceCache.GetIsPlaying())
                speed += 0.001f * perFrame;
            else if (ResourceCache.GetIsRecording())
                speed -= 0.01f * perFrame;
            else if (ResourceCache.GetIsMuted() || speed < 1)
                speed -= 0.001f * perFrame;

            if (speed < 0)
                speed = 0;
            else if (speed > 5)
                speed = 5;
            ResourceCache.SetMasterSpeed(speed);

            // Update each animation
            foreach (var entry in queue.ToArray())
            {
                var view = entry.Item1;
                var roomView = view.RoomView;

                if (roomView == null)
                {
                    // A view without a room layer has its entries dropped after the object's name
                    // is logged.
                    AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(9582) + view.Object.Name);
                    RemoveEntriesFor(view);
                    continue;
                }

                layer = roomView;
                if (!layer.IsActive)
                    continue;

                var animationMethod = FindAnimation(entry.Item2);

                try
                {
                    if (animationMethod != null)
                        animationMethod(view);
                }
                catch (Exception) { }
            }

            // layer holds the room of the last entry that had one, so physics runs once per
            // Update, not once per entry.
            if (layer != null && layer.IsActive)
            {
                layer.StepPhysics();
                layer.ProcessInteractions();
            }
        }

        public void Enqueue(ObjectView a, string b)
        {
            // Removal matches the underlying model object, so each object keeps at most one
            // animation.
            RemoveAllFor(a);
            queue.Add(new Tuple<ObjectView, string>(a, b.Substring(0, 1).ToUpper() + b.Substring(1)));
        }
        public void LoopAnimation(ObjectView a, string b) => Enqueue(a, b);
        public void CreateOrUpdateForObject(ObjectView a, string b) => Enqueue(a, b);
        public void OnStateChanged(ObjectView a, ProfileRecord b)
        {
        }
        public void RemoveAllFor(ObjectView a)
        {
            foreach (var b in queue.ToArray())
                if (ReferenceEquals(b.Item1.Object, a.Object))
                    queue.Remove(b);
        }
        /// <summary>
        /// Matches by view reference, unlike RemoveAllFor, which matches by model object.
        /// </summary>
        public void RemoveEntriesFor(ObjectView a)
        {
            var AnimationList = queue.ToArray();
            for (var x = 0; x < AnimationList.Length; x++)
            {
                var e = AnimationList[x];
                if (ReferenceEquals(e.Item1, a))
                    queue.Remove(e);
            }
        }

        /// <summary>
        /// Recurses depth-first through subviews that are ObjectViews and skips other sprite types.
        /// </summary>
        public void RemoveSubtree(ObjectView a)
        {
            RemoveEntriesFor(a);

            foreach (var sprite in a.GetSubviewList())
                if (sprite is ObjectView)
                    RemoveSubtree((ObjectView)sprite);
        }

        public void Clear()
        {
            queue.Clear();
        }
    }
}
