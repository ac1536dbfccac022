/*
 * Draws a filled rectangle of fixed size and colour, rebuilt on every colour or opacity change,
 * taking its alpha from the node's displayed opacity.
 */
using CocosSharp;

namespace Drawing
{
internal class ColorRectangleNode : CCNode
{
private int _width, _height;
private CCColor4B _color;
private CCDrawNode _colorLayerNode;

public ColorRectangleNode(CCColor4B color, int width, int height) : base(new CCSize(width, height))
{
_width  = width;
_height = height;
_color  = color;
IsOpacityCascaded = true;
ContentSize       = new CCSize(width, height);
Color = new CCColor3B(0, 0, 0);
}

public override void UpdateColor()
{
// Removes the old draw node first, so repeated updates replace the rectangle instead of stacking
// copies.
if (_colorLayerNode != null)
RemoveChild(_colorLayerNode, true);

_colorLayerNode = new CCDrawNode();
AddChild(_colorLayerNode, 0);
_colorLayerNode.DrawRect(new CCRect(0, 0, _width, _height),
new CCColor4B(_color.R, _color.G, _color.B, DisplayedOpacity));
}

public override byte Opacity
{
get => RealOpacity;
set
{
base.Opacity = value; 
UpdateColor();
}
}
}

}
