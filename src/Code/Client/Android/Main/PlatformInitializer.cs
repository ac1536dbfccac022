namespace U23y4wQVsxHPwCQ23jo
{
    using System.Globalization;
    using App.Launcher;
    using Plugin.CurrentActivity;

    /// <summary>
    /// Sets up the platform for the setup activity, which another My BriroVia app may start in a process of its own
    /// (without the game): the culture and the plugins that follow the current activity, as MainActivity does before
    /// its base OnCreate.
    /// </summary>
    internal static class PlatformInitializer
    {
        public static void Initialize(LauncherActivity activity)
        {
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US");
            CrossCurrentActivity.Current.Init(activity, null);
            Xamarin.Essentials.Platform.Init(activity, null);
        }
    }
}
