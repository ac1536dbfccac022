// Stand-in support: how the host drives the CocosSharp stand-in (frames, touches, the screen as text).
// Not an imitation of any library.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using CocosSharp;

namespace Stubs.Hosting
{
    public static class Engine
    {
        // One frame of game time.
        public const float FrameTime = 1f / 60f;

        static readonly object sync = new object();
        static CCApplication application;
        static long frames;
        static readonly Dictionary<int, CCTouch> touches = new Dictionary<int, CCTouch>();

        // The application started last (CCApplication.StartGame).
        public static CCApplication Application
        {
            get { lock (sync) { return application; } }
        }

        // Seconds run so far: every Frame() call adds 1/60 s, paused or not.
        public static float Time
        {
            get { lock (sync) { return (float)(frames / 60.0); } }
        }

        internal static void Started(CCApplication app)
        {
            lock (sync)
            {
                application = app;
                touches.Clear();
            }
        }

        static CCScene RunningScene
        {
            get
            {
                CCApplication app = Application;
                return app != null && app.MainWindow != null ? app.MainWindow.RunningScene : null;
            }
        }

        // One fixed step: scheduled callbacks, then actions, then a draw pass over the running scene
        // (Visit, which runs the nodes' VisitRenderer as the renderer would). Nothing runs while paused.
        public static void Frame()
        {
            CCApplication app;
            lock (sync)
            {
                frames++;
                app = application;
            }
            GameClock.Tick();
            if (app == null || app.Paused)
            {
                return;
            }
            app.Scheduler.Update(FrameTime);
            CCActionManager.Shared.Update(FrameTime);
            CCScene scene = RunningScene;
            if (scene != null)
            {
                scene.Visit();
            }
        }

        // Touches in window pixels, origin top left. Each becomes the world point (sx, -sy). A touch that begins while
        // a dialog is shown goes to the dialog's window, not to the game: it cancels the dialog (Device.DismissDialog)
        // and the game sees none of it.
        public static void TouchBegan(int id, float sx, float sy)
        {
            if (Device.DismissDialog())
            {
                return;
            }
            CCTouch touch = new CCTouch(id, new CCPoint(sx, -sy));
            lock (sync)
            {
                touches[id] = touch;
            }
            Dispatch(touch, listener => listener.OnTouchesBegan);
        }

        public static void TouchMoved(int id, float sx, float sy)
        {
            CCTouch touch;
            lock (sync)
            {
                if (!touches.TryGetValue(id, out touch))
                {
                    return;
                }
            }
            touch.MoveTo(new CCPoint(sx, -sy));
            Dispatch(touch, listener => listener.OnTouchesMoved);
        }

        public static void TouchEnded(int id, float sx, float sy)
        {
            CCTouch touch;
            lock (sync)
            {
                if (!touches.TryGetValue(id, out touch))
                {
                    return;
                }
                touches.Remove(id);
            }
            touch.MoveTo(new CCPoint(sx, -sy));
            Dispatch(touch, listener => listener.OnTouchesEnded);
        }

        // To every touch listener whose node is in the running scene, front-most node first.
        static void Dispatch(CCTouch touch, Func<CCEventListenerTouchAllAtOnce, Action<List<CCTouch>, CCEvent>> handler)
        {
            CCScene scene = RunningScene;
            if (scene == null)
            {
                return;
            }
            var drawOrder = new Dictionary<CCNode, int>();
            NumberInDrawOrder(scene, drawOrder);
            var targets = new List<KeyValuePair<CCEventListenerTouchAllAtOnce, int>>();
            foreach (KeyValuePair<CCEventListener, CCNode> entry in CCEventListener.Registered())
            {
                var listener = entry.Key as CCEventListenerTouchAllAtOnce;
                int order;
                if (listener != null && drawOrder.TryGetValue(entry.Value, out order) && entry.Value.IsRunning)
                {
                    targets.Add(new KeyValuePair<CCEventListenerTouchAllAtOnce, int>(listener, order));
                }
            }
            targets.Sort((a, b) => b.Value.CompareTo(a.Value));
            foreach (KeyValuePair<CCEventListenerTouchAllAtOnce, int> target in targets)
            {
                Action<List<CCTouch>, CCEvent> callback = handler(target.Key);
                if (callback != null)
                {
                    callback(new List<CCTouch> { touch }, new CCEvent());
                }
            }
        }

        static void NumberInDrawOrder(CCNode node, Dictionary<CCNode, int> order)
        {
            node.SortAllChildren();
            CCNode[] children = node.Children == null ? new CCNode[0] : node.Children.ToArrayCopy();
            int i = 0;
            for (; i < children.Length && children[i].ZOrder < 0; i++)
            {
                NumberInDrawOrder(children[i], order);
            }
            order[node] = order.Count;
            for (; i < children.Length; i++)
            {
                NumberInDrawOrder(children[i], order);
            }
        }

        // The screen as text: one line per shown node (it and its ancestors Visible), the running scene first,
        // each node followed by its children in draw order (z, then arrival).
        //   <2 spaces per depth><Type>[ "<image or text>"] at (<cx>,<cy>) size <w>x<h>[ z=<z>][ rot=<r>]
        //   [ scale=<sx>[,<sy>]][ opacity=<o>][ lit=<n>]
        // cx,cy: centre of the node's world box (its content rect, or for a draw node or a sprite what it drew) in
        // window pixels, origin top left; w,h: that box's size; n: for a sprite whose texture holds pixels in memory (a
        // render texture, or one made from pixel data; not an image file), how many of its pixels are not black.
        public static string Screen()
        {
            var text = new StringBuilder();
            CCScene scene = RunningScene;
            if (scene != null)
            {
                WriteNode(text, scene, CCAffineTransform.Identity, 0);
            }
            return text.ToString();
        }

        static void WriteNode(StringBuilder text, CCNode node, CCAffineTransform parentWorld, int depth)
        {
            if (!node.Visible)
            {
                return;
            }
            CCAffineTransform world = Concat(node.ComputeLocalTransform(), parentWorld);
            var drawNode = node as CCDrawNode;
            var sprite = node as CCSprite;
            CCRect box = drawNode != null ? drawNode.DrawnBounds : sprite != null ? sprite.DrawnBounds : new CCRect(0, 0, node.contentSize.Width, node.contentSize.Height);
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            foreach (CCPoint corner in new[] { new CCPoint(box.MinX, box.MinY), new CCPoint(box.MaxX, box.MinY), new CCPoint(box.MinX, box.MaxY), new CCPoint(box.MaxX, box.MaxY) })
            {
                CCPoint p = Transform(world, corner);
                minX = Math.Min(minX, p.X);
                maxX = Math.Max(maxX, p.X);
                minY = Math.Min(minY, p.Y);
                maxY = Math.Max(maxY, p.Y);
            }

            text.Append(' ', depth * 2).Append(node.GetType().Name);
            string name = node is CCSprite ? ((CCSprite)node).ImageName : node is CCLabel ? ((CCLabel)node).Text : null;
            if (name != null)
            {
                text.Append(" \"").Append(name.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n")).Append('"');
            }
            text.Append(" at (").Append(Integer((minX + maxX) / 2)).Append(',').Append(Integer(-(minY + maxY) / 2)).Append(')');
            text.Append(" size ").Append(Integer(maxX - minX)).Append('x').Append(Integer(maxY - minY));
            if (node.ZOrder != 0)
            {
                text.Append(" z=").Append(node.ZOrder.ToString(CultureInfo.InvariantCulture));
            }
            if (node.rotationX != 0)
            {
                text.Append(" rot=").Append(Number(node.rotationX));
            }
            if (node.scaleX != 1 || node.scaleY != 1)
            {
                text.Append(" scale=").Append(Number(node.scaleX));
                if (node.scaleY != node.scaleX)
                {
                    text.Append(',').Append(Number(node.scaleY));
                }
            }
            if (node.DisplayedOpacity != 255)
            {
                text.Append(" opacity=").Append(node.DisplayedOpacity.ToString(CultureInfo.InvariantCulture));
            }
            if (sprite != null && sprite.Texture != null && sprite.Texture.PixelsIfAny != null)
            {
                text.Append(" lit=").Append(Lit(sprite.Texture.PixelsIfAny).ToString(CultureInfo.InvariantCulture));
            }
            text.Append('\n');

            node.SortAllChildren();
            if (node.Children != null)
            {
                foreach (CCNode child in node.Children.ToArrayCopy())
                {
                    WriteNode(text, child, world, depth + 1);
                }
            }
        }

        // Pixels whose colour is not black: RGBA (the colour is the first three bytes) or 16-bit colour (both bytes).
        static int Lit(Microsoft.Xna.Framework.Graphics.Texture2D texture)
        {
            byte[] pixels = texture.Pixels;
            int size = pixels.Length / Math.Max(1, texture.Width * texture.Height);
            int colour = size == 4 ? 3 : size;
            int lit = 0;
            lock (pixels)
            {
                for (int i = 0; i + size <= pixels.Length; i += size)
                {
                    for (int c = 0; c < colour; c++)
                    {
                        if (pixels[i + c] != 0)
                        {
                            lit++;
                            break;
                        }
                    }
                }
            }
            return lit;
        }

        // Screen arithmetic where 0 x anything is 0, so an empty node with an infinite scale (a size divided by
        // a zero content size) still lands on a point.
        static float Mul(float a, float b)
        {
            return a == 0 || b == 0 ? 0 : a * b;
        }

        static CCAffineTransform Concat(CCAffineTransform t1, CCAffineTransform t2)
        {
            return new CCAffineTransform(
                Mul(t1.A, t2.A) + Mul(t1.B, t2.C),
                Mul(t1.A, t2.B) + Mul(t1.B, t2.D),
                Mul(t1.C, t2.A) + Mul(t1.D, t2.C),
                Mul(t1.C, t2.B) + Mul(t1.D, t2.D),
                Mul(t1.Tx, t2.A) + Mul(t1.Ty, t2.C) + t2.Tx,
                Mul(t1.Tx, t2.B) + Mul(t1.Ty, t2.D) + t2.Ty);
        }

        static CCPoint Transform(CCAffineTransform t, CCPoint p)
        {
            return new CCPoint(Mul(t.A, p.X) + Mul(t.C, p.Y) + t.Tx, Mul(t.B, p.X) + Mul(t.D, p.Y) + t.Ty);
        }

        static string Integer(float value)
        {
            if (float.IsNaN(value))
            {
                return "nan";
            }
            if (float.IsInfinity(value))
            {
                return value > 0 ? "inf" : "-inf";
            }
            double rounded = Math.Round(value, MidpointRounding.AwayFromZero);
            return (rounded == 0 ? 0 : rounded).ToString("0", CultureInfo.InvariantCulture);
        }

        static string Number(float value)
        {
            if (float.IsNaN(value))
            {
                return "nan";
            }
            if (float.IsInfinity(value))
            {
                return value > 0 ? "inf" : "-inf";
            }
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }
    }
}
