/*
 * Runs a TV object whose state is kept in the object's stored values. Tv turns power on or off,
 * and switching on records a start time and sets "channel" to zero. Tv_android works out how many
 * frames should have played at 24 per second, decodes forward through the cached file data to that
 * count, and puts the last frame in the image view's texture. The decode position and the frame
 * count are kept between calls.
 */
using System;
using CocosSharp;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.AppCenter.Analytics;
using Serilog;

namespace BriroVia
{
    internal partial class Animations
	{
        public static void Tv(ObjectView tv)
        {
            // Switching off only clears the flag, and offTime and channel keep their values until
            // the next switch-on.
            if(tv.Object.BoolValue("poweredOn"))
            {
                tv.Object.BoolValue("poweredOn", false);
                return;
            }
            tv.Object.BoolValue("poweredOn", true);
            // Playback time is measured from this stamp, and channel 0 means no frame has been
            // decoded yet.
            tv.Object.ObjectValue("offTime", new Timestamps.TimeStamp(DateTime.UtcNow));
            tv.Object.NumberValue("channel", 0);
        }

        public static void Tv_android(ObjectView tv)
		{
            // The view is created lazily, so after Tv_init it is looked up again under the same
            // key.
            Nodes.UiView view = tv.Object.TempObject("imageView") as Nodes.UiView;
			if(view == null)
			{
                Tv_init(tv);
                view = tv.Object.TempObject("imageView") as Nodes.UiView;
			}
            if(!tv.Object.BoolValue("poweredOn"))
            {
                view.SetHidden(true);
                return;
            }

            int frameIndex = (int)tv.Object.NumberValue("channel");
			CameraFrames.NativeFrameBuffer decoder = tv.Object.TempObject("tv.video") as CameraFrames.NativeFrameBuffer;
            byte[] fileData = tv.Object.TempObject("tv.video.file_data") as byte[];
            uint offset = (uint)tv.Object.NumberValue("tv.video.file_position");
            Timestamps.TimeStamp start = tv.Object.ObjectValue("offTime") as Timestamps.TimeStamp;
            DateTime startTime = start.ToDateTime();
            // Start minus now is negative, so it is negated to give elapsed seconds; 2.5 s gives
            // round(60.0), which is 60 frames.
            TimeSpan time = startTime.Subtract(DateTime.UtcNow);
            double duration = (-time.TotalMilliseconds / 1000);
            int frameCount = (int)Math.Round(duration * 24);
            // The count already matches the time, so the current texture is kept.
            if(frameIndex == frameCount)
            {
                return;
            }
            view.SetHidden(false);
            view.MarkForRedraw();
            // With channel 57 and frameCount 60, three frames are decoded and only the last is
            // shown.
            while(frameIndex < frameCount)
            {
                NativeCamera.NativeMethods.DecodeStatus frameType;
                // Each DecodeFrame call uses length bytes, and a frame ends when
                // DecodeStatus.First comes back.
                do
                {
                    frameType = decoder.DecodeFrame(fileData, (int)offset, (int)(fileData.Length - (long)offset), out int length);
                    offset += (uint)length;
                    // At the end of the data the call hands off to Tv_init_video, and the position
                    // and channel are not saved.
                    if((long)offset >= fileData.Length)
                    {
                        Randomness.AppUtilities.InitializeLogging(Localization.ResourceStrings.DecryptResourceString(13064));
                        Tv_init_video(tv);
                        return;
                    }
                }
                while(frameType != NativeCamera.NativeMethods.DecodeStatus.First);
                frameIndex++;
            }
            // These are saved only after the full catch-up, so the next call resumes from here.
            tv.Object.NumberValue("tv.video.file_position", offset);
            tv.Object.NumberValue("channel", frameIndex);

            int[] pixels = (int[])tv.Object.TempObject(Localization.ResourceStrings.DecryptResourceString(13090));
            int[] frame = (int[])tv.Object.TempObject("additiveFrame");
            Texture2D texture = (Texture2D)tv.Object.TempObject(Localization.ResourceStrings.DecryptResourceString(13132));
            CameraFrames.NativeFrameBuffer.FrameInfo r = decoder.GetFrameInfo();
            // Buffers and the texture are made on the first shown frame and then reused.
            if(pixels == null)
            {
                pixels = new int[decoder.GetWidth() * decoder.GetHeight()];
                tv.Object.TempObject(Localization.ResourceStrings.DecryptResourceString(13090), pixels);
                frame = new int[r.Stride * r.Format];
                tv.Object.TempObject("additiveFrame", frame);
                if(r.IsValid)
                {
                    texture = new Texture2D(CocosSharp.CCApplication.XnaDeviceManager.GraphicsDevice, r.Stride, r.Format, false, SurfaceFormat.Color);
                }
                else
                {
                    texture = new Texture2D(CocosSharp.CCApplication.XnaDeviceManager.GraphicsDevice, decoder.GetWidth(), decoder.GetHeight(), false, SurfaceFormat.Color);
                }
                tv.Object.TempObject(Localization.ResourceStrings.DecryptResourceString(13132), texture);
            }
            if(!decoder.CopyPixels(ref pixels))
            {
                Randomness.AppUtilities.InitializeLogging(Localization.ResourceStrings.DecryptResourceString(13142));
                Tv_init_video(tv);
                return;
            }
            // Copies r.Format rows of r.Stride ints from source rows of the decoder's width.
            if(r.IsValid)
            {
                int width = decoder.GetWidth();
                for(int y = 0; y < r.Format; y++)
                {
                    System.Buffer.BlockCopy(pixels, y * width * 4, frame, y * r.Stride * 4, r.Stride * 4);
                }
                texture.SetData(frame, 0, r.Stride * r.Format);
            }
            else
            {
                texture.SetData(pixels);
            }
            view.attachment.SetTexture(texture);
        }
	}
}
