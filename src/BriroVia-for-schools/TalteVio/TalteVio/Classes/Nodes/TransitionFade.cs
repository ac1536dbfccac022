/*
 * Draws a filled polygon as a UiView. It keeps a single child CCDrawNode that is cleared and
 * redrawn whenever the points, fill color or displayed opacity change.
 */
using CocosSharp;
using Nodes;
using BriroVia;

namespace PolygonDrawing
{
    class PolygonDrawNode : UiView
	{
        protected CCPoint[] points;
		protected int pointCount;
		protected CCColor4F fillColor;
		private float _nodeOpacity;
		private CCDrawNode _nodeToRender;

        public PolygonDrawNode(CGRect frame) : base(frame) { }

        public override void UpdateColor()
        {
            UpdatePolygonColor();
        }

        public void SetPoints(CCPoint[] polygon)
        {
            points = new CCPoint[polygon.Length];
            for (var i = 0; i < polygon.Length; i++)
                points[i] = new CCPoint(polygon[i].X, -polygon[i].Y);
            pointCount = polygon.Length;
            UpdatePolygonColor();
        }

        public void SetFillColor(CCColor4F color)
        {
            if (fillColor.Equals(color))
                return;
            fillColor = color;
            _nodeOpacity = color.A;
            UpdatePolygonColor();
        }

        #region Rendering

        void UpdatePolygonColor()
        {
            // Until points are set there is nothing to draw, so a color set earlier is only
            // stored.
            if (points == null)
                return;
            var color = fillColor;
            // Scales the fill alpha by the displayed opacity: alpha 0.8 with opacity 127.5 gives
            // 0.4.
            color.A = _nodeOpacity * DisplayedOpacity / 255.0f;
            if (_nodeToRender == null)
            {
                _nodeToRender = new CCDrawNode();
                AddChildNode(_nodeToRender);
            }
            _nodeToRender.BlendFunc = CCBlendFunc.NonPremultiplied;
            // Clearing first keeps each redraw from stacking on top of the previous polygon.
            _nodeToRender.Clear();
            _nodeToRender.DrawPolygon(points, pointCount, color, 0.0f, color, true);
        }

        #endregion
    }
}
