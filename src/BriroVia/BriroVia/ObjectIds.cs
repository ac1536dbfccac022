using Localization;

namespace BriroVia
{
    /// <summary>Names of the sounds that the ambulance's siren animation plays (as AnimateCarRoomLight names it).</summary>
    internal static class ObjectIds
    {
        public static string Character => ResourceStrings.DecryptResourceString(12708);
    }

    /// <summary>Names of the object values that the ambulance's siren animation reads (as AnimateCarRoomLight names them).</summary>
    internal static class ObjectStates
    {
        /// <summary>Whether the siren is on.</summary>
        public static string EventStart => ResourceStrings.DecryptResourceString(12152);
    }
}
