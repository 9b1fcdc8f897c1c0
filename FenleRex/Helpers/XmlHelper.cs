namespace FenleRex.Helpers
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using System.Xml.Linq;

    /// <summary>
    /// Text helpers of the stored settings: Base64 (UTF-8), and the PHP serialize() form of the user
    /// preferences, read and written as XML.
    /// </summary>
    /// <remarks>
    /// XML to PHP: an element with child elements is an array whose keys are the child names; under
    /// an element marked index_array="true" the children index_N are the integer keys N. An empty
    /// element (&lt;options /&gt;) is an empty array; any other element is a string.
    /// PHP to XML gives the same shape back under a USER_PREFERENCE root.
    /// </remarks>
    public static class XmlHelper
    {
        private const string RootName = "USER_PREFERENCE";
        private const string IndexArray = "index_array";
        private const string IndexPrefix = "index_";

        public static string ToBase64String(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? string.Empty));
        }

        public static string FromBase64String(string base64)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64 ?? string.Empty));
        }

        /// <summary>
        /// "true"/"1" (any case, blanks trimmed) are true; anything else is false.
        /// </summary>
        public static bool ConvertToBoolean(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return false;
            value = value.Trim();
            return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The PHP serialize() text of the element's children (the root's own name is not kept).
        /// </summary>
        public static string ConvertToPHP(XElement root)
        {
            var php = new StringBuilder();
            WriteValue(php, root);
            return php.ToString();
        }

        /// <summary>
        /// Reads stored preference contents (Base64 of PHP serialize() text) and gives the XML text
        /// whose first node is the USER_PREFERENCE root.
        /// </summary>
        public static string ConvertFromPHP(string contents)
        {
            byte[] php = Convert.FromBase64String(contents ?? string.Empty);
            int position = 0;
            var root = new XElement(RootName);
            ReadValue(php, ref position, root);
            return root.ToString();
        }

        private static void WriteValue(StringBuilder php, XElement element)
        {
            if (!element.HasElements)
            {
                if (element.IsEmpty)
                    php.Append("a:0:{}");
                else
                    WriteString(php, element.Value);
                return;
            }

            bool indexed = element.Attribute(IndexArray) != null && ConvertToBoolean(element.Attribute(IndexArray).Value);
            var children = element.Elements().ToList();
            php.Append("a:").Append(children.Count).Append(":{");
            foreach (XElement child in children)
            {
                string name = child.Name.LocalName;
                int index;
                if (indexed && name.StartsWith(IndexPrefix, StringComparison.Ordinal)
                    && int.TryParse(name.Substring(IndexPrefix.Length), NumberStyles.None, CultureInfo.InvariantCulture, out index))
                    php.Append("i:").Append(index).Append(';');
                else
                    WriteString(php, XmlConvert.DecodeName(name));
                WriteValue(php, child);
            }
            php.Append('}');
        }

        private static void WriteString(StringBuilder php, string text)
        {
            php.Append("s:").Append(Encoding.UTF8.GetByteCount(text)).Append(":\"").Append(text).Append("\";");
        }

        // Reads one value at position and puts it into element: an array as child elements, a
        // scalar as the element's text.
        private static void ReadValue(byte[] php, ref int position, XElement element)
        {
            char type = (char)php[position];
            switch (type)
            {
                case 'a':
                    position += 2;
                    int count = int.Parse(ReadUntil(php, ref position, ':'), CultureInfo.InvariantCulture);
                    Expect(php, ref position, '{');
                    for (int i = 0; i < count; i++)
                    {
                        XElement child;
                        if ((char)php[position] == 'i')
                        {
                            position += 2;
                            child = new XElement(IndexPrefix + ReadUntil(php, ref position, ';'));
                            element.SetAttributeValue(IndexArray, "true");
                        }
                        else
                        {
                            string key = ReadScalar(php, ref position);
                            child = new XElement(XmlConvert.EncodeLocalName(key));
                        }
                        ReadValue(php, ref position, child);
                        element.Add(child);
                    }
                    Expect(php, ref position, '}');
                    break;
                case 'N':
                    position += 2;
                    break;
                default:
                    element.Value = ReadScalar(php, ref position);
                    break;
            }
        }

        private static string ReadScalar(byte[] php, ref int position)
        {
            char type = (char)php[position];
            position += 2;
            switch (type)
            {
                case 's':
                    int length = int.Parse(ReadUntil(php, ref position, ':'), CultureInfo.InvariantCulture);
                    Expect(php, ref position, '"');
                    string text = Encoding.UTF8.GetString(php, position, length);
                    position += length;
                    Expect(php, ref position, '"');
                    Expect(php, ref position, ';');
                    return text;
                case 'b':
                    return ReadUntil(php, ref position, ';') == "1" ? "true" : "false";
                case 'i':
                case 'd':
                    return ReadUntil(php, ref position, ';');
                default:
                    throw new FormatException("Unsupported PHP serialized value type '" + type + "'.");
            }
        }

        private static string ReadUntil(byte[] php, ref int position, char end)
        {
            int start = position;
            while ((char)php[position] != end)
                position++;
            string text = Encoding.ASCII.GetString(php, start, position - start);
            position++;
            return text;
        }

        private static void Expect(byte[] php, ref int position, char expected)
        {
            if ((char)php[position] != expected)
                throw new FormatException("Expected '" + expected + "' at " + position + " of the PHP serialized text.");
            position++;
        }
    }
}
