// Stand-in for Mono.Android: Java.Util.Locale (language and country of the device's locale).
namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        internal Locale(string language, string country)
        {
            Language = language;
            Country = country;
        }

        public string Language { get; }

        public string Country { get; }

        public override string ToString()
        {
            return Country.Length > 0 ? Language + "_" + Country : Language;
        }
    }
}
