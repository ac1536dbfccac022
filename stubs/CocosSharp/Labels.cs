// Stand-in for CocosSharp 1.6: CCLabel (text with a font and size; no glyphs are drawn, the content size is
// estimated: 0.5 x font size per character, 1.25 x font size per line, wrapped to the dimensions if given),
// CCLabelFormat and CCLabelAtlas.
using System;
using System.Collections.Generic;

namespace CocosSharp
{
    public class CCLabel : CCNode
    {
        const float DefaultSystemFontSize = 12;
        const float CharWidth = 0.5f;
        const float LineHeight = 1.25f;

        string text;
        float systemFontSize;
        readonly CCSize dimensions;

        public CCLabel(string str, string fntFile, float size)
            : this(str, fntFile, size, new CCSize(0, 0))
        {
        }

        public CCLabel(string str, string fntFile, CCSize dimensions, CCLabelFormat labelFormat)
            : this(str, fntFile, DefaultSystemFontSize, dimensions)
        {
        }

        CCLabel(string str, string fontName, float size, CCSize dimensions)
        {
            text = str ?? "";
            FontName = fontName;
            systemFontSize = size;
            this.dimensions = dimensions;
            anchorPoint = new CCPoint(0.5f, 0.5f);
            Measure();
        }

        internal string FontName { get; private set; }

        public virtual string Text
        {
            get { return text; }
            set
            {
                text = value ?? "";
                Measure();
            }
        }

        public float SystemFontSize
        {
            get { return systemFontSize; }
            set
            {
                systemFontSize = value;
                Measure();
            }
        }

        public CCTextAlignment HorizontalAlignment { get; set; }

        void Measure()
        {
            float charWidth = CharWidth * systemFontSize;
            int maxChars = dimensions.Width > 0 && charWidth > 0 ? Math.Max(1, (int)(dimensions.Width / charWidth)) : int.MaxValue;
            List<string> lines = Wrap(text, maxChars);
            int longest = 0;
            foreach (string line in lines)
            {
                longest = Math.Max(longest, line.Length);
            }
            float width = dimensions.Width > 0 ? dimensions.Width : longest * charWidth;
            float height = Math.Max(dimensions.Height, lines.Count * LineHeight * systemFontSize);
            contentSize = new CCSize(width, height);
            transformIsDirty = true;
        }

        // Greedy word wrap on whole words (a longer word is cut).
        static List<string> Wrap(string text, int maxChars)
        {
            var lines = new List<string>();
            foreach (string paragraph in text.Split('\n'))
            {
                string line = "";
                foreach (string word in paragraph.Split(' '))
                {
                    string candidate = line.Length == 0 ? word : line + " " + word;
                    if (candidate.Length <= maxChars)
                    {
                        line = candidate;
                        continue;
                    }
                    if (line.Length > 0)
                    {
                        lines.Add(line);
                    }
                    line = word;
                    while (line.Length > maxChars)
                    {
                        lines.Add(line.Substring(0, maxChars));
                        line = line.Substring(maxChars);
                    }
                }
                lines.Add(line);
            }
            return lines;
        }
    }

    public class CCLabelFormat
    {
        static readonly CCLabelFormat systemFont = new CCLabelFormat();

        CCLabelFormat()
        {
        }

        public static CCLabelFormat SystemFont
        {
            get { return systemFont; }
        }
    }

    public class CCLabelAtlas : CCNode
    {
        CCLabelAtlas()
        {
        }
    }
}
