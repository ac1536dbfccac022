/*
 * Drives per-call room light effects and TV setup for object views. The light-source routines
 * attach or clear a master frame on a view's attachment and on an optional "nstober" child.
 * Daynight and xDaynight step opacities by 0.01 per call from shared ResourceCache state. Window
 * views get their layers and two particle emitters built on first use by CreateRainWindow, which
 * stores them as temp objects that Daynight later reads by key. Tv_init loads and decodes a webm
 * asset through Tv_init_video, caches the decoder and file bytes on the object, and adds a screen
 * view behind the TV's content.
 */
using Android.Graphics;
using CameraFrames;
using GameData;
using CocosSharp;
using Display2;
using Frames;
using GameObjects;
using Localization;
using Microsoft.Xna.Framework.Graphics;
using NativeCamera;
using Nodes;
using Randomness;
using SmallWindParticles;
using Sprites2;
using SwayingParticles;
using System;
using System.IO;
using Timestamps;

namespace BriroVia
{
    partial class Animations
    {
        /// <summary>
        /// Takes either the light source itself or any view in its room. roomView keeps the
        /// original argument, and that view, not the light source, receives the stepped opacity at
        /// the end.
        /// </summary>
        public static void xDaynight(ObjectView objectView)
        {
            ObjectView roomView = objectView;
            if (!objectView.Object.Name.Equals("light_source"))
            {
                // The null-conditional lookups leave objectView null when there is no room or no
                // light_source, and Do_light_source accepts a null argument.
                objectView = roomView.RoomView?.GetChildByName("light_source");
            }
            ObjectView nstober = objectView?.RoomView?.GetChildByName("nstober");
            Do_light_source(objectView);

            // The shared value is stepped by 0.01 per call, down while muted and up otherwise, and
            // clamped to 0..1. For example, 0.995 unmuted becomes 1.005 and is clamped to 1, so a
            // full fade takes 100 calls.
            float opacity = ResourceCache.GetGlobalVolume();

            if (ResourceCache.GetIsMuted())
            {
                opacity = opacity - 0.01f;
                if (opacity < 0)
                {
                    opacity = 0;
                }
            }
            else
            {
                opacity = opacity + 0.01f;
                if (opacity > 1)
                {
                    opacity = 1;
                }
            }
            // Writing the value back before applying it makes the next call start from this value.
            ResourceCache.SetGlobalVolume(opacity);

            roomView.SetOpacityValue(opacity);
            nstober?.SetOpacityValue(opacity);
        }

        /// <summary>
        /// The light_source branch reapplies the current shared value without stepping it, so only
        /// xDaynight changes that value.
        /// </summary>
        public static void Daynight(ObjectView objectView)
        {
            if (objectView.Object.Name.Equals("light_source"))
            {
                float opacity = ResourceCache.GetGlobalVolume();
                Do_light_source(objectView);
                objectView.SetOpacityValue(opacity);
                ObjectView nstober = objectView.RoomView.GetChildByName("nstober");
                if (nstober != null)
                {
                    nstober.SetOpacityValue(opacity);
                }
                return;
            }

            ObjectView outsideView = objectView;
            // These casts run before the isOwn check. A missing temp object gives null, which
            // matters only once the emitters are used below.
            ParticleEmitter windowParticleEmitter = (ParticleEmitter)outsideView.Object.TempObject("emitter");
            ParticleEmitter cloudParticleEmitter = (ParticleEmitter)objectView.Object.TempObject("cloudEmitter");
            UiView outsideLightImageView = (UiView)outsideView.Object.TempObject("imageView");

            if (!outsideView.Object.Bool("isOwn"))
            {
                return;
            }
            // The image view marks that the window's layers exist. The first call builds them and
            // returns, so fading starts on the next call.
            if (outsideLightImageView == null)
            {
                CreateRainWindow(outsideView);
                return;
            }

            // The window's first child is hidden on every call, as CreateRainWindow does when
            // building.
            outsideView.Children[0].Opacity = (byte)0;
            UiView rainLayer = (UiView)outsideView.Object.TempObject("rainLayer");
            rainLayer?.SetOpacityValue(ResourceCache.GetGlobalVolume());

            // Recording takes precedence over playing. While recording, the cloud emitter runs and
            // the wind emitter stops; while playing it is the reverse. Otherwise both stop and the
            // layer fades out by 0.01 per call, clamped at 0, just as the other branches clamp at
            // 1.
            if (ResourceCache.GetIsRecording())
            {
                outsideLightImageView.SetOpacityValue(System.Math.Min(outsideLightImageView.GetOpacityValue() + 0.01f, 1f));
                cloudParticleEmitter.Start();
                windowParticleEmitter.Stop();
            }
            else if (ResourceCache.GetIsPlaying())
            {
                outsideLightImageView.SetOpacityValue(System.Math.Min(outsideLightImageView.GetOpacityValue() + 0.01f, 1f));
                cloudParticleEmitter.Stop();
                windowParticleEmitter.Start();
            }
            else
            {
                outsideLightImageView.SetOpacityValue(System.Math.Max(outsideLightImageView.GetOpacityValue() - 0.01f, 0f));
                cloudParticleEmitter.Stop();
                windowParticleEmitter.Stop();
            }
        }

        /// <summary>
        /// Builds the window's layers: an image view for the optional rain sprite, and a background
        /// view that hosts the cloud overlay, the master frame and both emitters. The keys stored
        /// on window.Object ("rainLayer", "imageView", "cloudEmitter", "emitter") are the ones
        /// Daynight reads, so renaming one here needs the same change there.
        /// </summary>
        public static void CreateRainWindow(ObjectView window)
        {
            window.Children[0].Opacity = (byte)0;

            UiView cloudImageView = new UiView(new CGRect(0, 0, window.Object.Width, window.Object.Height));
            window.AddSubview(cloudImageView);
            UiView backgroundView = new UiView(new CGRect(0, 0, window.Object.Width, window.Object.Height));
            window.AddSubview(backgroundView);
            // The overlay and both emitters are 200 units wider than the window.
            UiView cloudView = new UiView(new CGRect(0, 0, window.Object.Width + 200, window.Object.Height));
            cloudView.SetBorderColor(Colors.Black());
            cloudView.SetOpacityValue(0.5f);
            backgroundView.AddSubview(cloudView);

            FrameNode rainFrame = new FrameNode();
            // The window object's "scale" string selects the sprite. Its size sets the frame's
            // bounding box here and centres the rain layer below.
            SpriteCache size = SpriteCache.Create(window.Object.String("scale"));
            rainFrame.SetBoundingBox(new CGRect(0, 0, size.GetSize().Width, size.GetSize().Height));
            rainFrame.SetContent(size.GetSprite());
            backgroundView.attachment.SetMasterFrame(rainFrame);

            // The rain layer is added only when this flag, whose key comes from a resource string,
            // is false. Otherwise no "rainLayer" is stored, and Daynight's null-conditional call
            // skips it.
            if (!window.Object.Bool(ResourceStrings.DecryptResourceString(12654)))
            {
                SequenceSprite rainLayer = new SequenceSprite(size);
                cloudImageView.AddSubview(rainLayer);
                cloudImageView.SendToBack(rainLayer);
                // The layer is positioned at half the sprite size, e.g. a 300x200 sprite puts its
                // centre at (150, 100).
                rainLayer.ApplyPosition(new CCPoint(size.GetSize().Width / 2f, size.GetSize().Height / 2f));
                window.Object.TempObject("rainLayer", rainLayer);
                // The layer starts hidden while muted, consistent with the shared value Daynight
                // later copies onto it.
                if (ResourceCache.GetIsMuted())
                {
                    rainLayer.SetOpacityValue(0f);
                }
            }

            ParticleEmitter cloudParticleEmitter = new ParticleEmitter(new CGRect(0f, 0f, window.Object.Width + 200f, window.Object.Height));
            backgroundView.AddSubview(cloudParticleEmitter);
            // Both emitters start at the same point with the same numeric arguments. Only the
            // particle type differs, and only the cloud emitter is given a plist path.
            cloudParticleEmitter.StartAtParticle(new CCPoint(512f, 20f), typeof(SwayingParticle), 40, 5.0f, "../rain/cloudlist.plist");

            window.Object.TempObject("imageView", backgroundView);
            window.Object.TempObject("cloudEmitter", cloudParticleEmitter);

            ParticleEmitter windowParticleEmitter = new ParticleEmitter(new CGRect(0f, 0f, window.Object.Width + 200f, window.Object.Height));
            backgroundView.AddSubview(windowParticleEmitter);
            windowParticleEmitter.StartAtParticle(new CCPoint(512f, 20f), typeof(SmallWindParticle), 40, 5.0f, null);

            window.Object.TempObject("emitter", windowParticleEmitter);

            // Unless recording, the background starts fully transparent, and Daynight raises it
            // while recording or playing.
            if (!ResourceCache.GetIsRecording())
            {
                backgroundView.SetOpacityValue(0f);
            }
        }

        /// <summary>
        /// Maintains the light overlay as the master frame of objectView's attachment, and of
        /// nstober's when present. Nothing happens unless ResourceCache's default count exceeds 1.
        /// A light_source takes priority over templight_source, and when neither exists or the
        /// chosen one is not open, objectView's frame is cleared.
        /// </summary>
        public static void Do_light_source(ObjectView objectView)
        {
            ObjectView lightSource = objectView?.RoomView.GetChildByName("light_source");
            ObjectView tempLightSource = objectView?.RoomView.GetChildByName("templight_source");
            ObjectView nstober = objectView?.RoomView.GetChildByName("nstober");

            if (ResourceCache.GetDefaultCount() > 1)
            {
                if (lightSource != null || tempLightSource != null)
                {
                    // Frames are created only when none is attached, so repeated calls reuse the
                    // existing frame and just update its scale and offset below.
                    if (objectView?.attachment.GetMasterFrame() == null)
                    {
                        if ((lightSource != null && lightSource.Object.BoolValue("open")) || (tempLightSource != null && tempLightSource.Object.BoolValue("open")))
                        {
                            SpriteCache size;
                            if (lightSource != null)
                            {
                                // The sprite key depends on which source exists. Either way the
                                // bounding box is twice the sprite's size, e.g. a 64x32 sprite
                                // gives 128x64.
                                size = SpriteCache.Create("100%");
                            }
                            else
                            {
                                size = SpriteCache.Create("100% 100%");
                            }

                            FrameNode layer = new FrameNode();
                            layer.SetBoundingBox(CGRect.Make(0, 0, size.GetSize().Width * 2, size.GetSize().Height * 2));
                            layer.SetContent(size.GetSprite());
                            objectView.attachment.SetMasterFrame(layer);

                            if (nstober != null)
                            {
                                FrameNode underLayer = new FrameNode();
                                underLayer.SetBoundingBox(CGRect.Make(0, 0, size.GetSize().Width * 2, size.GetSize().Height * 2));
                                underLayer.SetContent(size.GetSprite());
                                nstober.attachment.SetMasterFrame(underLayer);
                            }
                        }
                    }
                }
                if (lightSource != null)
                {
                    if (lightSource.Object.BoolValue("open"))
                    {
                        // The frame copies the light source's scale, and its offset is a quarter
                        // of the light's position, e.g. position (400, 200) gives offset (100,
                        // 50).
                        var sprite = objectView.attachment.GetMasterFrame();
                        sprite.ScaleX = (lightSource.ScaleX);
                        sprite.ScaleY = (lightSource.ScaleY);
                        objectView.attachment.GetMasterFrame().SetOffset(new CCPoint(lightSource.GetPositionValue().X / 4, lightSource.GetPositionValue().Y / 4));
                    }
                    else
                    {
                        objectView.attachment.SetMasterFrame(null);
                    }
                }
                else if (tempLightSource != null)
                {
                    if (!tempLightSource.Object.BoolValue("open"))
                    {
                        objectView.attachment.SetMasterFrame(null);
                        return;
                    }

                    var sprite = objectView.attachment.GetMasterFrame();
                    // num is 4 divided by the object's "scale" number. With scale 2, num is 2, and
                    // a converted point (200, 100) gives offset (200/4*2, 100/4*2) = (100, 50).
                    var num = 4f / (float)objectView.Object.NumberValue("scale");
                    sprite.Scale = (num);
                    // The temp light's position, with 35 subtracted from Y, is converted from its
                    // superview into the room's coordinates before scaling.
                    CCPoint loc = tempLightSource.RoomView.ConvertPointFromView(new CCPoint(tempLightSource.GetPositionValue().X, tempLightSource.GetPositionValue().Y - 35),
                                                                                tempLightSource.FindSuperview());

                    objectView.attachment.GetMasterFrame().SetOffset(new CCPoint(loc.X / 4 * num, loc.Y / 4 * num));
                    if (nstober != null)
                    {
                        var us = nstober.attachment.GetMasterFrame();
                        // Unlike the main frame, the nstober frame uses a fixed scale of 4 and the
                        // converted point unscaled.
                        us.Scale = (4f);
                        CCPoint cgPoint = nstober.ConvertPointFromView(new CCPoint(tempLightSource.GetPositionValue().X, tempLightSource.GetPositionValue().Y - 35),
                            tempLightSource.FindSuperview());
                        nstober.attachment.GetMasterFrame().SetOffset(new CCPoint(cgPoint.X, cgPoint.Y));
                    }
                }
                else
                {
                    objectView?.attachment.SetMasterFrame(null);
                }
            }
        }

        /// <summary>
        /// Copies the bitmap's pixel bytes into an XNA-style texture declared as Bgr565, two bytes
        /// per pixel, and wraps it for CocosSharp. The buffer holds RowBytes times Height bytes,
        /// e.g. 200 bytes per row and 50 rows give 10000 bytes.
        /// </summary>
        public static CCTexture2D GetTexture2DFromBitmap(GraphicsDevice graphicsDevice, Bitmap bitmap)
        {
            var bytes = bitmap.RowBytes * bitmap.Height;
            var buffer = Java.Nio.ByteBuffer.Allocate(bytes);
            bitmap.CopyPixelsToBuffer(buffer);
            // CopyPixelsToBuffer leaves the buffer position at the end of the written data.
            // Without rewinding, Get would find no remaining bytes and throw.
            buffer.Rewind();
            var data = new byte[bytes];
            buffer.Get(data);

            var texture = new Texture2D(graphicsDevice, bitmap.Width, bitmap.Height, false, SurfaceFormat.Bgr565);
            texture.SetData<byte>(data);
            return new CCTexture2D(texture);
        }

        /// <summary>
        /// Reads the whole webm asset named by the "vid" string into memory and decodes it. The
        /// decoder and position are stored on tv.Object only on success, so a failed decode leaves
        /// "tv.video" unset and Tv_init's second lookup finds null.
        /// </summary>
        public static void Tv_init_video(ObjectView tv)
        {
            byte[] data;

            var am = Android.App.Application.Context.Assets;
            var afd = am.OpenFd("game/videos/" + tv.Object.StringValue("vid") + ".webm");

            // The asset is opened twice: the descriptor supplies the length, which is also
            // recorded on the object, and the stream supplies the bytes.
            using (var br = new BinaryReader(am.Open("game/videos/" + tv.Object.StringValue("vid") + ".webm")))
            {
                data = br.ReadBytes((int)afd.Length);
            }

            var d = new NativeFrameBuffer();
            tv.Object.NumberValue("tv.video.file_length", (double)afd.Length);

            int length = 0;
            NativeMethods.DecodeStatus sr;
            // Each Decode call starts at offset length, and the count returned through status is
            // added to that offset. The loop ends when the decoder reports Completed or Failed,
            // and on success the final offset is stored as the file position.
            do
            {
                sr = d.Decode(data, length, data.Length, out int status);
                length += status;
            } while (sr != NativeMethods.DecodeStatus.Completed && sr != NativeMethods.DecodeStatus.Failed);

            if (sr == NativeMethods.DecodeStatus.Failed)
            {
                AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(12880));
                // The descriptor is closed on both the failure and success paths.
                afd.Close();
                return;
            }

            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(12924));
            tv.Object.TempObject("tv.video", d);
            tv.Object.TempObject("tv.video.file_data", data);
            tv.Object.NumberValue("tv.video.file_position", (double)length);
            tv.Object.NumberValue("tv.video.position", 0);
            tv.Object.ObjectValue("tv.video.lastPositionReset", new TimeStamp(DateTime.UtcNow));
            afd.Close();
        }

        /// <summary>
        /// Resets the playback position and the reset timestamp on every call, loads the video on
        /// first use, and puts a screen view behind the TV's own content. The screen is added even
        /// when no decoder is available; only the sizing is skipped then.
        /// </summary>
        public static void Tv_init(ObjectView tv)
        {
            tv.SetCascade(true);
            tv.Object.ObjectValue("tv.video.lastPositionReset", new TimeStamp(DateTime.UtcNow));
            tv.Object.NumberValue("tv.video.position", 0);

            NativeFrameBuffer source = tv.Object.TempObject("tv.video") as NativeFrameBuffer;
            if (source == null)
            {
                Tv_init_video(tv);
                source = tv.Object.TempObject("tv.video") as NativeFrameBuffer;
            }

            UiView tvScreen = new UiView(tv.GetContentRect());
            tv.Object.TempObject("imageView", tvScreen);
            tv.AddSubview(tvScreen);
            tv.SendToBack(tvScreen);
            tv.AnchorPoint = tv.AnchorPoint;
            // ZOrder -1000 keeps the screen beneath the other children, in addition to SendToBack.
            tvScreen.ZOrder = -1000;

            if (source == null)
            {
                return;
            }

            // Valid frame info sizes the screen from its fields; otherwise the buffer's own width
            // and height are used.
            NativeFrameBuffer.FrameInfo r = source.GetFrameInfo();
            if (r.IsValid)
            {
                tvScreen.SetContentRect(new CGRect(0f, 0f, r.Stride, r.Format));
            }
            else
            {
                tvScreen.SetContentRect(new CGRect(0f, 0f, source.GetWidth(), source.GetHeight()));
            }
        }
    }
}
