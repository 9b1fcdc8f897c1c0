// Stand-in for Prism 4 (Microsoft.Practices.Prism), written from the project's callers:
// only the members the FenleRex code calls. Not the original library.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Practices.Prism
{
    /// <summary>
    /// Navigation query: built with Add and written by ToString as "?k=v&amp;k2=v2" (url-encoded),
    /// or parsed from such a text, where the indexer gives a value or null.
    /// </summary>
    public class UriQuery
    {
        private readonly List<KeyValuePair<string, string>> entries = new List<KeyValuePair<string, string>>();

        public UriQuery()
        {
        }

        /// <summary>Parses "k=v&amp;k2=v2", with or without the leading '?'.</summary>
        public UriQuery(string query)
        {
            if (string.IsNullOrEmpty(query))
            {
                return;
            }

            foreach (var pair in query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var at = pair.IndexOf('=');
                var key = at < 0 ? pair : pair.Substring(0, at);
                var value = at < 0 ? string.Empty : pair.Substring(at + 1);
                Add(Decode(key), Decode(value));
            }
        }

        /// <summary>The first value under the key, or null when the key is missing.</summary>
        public string this[string key]
        {
            get
            {
                foreach (var entry in entries)
                {
                    if (string.Equals(entry.Key, key, StringComparison.Ordinal))
                    {
                        return entry.Value;
                    }
                }

                return null;
            }
        }

        public void Add(string key, string value)
        {
            entries.Add(new KeyValuePair<string, string>(key, value));
        }

        public override string ToString()
        {
            if (entries.Count == 0)
            {
                return string.Empty;
            }

            return "?" + string.Join("&", entries.Select(e => Uri.EscapeDataString(e.Key ?? string.Empty) + "=" + Uri.EscapeDataString(e.Value ?? string.Empty)));
        }

        private static string Decode(string text)
        {
            return Uri.UnescapeDataString(text.Replace('+', ' '));
        }
    }
}
