/*
 * Shows a string as a CocosSharp system-font label and rebuilds that label whenever its font or
 * color changes, shrinking the font one point at a time until the text fits the view's content
 * height. SetData maps a font spec to a font name, a base size and a wrap mode. UpdateLabel
 * combines those fields with the text, alignment and color to replace the single child label.
 */
using CocosSharp;
using ExtensionMethods;
using Localization;
using Nodes;

internal class ScalingLabel : UiView
{
    private bool flipped;

    private CCTextAlignment textAlignment;

    private string text;

    private CCLabel label;

    private string fontName;

    /// <summary>
    /// Reference size for the unboxed scale fontSize / baseFontSize; zero or less leaves that scale
    /// at 1.
    /// </summary>
    private float baseFontSize;

    private float fontSize;

    private CCColor4B textColor;

    private CCColor3B labelColor;

    /// <summary>
    /// When true, the text is laid out in a box the size of the content rect and rendered at double
    /// size; when false the label sizes itself to a single line.
    /// </summary>
    private bool boxed;

    private FontSpecs.FontSpec data;

    public bool IsFlipped()
    {
        return flipped;
    }

    public void SetFlipped(bool value)
    {
        flipped = value;
    }

    public FontSpecs.FontSpec Data()
    {
        return data;
    }

    public void SetData(FontSpecs.FontSpec value)
    {
        // Every spec starts boxed with its own name and size, and the matched names below override
        // some of these.
        data = value;
        boxed = true;
        baseFontSize = data.FontSize;
        fontName = data.FontName;
        if (data.FontName.IsEqualToString(ResourceStrings.DecryptResourceString(7854)))
        {
            boxed = false;
            fontName = ResourceStrings.DecryptResourceString(7872);
            // This spec is drawn with another font on a fixed base of 70, so an unboxed label at
            // fontSize 35 ends up scaled by 0.5.
            baseFontSize = 70f;
        }
        else if (data.FontName.IsEqualToString(ResourceStrings.DecryptResourceString(7910)))
        {
            boxed = false;
        }
        else if (data.FontName.IsEqualToString(ResourceStrings.DecryptResourceString(7926)))
        {
            fontName = ResourceStrings.DecryptResourceString(7972);
        }
        else if (data.FontName.IsEqualToString(ResourceStrings.DecryptResourceString(8010)))
        {
            fontName = ResourceStrings.DecryptResourceString(8060);
        }
        else if (data.FontName.IsEqualToString(ResourceStrings.DecryptResourceString(8098)))
        {
            fontName = ResourceStrings.DecryptResourceString(8136);
        }
        // fontSize follows the spec even when baseFontSize was overridden, which is what makes the
        // unboxed scale differ from 1.
        fontSize = data.FontSize;
        UpdateLabel();
    }

    public void SetFont(FontSpecs.FontSpec value) => SetData(value);

    public CCColor4B TextColor()
    {
        return textColor;
    }

    public void SetTextColor(CCColor4B value)
    {
        textColor = value;
        // Kept as RGB because the label's Color takes CCColor3B, so the alpha component is
        // dropped.
        labelColor = new CCColor3B(textColor.R, textColor.G, textColor.B);
        UpdateLabel();
    }

    public CCTextAlignment TextAlignment()
    {
        return textAlignment;
    }

    public void SetTextAlignment(CCTextAlignment value)
    {
        // Takes effect only on the next rebuild, because the existing label is left untouched.
        textAlignment = value;
    }

    public void SetAlignment(CCTextAlignment value) => SetTextAlignment(value);

    /// <summary>Whether the text wraps inside the label's frame (else it stays on one line).</summary>
    public void SetWordWrap(bool value)
    {
        // Like alignment, this is read only when UpdateLabel next rebuilds the label.
        boxed = value;
    }

    public ScalingLabel()
    {
        fontSize = 16f;
        fontName = ResourceStrings.DecryptResourceString(7910);
        text = "";
        // This runs UpdateLabel, which returns at once because text is still empty, so no label
        // exists until SetText gives it text.
        SetTextColor(CCColor4B.Black);
    }

    public ScalingLabel(BriroVia.CGRect frame) : this()
    {
        SetFrameRect(frame);
    }

    public void SetText(string value)
    {
        if (value.Equals(text))
        {
            return;
        }
        text = value;
        if (label == null)
        {
            UpdateLabel();
            return;
        }
        // An existing label only gets the new string, without refitting the font size to the
        // frame.
        label.Text = value;
    }

    public string GetText()
    {
        return text;
    }

    private void UpdateLabel()
    {
        // Empty text builds nothing and leaves any previous label attached as it was.
        if (text == "")
        {
            return;
        }
        // The old child is removed first so only one label is ever attached.
        this.RemoveChild(label, true);
        float scale = 1f;
        if (baseFontSize > 0f)
        {
            scale = fontSize / baseFontSize;
        }
        float originalFontSize = fontSize;
        // Boxed labels are laid out at twice the frame and font size, then scaled by 1/2: a 100x50
        // frame at size 20 becomes a 200x100 box at size 40.
        float factor = 2f;
        while (true)
        {
            if (boxed)
            {
                scale = 1f / factor;
                label = new CCLabel(text, fontName, new CCSize(GetContentRect().size.Width * factor, GetContentRect().size.Height * factor), CCLabelFormat.SystemFont);
                label.SystemFontSize = fontSize * factor;
                label.HorizontalAlignment = TextAlignment();
            }
            else
            {
                label = new CCLabel(text, fontName, fontSize);
            }
            if (!(label.ContentSize.Height > GetContentRect().size.Height * factor))
            {
                break;
            }
            float previousFontSize = fontSize;
            fontSize = previousFontSize - 1f;
            // Stops after size 5: starting from 6, the loop builds at 6, then at 5, then breaks,
            // keeping the size-5 label even if it still overflows.
            if (!(previousFontSize > 5f))
            {
                break;
            }
        }
        // The shrunk size only affects the built label; restoring the stored size makes each
        // rebuild start from the full size.
        fontSize = originalFontSize;
        label.Color = labelColor;
        label.Scale = scale;
        // Negating the y scale flips the label vertically within its parent.
        label.ScaleY = -label.ScaleY;
        AddChildNode(label);
    }
}
