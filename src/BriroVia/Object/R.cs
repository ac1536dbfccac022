using Localization;

namespace BriroVia
{
    /// <summary>Names of objects, states and object values that the lamp, fish food and slurpee animations read.</summary>
    internal static class R
    {
        /// <summary>The lamp that Lamp switches.</summary>
        public const string ObjLampname = "lamp";

        /// <summary>The lamp's state (image) while it is lit.</summary>
        public const string ObjLampname5 = "on";

        /// <summary>Whether the lamp is lit, the slurpee machine pours, the fish food falls (as Mall_slurpee_fill names it).</summary>
        public static string ConstIsOpen => ResourceStrings.DecryptResourceString(12152);

        /// <summary>How full a slurpee cup is, 0-100, and the colour mixed in it (as Ic_slurpee_fillFrom writes them).</summary>
        public const string SlurpeeLevel = "colorL";
        public const string Red = "colorR";
        public static string Green => ResourceStrings.DecryptResourceString(14010);
        public const string Blue = "colorB";

        /// <summary>The sound the slurpee machine plays while it pours.</summary>
        public const string UiWhite = "white";

        /// <summary>The type of the cups that the slurpee machine fills (as Mall_slurpee_fill names it).</summary>
        public static string ObjIc_slurpee_cup_name => ResourceStrings.DecryptResourceString(16966);
    }
}
