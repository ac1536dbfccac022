// Stand-in for CocosSharp 1.6: CCNode (node tree, transforms, opacity/colour, scheduling, actions, listeners),
// CCLayer and CCScene.
using System;
using System.Collections.Generic;

namespace CocosSharp
{
    public class CCNode : IDisposable
    {
        static int globalOrderOfArrival;

        CCNode parent;
        int zOrder;
        internal int OrderOfArrival;
        bool reorderChildDirty;
        CCPoint position;
        internal CCPoint anchorPoint;
        internal CCSize contentSize;
        internal bool ignoreAnchorPointForPosition;
        internal float scaleX = 1, scaleY = 1;
        internal float rotationX, rotationY;
        float skewX, skewY;
        bool visible = true;
        bool isOpacityCascaded;
        CCColor3B color = CCColor3B.White;
        CCCamera camera;
        internal CCWindow window;

        protected bool transformIsDirty = true;
        protected CCAffineTransform affineLocalTransform = CCAffineTransform.Identity;

        public CCNode()
        {
            RealOpacity = 255;
            DisplayedOpacity = 255;
        }

        public CCNode(CCSize contentSize)
            : this()
        {
            this.contentSize = contentSize;
        }

        // ---- Tree ----

        public CCNode Parent
        {
            get { return parent; }
        }

        // Null until the first child is added.
        public CCRawList<CCNode> Children { get; protected set; }

        public int ChildrenCount
        {
            get { return Children == null ? 0 : Children.Count; }
        }

        public string Name { get; set; }

        public int Tag { get; set; }

        // Local z: children are drawn by z, then in the order they arrived; negative z below the parent.
        public int ZOrder
        {
            get { return zOrder; }
            set
            {
                if (zOrder == value)
                {
                    return;
                }
                zOrder = value;
                if (parent != null)
                {
                    OrderOfArrival = System.Threading.Interlocked.Increment(ref globalOrderOfArrival);
                    parent.reorderChildDirty = true;
                }
            }
        }

        internal bool IsRunning { get; private set; }

        internal CCScene Scene
        {
            get
            {
                CCNode node = this;
                while (node.parent != null)
                {
                    node = node.parent;
                }
                return node as CCScene;
            }
        }

        public virtual CCWindow Window
        {
            get
            {
                if (window != null)
                {
                    return window;
                }
                CCScene scene = Scene;
                return scene != null && scene != this ? scene.Window : null;
            }
        }

        // Keeps the child's own z.
        public void AddChild(CCNode child)
        {
            AddChild(child, child.ZOrder);
        }

        public void AddChild(CCNode child, int zOrder)
        {
            if (child == null)
            {
                throw new ArgumentNullException("child");
            }
            if (child.parent != null)
            {
                child.parent.RemoveChild(child, false);
            }
            if (Children == null)
            {
                Children = new CCRawList<CCNode>();
            }
            child.zOrder = zOrder;
            child.OrderOfArrival = System.Threading.Interlocked.Increment(ref globalOrderOfArrival);
            child.parent = this;
            Children.Add(child);
            reorderChildDirty = true;
            child.UpdateDisplayedOpacity(IsOpacityCascaded ? DisplayedOpacity : (byte)255);
            child.AttachedToTree();
            if (IsRunning)
            {
                child.OnEnter();
            }
        }

        // Called when the node gets a parent; a layer takes the scene's size here.
        internal virtual void AttachedToTree()
        {
        }

        public virtual void RemoveChild(CCNode child, bool cleanup = true)
        {
            if (child == null || Children == null || !Children.Contains(child))
            {
                return;
            }
            if (IsRunning)
            {
                child.OnExit();
            }
            if (cleanup)
            {
                child.Cleanup();
            }
            Children.Remove(child);
            child.parent = null;
        }

        public void RemoveFromParent(bool cleanup = true)
        {
            if (parent != null)
            {
                parent.RemoveChild(this, cleanup);
            }
        }

        public void SortAllChildren()
        {
            if (reorderChildDirty && Children != null)
            {
                Children.Sort(CompareDrawOrder);
            }
            reorderChildDirty = false;
        }

        static int CompareDrawOrder(CCNode a, CCNode b)
        {
            return a.zOrder != b.zOrder ? a.zOrder.CompareTo(b.zOrder) : a.OrderOfArrival.CompareTo(b.OrderOfArrival);
        }

        // Entering the running scene: schedules, actions and listeners come alive.
        public virtual void OnEnter()
        {
            if (Children != null)
            {
                foreach (CCNode child in Children.ToArrayCopy())
                {
                    child.OnEnter();
                }
            }
            IsRunning = true;
            CCScheduler.Shared.SetPaused(this, false);
            CCActionManager.Shared.SetPaused(this, false);
            AttachedToTree();
        }

        public virtual void OnExit()
        {
            IsRunning = false;
            CCScheduler.Shared.SetPaused(this, true);
            CCActionManager.Shared.SetPaused(this, true);
            if (Children != null)
            {
                foreach (CCNode child in Children.ToArrayCopy())
                {
                    child.OnExit();
                }
            }
        }

        // Stops actions, schedules and listeners of the node and its descendants.
        internal void Cleanup()
        {
            StopAllActions();
            UnscheduleAll();
            CCEventListener.RemoveListenersOf(this);
            if (Children != null)
            {
                foreach (CCNode child in Children.ToArrayCopy())
                {
                    child.Cleanup();
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }
            Cleanup();
            if (Children != null)
            {
                foreach (CCNode child in Children.ToArrayCopy())
                {
                    if (child.IsRunning)
                    {
                        child.OnExit();
                    }
                    child.parent = null;
                }
                Children.Clear();
            }
        }

        // ---- Geometry ----

        public virtual CCPoint Position
        {
            get { return position; }
            set
            {
                position = value;
                transformIsDirty = true;
            }
        }

        public virtual float PositionX
        {
            get { return position.X; }
        }

        // Normalised: (0,0) bottom left of the content, (1,1) top right.
        public virtual CCPoint AnchorPoint
        {
            get { return anchorPoint; }
            set
            {
                anchorPoint = value;
                transformIsDirty = true;
            }
        }

        internal CCPoint AnchorPointInPoints
        {
            get { return new CCPoint(anchorPoint.X * contentSize.Width, anchorPoint.Y * contentSize.Height); }
        }

        public virtual CCSize ContentSize
        {
            get { return contentSize; }
            set
            {
                contentSize = value;
                transformIsDirty = true;
            }
        }

        public virtual bool IgnoreAnchorPointForPosition
        {
            get { return ignoreAnchorPointForPosition; }
            set
            {
                ignoreAnchorPointForPosition = value;
                transformIsDirty = true;
            }
        }

        public virtual float ScaleX
        {
            get { return scaleX; }
            set
            {
                scaleX = value;
                transformIsDirty = true;
            }
        }

        public virtual float ScaleY
        {
            get { return scaleY; }
            set
            {
                scaleY = value;
                transformIsDirty = true;
            }
        }

        // Read back as ScaleX (the scale is meant to be uniform when read this way).
        public virtual float Scale
        {
            get { return ScaleX; }
            set
            {
                ScaleX = value;
                ScaleY = value;
            }
        }

        // Clockwise degrees.
        public virtual float Rotation
        {
            set
            {
                RotationX = value;
                RotationY = value;
            }
        }

        public virtual float RotationX
        {
            get { return rotationX; }
            set
            {
                rotationX = value;
                transformIsDirty = true;
            }
        }

        internal float RotationY
        {
            get { return rotationY; }
            set
            {
                rotationY = value;
                transformIsDirty = true;
            }
        }

        // Degrees.
        public virtual float SkewX
        {
            get { return skewX; }
            set
            {
                skewX = value;
                transformIsDirty = true;
            }
        }

        public virtual float SkewY
        {
            get { return skewY; }
            set
            {
                skewY = value;
                transformIsDirty = true;
            }
        }

        public virtual bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        public virtual CCCamera Camera
        {
            get { return camera ?? (camera = new CCCamera()); }
        }

        // Node space -> parent space, from the stored values (what the renderer draws):
        // translate(position [+ anchor if ignored]) * rotate * scale * skew * translate(-anchor).
        internal CCAffineTransform ComputeLocalTransform()
        {
            double radiansX = -rotationX * Math.PI / 180;
            double radiansY = -rotationY * Math.PI / 180;
            float a = (float)Math.Cos(radiansY) * scaleX;
            float b = (float)Math.Sin(radiansY) * scaleX;
            float c = -(float)Math.Sin(radiansX) * scaleY;
            float d = (float)Math.Cos(radiansX) * scaleY;
            var m = new CCAffineTransform(a, b, c, d, position.X, position.Y);
            CCPoint anchor = AnchorPointInPoints;
            if (ignoreAnchorPointForPosition)
            {
                m.Tx += anchor.X;
                m.Ty += anchor.Y;
            }
            if (skewX != 0 || skewY != 0)
            {
                var skew = new CCAffineTransform(1, (float)Math.Tan(skewY * Math.PI / 180), (float)Math.Tan(skewX * Math.PI / 180), 1, 0, 0);
                m = CCAffineTransform.Concat(skew, m);
            }
            if (anchor.X != 0 || anchor.Y != 0)
            {
                m.Tx += m.A * -anchor.X + m.C * -anchor.Y;
                m.Ty += m.B * -anchor.X + m.D * -anchor.Y;
            }
            return m;
        }

        protected virtual void UpdateTransform()
        {
            affineLocalTransform = ComputeLocalTransform();
            transformIsDirty = false;
        }

        public virtual CCAffineTransform AffineLocalTransform
        {
            get
            {
                if (transformIsDirty)
                {
                    UpdateTransform();
                }
                return affineLocalTransform;
            }
        }

        // Node space -> world space.
        public CCAffineTransform AffineWorldTransform
        {
            get
            {
                CCAffineTransform world = AffineLocalTransform;
                for (CCNode node = parent; node != null; node = node.parent)
                {
                    world = CCAffineTransform.Concat(world, node.AffineLocalTransform);
                }
                return world;
            }
        }

        // The content rect in the parent's space.
        public CCRect BoundingBox
        {
            get { return AffineLocalTransform.Transform(new CCRect(0, 0, contentSize.Width, contentSize.Height)); }
        }

        // A world point in the parent's space.
        public CCPoint WorldToParentspace(CCPoint point)
        {
            return parent == null ? point : parent.AffineWorldTransform.Inverse.Transform(point);
        }

        // ---- Opacity and colour ----

        protected byte RealOpacity { get; set; }

        public byte DisplayedOpacity { get; protected set; }

        public virtual byte Opacity
        {
            get { return RealOpacity; }
            set
            {
                RealOpacity = value;
                UpdateDisplayedOpacity(parent != null && parent.IsOpacityCascaded ? parent.DisplayedOpacity : (byte)255);
            }
        }

        public virtual bool IsOpacityCascaded
        {
            get { return isOpacityCascaded; }
            set
            {
                if (isOpacityCascaded == value)
                {
                    return;
                }
                isOpacityCascaded = value;
                CascadeOpacity();
            }
        }

        internal void UpdateDisplayedOpacity(byte parentOpacity)
        {
            DisplayedOpacity = (byte)(RealOpacity * parentOpacity / 255);
            UpdateColor();
            CascadeOpacity();
        }

        void CascadeOpacity()
        {
            if (Children == null)
            {
                return;
            }
            byte passed = isOpacityCascaded ? DisplayedOpacity : (byte)255;
            foreach (CCNode child in Children.ToArrayCopy())
            {
                child.UpdateDisplayedOpacity(passed);
            }
        }

        public virtual CCColor3B Color
        {
            get { return color; }
            set
            {
                color = value;
                UpdateColor();
            }
        }

        // Called whenever the displayed opacity or the colour changes.
        public virtual void UpdateColor()
        {
        }

        // ---- Drawing ----

        // A visit started at a node (the scene, or a node drawn into a render texture, whose own projection covers
        // the texture) has the identity as its parent transform.
        public void Visit()
        {
            CCAffineTransform parentWorld = CCAffineTransform.Identity;
            Visit(ref parentWorld);
        }

        // Children with negative z first, then the node itself, then the other children.
        public virtual void Visit(ref CCAffineTransform parentWorldTransform)
        {
            if (!Visible)
            {
                return;
            }
            if (transformIsDirty)
            {
                UpdateTransform();
            }
            CCAffineTransform worldTransform;
            CCAffineTransform.Concat(ref affineLocalTransform, ref parentWorldTransform, out worldTransform);
            SortAllChildren();
            CCNode[] children = Children == null ? new CCNode[0] : Children.ToArrayCopy();
            int i = 0;
            for (; i < children.Length && children[i].zOrder < 0; i++)
            {
                children[i].Visit(ref worldTransform);
            }
            VisitRenderer(ref worldTransform);
            for (; i < children.Length; i++)
            {
                children[i].Visit(ref worldTransform);
            }
        }

        protected virtual void VisitRenderer(ref CCAffineTransform worldTransform)
        {
        }

        // ---- Scheduling ----

        public void Schedule(Action<float> selector)
        {
            Schedule(selector, 0);
        }

        public void Schedule(Action<float> selector, float interval)
        {
            CCScheduler.Shared.Schedule(selector, this, interval, CCScheduler.RepeatForever, 0, !IsRunning);
        }

        public void ScheduleOnce(Action<float> selector, float delay)
        {
            CCScheduler.Shared.Schedule(selector, this, 0, 0, delay, !IsRunning);
        }

        public void Unschedule(Action<float> selector)
        {
            CCScheduler.Shared.Unschedule(selector, this);
        }

        public void UnscheduleAll()
        {
            CCScheduler.Shared.UnscheduleAll(this);
        }

        // ---- Actions ----

        public CCActionState RunAction(CCAction action)
        {
            CCActionState state = action.StartAction(this);
            CCActionManager.Shared.Add(state, this, !IsRunning);
            return state;
        }

        // States the node does not run (null, finished, inner parts of other actions) are ignored.
        public void StopAction(CCActionState actionState)
        {
            if (actionState != null)
            {
                CCActionManager.Shared.Remove(actionState, this);
            }
        }

        public void StopAllActions()
        {
            CCActionManager.Shared.RemoveAll(this);
        }

        // ---- Events ----

        public void AddEventListener(CCEventListener listener, CCNode node = null)
        {
            CCEventListener.Register(listener, node ?? this);
        }
    }

    public class CCLayer : CCNode
    {
        public CCLayer()
        {
            anchorPoint = new CCPoint(0.5f, 0.5f);
            ignoreAnchorPointForPosition = true;
        }

        // A layer covers the scene's visible area.
        internal override void AttachedToTree()
        {
            CCScene scene = Scene;
            if (scene != null && contentSize.Width == 0 && contentSize.Height == 0)
            {
                contentSize = scene.contentSize;
                transformIsDirty = true;
            }
        }
    }

    public class CCScene : CCNode
    {
        internal static CCSize DefaultDesignResolution;

        public CCScene(CCWindow window)
        {
            this.window = window;
            anchorPoint = new CCPoint(0.5f, 0.5f);
            ignoreAnchorPointForPosition = true;
            contentSize = window != null ? window.WindowSizeInPixels : new CCSize(0, 0);
        }

        public static void SetDefaultDesignResolution(float width, float height, CCSceneResolutionPolicy resPolicy)
        {
            DefaultDesignResolution = new CCSize(width, height);
        }
    }

    internal static class CCRawListExtensions
    {
        // A snapshot, so the list may change while the copy is walked.
        internal static T[] ToArrayCopy<T>(this CCRawList<T> list)
        {
            var copy = new T[list.Count];
            list.CopyTo(copy, 0);
            return copy;
        }
    }
}
