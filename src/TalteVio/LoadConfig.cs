/*
 * Pairs a font name with a size. The fields are public and mutable, and Create is a static factory
 * with the same effect as the constructor.
 */
namespace FontSpecs {
    class FontSpec {
        public string FontName;

        public float FontSize;

        public FontSpec(string fontName, float fontSize) {
            FontName = fontName;
            FontSize = fontSize;
        }

        public static FontSpec Create(string fontName, float fontSize) {
            return new FontSpec(fontName, fontSize);
        }
    }

}
