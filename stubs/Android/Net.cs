// Stand-in for Mono.Android: Android.Net (Uri.Parse) and Android.Net.Wifi (WifiManager.IsWifiEnabled from the host).
using Stubs.Hosting;

namespace Android.Net
{
    // Android's parser is lenient: any string parses; scheme, authority and path are cut out as RFC 3986 does.
    public sealed class Uri : Java.Lang.Object
    {
        private readonly string text;

        private Uri(string text)
        {
            this.text = text;
            string rest = text;
            int colon = text.IndexOf(':');
            int slash = text.IndexOf('/');
            if (colon > 0 && (slash < 0 || colon < slash))
            {
                Scheme = text.Substring(0, colon);
                rest = text.Substring(colon + 1);
            }
            int end = rest.IndexOfAny(new[] { '?', '#' });
            if (end >= 0)
            {
                rest = rest.Substring(0, end);
            }
            if (rest.StartsWith("//"))
            {
                rest = rest.Substring(2);
                int pathStart = rest.IndexOf('/');
                Host = pathStart < 0 ? rest : rest.Substring(0, pathStart);
                rest = pathStart < 0 ? "" : rest.Substring(pathStart);
            }
            Path = System.Uri.UnescapeDataString(rest);
        }

        internal string Scheme { get; }

        internal string Host { get; }

        public string Authority
        {
            get { return Host; }
        }

        public string Path { get; }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public override string ToString()
        {
            return text;
        }
    }
}

namespace Android.Net.Wifi
{
    public sealed class WifiManager : Java.Lang.Object
    {
        internal WifiManager()
        {
        }

        public bool IsWifiEnabled
        {
            get { return Device.WifiEnabled; }
        }
    }
}
