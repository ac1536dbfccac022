/*
 * Sets up animations for nested object views, manages each view's sound-effect and looping
 * background players, and finds the view that shows a given object. The effect state is shared:
 * ChangeSound disposes and clears the cached sound and finishingSound players and records the new
 * SoundFile, and the next PlaySound builds a fresh player from that file. The background player is
 * kept with its file name, so a repeat request for the same file reuses it. Searching recurses
 * through ObjectView subviews only.
 */
using System;
using System.Collections.Generic;
using CocosSharp;
using IO = System.IO;
using ExtensionMethods;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using App.Animation;
using Audio;
using Audio2;
using Interactive;
using Nodes;
using Notifications;

namespace BriroVia
{
    partial class ObjectView : UiView
    {
        /// <summary>
        /// Visits every descendant. Each ObjectView runs its named animation action once. On every
        /// call it also refreshes its animator and reports its hidden interactions to the queue.
        /// </summary>
        public void initialiseAnimators()
        {
            foreach (var node in this.CollectDescendants())
            {
                if (!(node is ObjectView))
                    continue;

                var child = (ObjectView)node;

                if (!child.Anims_initialised)
                {
                    if (child.Object.animation_name != null)
                    {
                        var act = AnimationQueue.FindAnimation(child.Object.animation_name);

                        try
                        {
                            if (act != null)
                                act(child);
                        }
                        catch (Exception ex)
                        {
                            var messages = new Dictionary<string, string>();
                            messages.Add(Strings.DictKeyAnimation, child.Object.animation_name);

                            // On builds below this level the caught exception is dropped without
                            // being reported.
                            if ((int)Android.OS.Build.VERSION.SdkInt >= 21) // Lollipop, Xamarin Crashes minimum supported build.
                                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, messages);
                        }
                    }

                    // Set even when the lookup failed or the action threw, so a failing animation
                    // is not retried on later calls.
                    child.Anims_initialised = true;
                }

                // Unlike the one-time action above, this runs on every call, so repeated calls
                // update the existing animator.
                if (child.Object.Animator_method != null)
                    AnimationQueue.GetInstance().CreateOrUpdateForObject(child, child.Object.Animator_method);

                foreach (var action in child.Object.Interactions)
                    if (action.GetIsHidden())
                        AnimationQueue.GetInstance().OnStateChanged(child, action);
            }
        }

        /// <summary>
        /// A null name, or the name already loaded, leaves everything as it is. Any other name
        /// clears both cached players, so the next PlaySound builds one from the new file.
        /// </summary>
        public void ChangeSound(String soundname)
        {
            if (soundname == null)
                return;

            if (soundname.IsEqualToString(SoundFile))
                return;

            Object.ChangeSound(soundname);

            if (sound != null)
                sound.Dispose();

            if ((finishingSound != null))
                finishingSound.Dispose();

            sound = null;
            finishingSound = null;

            SoundFile = soundname.Copy();
        }

        public AudioPlayer PlaySound()
        {
            var pm = EventRelay.GetSharedInstance();

            // Players are built only when none is cached. Once one exists, the CheckForCompleted
            // choice is not revisited until ChangeSound clears them.
            if (sound == null && finishingSound == null)
            {
                if (SoundFile == null)
                    return null;

                if (SoundFile.Equals(Vars.Dummy.Mp3()))
                    return null;

                // The CheckForCompleted flag picks a player that repeats once over one that
                // repeats ten times.
                if (Object.BoolValue(Vars.CheckForCompleted))
                {
                    sound = null;
                    finishingSound = AudioPlayer.CreateRepeating(SoundFile, 1);
                }
                else
                {
                    finishingSound = null;
                    sound = AudioPlayer.CreateRepeating(SoundFile, 10);
                }
            }

            // A finishing player is started only if it is idle and is returned either way. The
            // regular player gets Play on every call with no IsPlaying check.
            if (finishingSound != null)
            {
                if (!finishingSound.IsPlaying)
                    finishingSound.Play();
                return finishingSound;
            }

            if (sound == null)
                return null;
            sound.Play();
            return sound;
        }

        public void StopSound()
        {
            if (finishingSound != null)
                finishingSound.Stop();

            if (sound != null)
                sound.Stop();
        }

        /// <summary>
        /// Reflects only the finishing player, so while only the regular player exists this is
        /// always false.
        /// </summary>
        public Boolean SoundPlaying
        {
            get
            {
                if (finishingSound != null)
                    return finishingSound.IsPlaying;

                return false;
            }
        }

        public Boolean HasObjectChanged()
        {
            return this.ObjectSyncVal != this.Object.ObjectSyncVal;
        }

        public SoundPlayer PlayBackgroundSound(String file)
        {
            if (file == null)
                return null;

            // Keeps just the base name and appends the suffix from Vars.Dummy.M4a(), so inputs
            // with different folders or extensions but the same base name map to one file.
            file = IO.Path.GetFileNameWithoutExtension(file);

            file += Vars.Dummy.M4a();

            if (BackgroundSound != null)
            {
                if (file.IsEqualToString(BackgroundSoundFile))
                {
                    BackgroundSound.Play();
                    return BackgroundSound;
                }

                // A different file replaces the old player, which is stopped and released before
                // the new one loads.
                BackgroundSound.Stop();
                BackgroundSound.Release();
                BackgroundSound = null;
            }

            BackgroundSoundFile = file;

            SoundPlayer SoundTrack = new SoundPlayer();

            SoundTrack.Load(file);
            SoundTrack.SetPlaybackRate(-1f);
            SoundTrack.SetLoopsEnabled(true);
            SoundTrack.Play();

            BackgroundSound = SoundTrack;

            return BackgroundSound;
        }

        public void StopBackgroundSound()
        {
            // Stops without releasing, so the player and its file name are kept. A later
            // PlayBackgroundSound with the same file calls Play on this same player.
            if (BackgroundSound != null)
            {
                BackgroundSound.Stop();
                return;
            }
        }

        public void ToggleVideo()
        {
        }

        /// <summary>
        /// Searches depth-first, checking each child by reference and then its subtree. Returns the
        /// first match, or null when none is found.
        /// </summary>
        public ObjectView FindObjectView(DHObject ob)
        {
            foreach (var child in this.GetSubviewList())
                if (child is ObjectView)
                {
                    if (((ObjectView)child).Object == ob)
                        return ((ObjectView)child);
                    var view = ((ObjectView)child).FindObjectView(ob);
                    if (view != null)
                        return view;
                }

            return null;
        }
    }
}
