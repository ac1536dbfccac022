using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace Localization
{
    /// <summary>
    /// The game's string table. Every id the code uses has one line "id&lt;TAB&gt;value" in the embedded
    /// resource Localization.ResourceStrings.txt (escapes \n, \t and \\); the table is read once, on first use.
    /// </summary>
    internal static class ResourceStrings
    {
        private const string ResourceName = "Localization.ResourceStrings.txt";

        private static readonly Lazy<Dictionary<int, string>> Table =
            new Lazy<Dictionary<int, string>>(Load, LazyThreadSafetyMode.ExecutionAndPublication);

        public static string DecryptResourceString(int id)
        {
            string value;
            if (!Table.Value.TryGetValue(id, out value))
            {
                throw new KeyNotFoundException("No resource string has the id " + id + ".");
            }
            return value;
        }

        public static string Lookup(int id) => DecryptResourceString(id);

        private static Dictionary<int, string> Load()
        {
            var table = new Dictionary<int, string>();
            using (Stream stream = typeof(ResourceStrings).Assembly.GetManifestResourceStream(ResourceName))
            {
                if (stream == null)
                {
                    throw new InvalidOperationException("The embedded resource " + ResourceName + " is missing.");
                }
                using (var reader = new StreamReader(stream, Encoding.UTF8))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        int tab = line.IndexOf('\t');
                        if (tab <= 0)
                        {
                            continue;
                        }
                        int id = int.Parse(line.Substring(0, tab), NumberStyles.Integer, CultureInfo.InvariantCulture);
                        table[id] = Unescape(line.Substring(tab + 1));
                    }
                }
            }
            return table;
        }

        private static string Unescape(string text)
        {
            if (text.IndexOf('\\') < 0)
            {
                return text;
            }
            var result = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length)
                {
                    char next = text[++i];
                    result.Append(next == 'n' ? '\n' : next == 't' ? '\t' : next);
                }
                else
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }
    }
}
