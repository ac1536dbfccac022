/*
 * Wraps a native frame-buffer handle that the constructor creates and initializes before any other
 * call. Decode feeds byte ranges to the native decoder and reports how many bytes it consumed.
 * ReadFrameBytes, ReadPixels and CopyPixels copy native memory into managed arrays sized from
 * GetWidth and GetHeight, which are block counts times 16. CopyPixels turns copy failures into a
 * false result and, on newer Android versions, an App Center error report.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Android.OS;
using Localization;
using Microsoft.AppCenter.Crashes;

namespace CameraFrames
{
    internal class NativeFrameBuffer
    {
        private HandleRef handle;

        public NativeFrameBuffer()
        {
            this.handle = new HandleRef(this, NativeCamera.NativeMethods.CreateFrameBuffer());
            // The buffer is initialized with 0 immediately after creation, so every later native
            // call sees an initialized buffer.
            NativeCamera.NativeMethods.InitializeFrameBuffer(this.handle.Handle, 0U);
        }

        public NativeCamera.NativeMethods.DecodeStatus Decode(byte[] data, int offset, int length, out int consumed)
        {
            return NativeCamera.NativeMethods.Decode(this.handle.Handle, data, offset, length, out consumed);
        }

        /// <summary>
        /// Pure alias: it forwards all arguments to Decode unchanged.
        /// </summary>
        public NativeCamera.NativeMethods.DecodeStatus DecodeFrame(byte[] data, int offset, int length, out int consumed) => Decode(data, offset, length, out consumed);

        public byte[] ReadFrameBytes()
        {
            uint num;
            uint num2;
            uint num3;
            IntPtr intPtr = NativeCamera.NativeMethods.GetFrameData(this.handle.Handle, out num, out num2, out num3);
            // The length comes from the block dimensions, not from the three out values. For
            // example, 4x2 blocks give 64x32 pixels, so 2048*3/2 = 3072 bytes.
            int num4 = this.GetWidth() * this.GetHeight() * 3 / 2;
            byte[] array;
            array = new byte[num4];
            Marshal.Copy(intPtr, array, 0, num4);
            return array;
        }

        public int[] ReadPixels()
        {
            // One int per pixel, so 64x32 pixels need 2048 ints.
            int num = this.GetWidth() * this.GetHeight();
            int[] array = new int[num];
            this.CopyPixels(ref array);
            return array;
        }

        /// <summary>
        /// The caller's array must hold at least width*height ints. A null native pointer or a
        /// failed copy returns false and leaves the array partly or wholly unwritten.
        /// </summary>
        public bool CopyPixels(ref int[] texBits)
        {
            uint num;
            uint num2;
            uint num3;
            IntPtr intPtr = NativeCamera.NativeMethods.GetPixelData(this.handle.Handle, out num, out num2, out num3);
            int dataLength = this.GetWidth() * this.GetHeight();
            if (intPtr == IntPtr.Zero)
            {
                return false;
            }
            try
            {
                Marshal.Copy(intPtr, texBits, 0, dataLength);
            }
            catch (Exception ex)
            {
                // Attaches the copy length, the pointer value and the array's string form to the
                // error report.
                var errorValues = new Dictionary<string, string> {
                                        { ResourceStrings.DecryptResourceString(0), dataLength.ToString() },
                                        { ResourceStrings.DecryptResourceString(16), intPtr.ToString() },
                                        { ResourceStrings.DecryptResourceString(26), texBits.ToString() }};
                // Below Lollipop, the failure is not reported and only the false result signals
                // it.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                {
                    Crashes.TrackError(ex, errorValues, Array.Empty<ErrorAttachmentLog>());
                }
                return false;
            }
            return true;
        }

        public int GetWidth()
        {
            // Block count times 16, so 40 blocks give 640 pixels.
            return (int)NativeCamera.NativeMethods.GetWidthInBlocks(this.handle.Handle) * 16;
        }

        public int GetHeight()
        {
            return (int)NativeCamera.NativeMethods.GetHeightInBlocks(this.handle.Handle) * 16;
        }

        public NativeFrameBuffer.FrameInfo GetFrameInfo()
        {
            uint num;
            uint num2;
            uint num3;
            uint num5;
            uint num4;
            // The out values map as follows: num becomes IsValid when nonzero, num4 becomes Width,
            // num2 Height, num3 Stride and num5 Format.
            NativeCamera.NativeMethods.GetFrameInfo(this.handle.Handle, out num, out num2, out num3, out num4, out num5);
            return new NativeFrameBuffer.FrameInfo(num > 0U, (int)num4, (int)num2, (int)num3, (int)num5);
        }

        internal struct FrameInfo
        {
            public bool IsValid;

            public int Width;

            public int Height;

            public int Stride;

            public int Format;

            public FrameInfo(bool a, int b, int c, int d, int e)
            {
                this.IsValid = a;
                this.Width = b;
                this.Height = c;
                this.Stride = d;
                this.Format = e;
            }
        }
    }
}
