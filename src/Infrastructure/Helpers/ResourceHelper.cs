/*
 * Reads a .resx translation file shipped next to the program into a key-to-text dictionary and
 * looks keys up in it. Open and GetTranslation parse the file the same way. Each data element's
 * name attribute becomes the current key, and the text of the next value element is added under
 * it, so each name must come before its value. Both methods build the path from
 * TranslateLanguage.French. Translate indexes the resulting dictionary directly.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Com.Brimedor.Domains.Enums;

namespace Com.Brimedor.Infrastructure.Helpers
{
    public static class ResourceHelper
    {
        public static Dictionary<string, string> Open()
        {
            var lang = TranslateLanguage.French;

            var resource = new Dictionary<string, string>();

            // The assets folder is shipped next to the program.
            string path = AppContext.BaseDirectory;

            // The "G" format writes the enum member's name, giving
            // <base>/assets/resources/Translation-French.resx.
            var fullpath = $"{path}/assets/resources/Translation-{lang.ToString("G")}.resx";

            // FileMode.Open throws FileNotFoundException when the file is absent; nothing is
            // caught here.
            using (FileStream file = new FileStream(fullpath, FileMode.Open, FileAccess.Read))
            {
                using (var reader = XmlReader.Create(file, new XmlReaderSettings() { IgnoreComments = true }))
                {
                    string key = null;

                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            switch (reader.Name)
                            {
                                case "data":
                                    // Kept until the next value element; a value reached before
                                    // any data element has a null key, and Add then throws
                                    // ArgumentNullException.
                                    key = reader.GetAttribute("name");
                                    break;

                                case "value":

                                    // The text inside the value element; an empty value element
                                    // gives an empty string.
                                    var value = reader.ReadString();
                                    // Add throws ArgumentException on a duplicate key, so two data
                                    // entries with the same name stop the whole load.
                                    resource.Add(key, value);
                                    break;
                            }
                        }
                    }
                }
            }

            return resource;
        }

        /// <summary>
        /// Builds the same path as Open and parses it the same way, without ignoring XML comments.
        /// </summary>
        public static Dictionary<string, string> GetTranslation(string language = null)
        {
            string path = AppContext.BaseDirectory;

            string folder = $"{path}/assets/resources";
            var fullpath = $"{folder}/";

            var lang = TranslateLanguage.French;

            var resource = new Dictionary<string, string>();
            string file = Path.Combine(fullpath, $"Translation-{lang.ToString()}.resx");

            using (FileStream fileStream = new FileStream(file, FileMode.Open, FileAccess.Read))
            {
                using (var reader = XmlReader.Create(fileStream))
                {
                    string key = null;

                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            switch (reader.Name)
                            {
                                case "data":
                                    key = reader.GetAttribute("name");
                                    break;

                                case "value":
                                    var value = reader.ReadString();
                                    resource.Add(key, value);
                                    break;
                            }
                        }
                    }
                }
            }

            return resource;
        }

        public static string Translate(this string content, Dictionary<string, string> resource)
        {
            // A missing key throws KeyNotFoundException instead of falling back to the key.
            return resource[content];
        }
    }
}
