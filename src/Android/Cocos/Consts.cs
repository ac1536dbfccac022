using Localization;

namespace BriroVia
{
    /// <summary>Names of objects and object values that the stage, the pencil box and the light switch animations read.</summary>
    internal static class Consts
    {
        /// <summary>The stage object, and its value: which backdrop (1-4, 0 for none) is lowered.</summary>
        public const string StageNumber = "stage";

        /// <summary>When a copy was taken or stacked; the oldest copies are cleared first.</summary>
        public static string LastStuffDone => ResourceStrings.DecryptResourceString(12388);

        /// <summary>The overlay that darkens the room while the light is off.</summary>
        public const string Light_level = "light_level";
    }

    /// <summary>Names of the stage's backdrops.</summary>
    internal static class ConstsDog
    {
        public const string stage_1_backdrop = "stage_1_backdrop";
        public const string stage_2_backdrop = "stage_2_backdrop";
        public const string stage_3_backdrop = "stage_3_backdrop";
        public const string stage_4_backdrop = "stage_4_backdrop";
    }

    /// <summary>Position states of an object.</summary>
    internal static class ObjectPositionState
    {
        /// <summary>Held by another object (as Android/Animations.cs sets it for the ATM card).</summary>
        public const string Holding = "holding";
    }
}
