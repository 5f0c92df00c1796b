using System.Text.RegularExpressions;

namespace Com.Brimedor.Utilities.Helpers
{
    public static class FileHelperExtension
    {
        /// <summary>Runs of base64 at least this long are taken out (also when JSON escapes its
        /// '+', '/' or '=').</summary>
        private const int LargeLength = 256;

        private static readonly Regex LargeBase64 = new(
            @"(data:[\w.+-]+/[\w.+-]+;base64,)?(?:[A-Za-z0-9+/]|\\u002[Bb]|\\/){" + LargeLength + @",}(?:=|\\u003[Dd]){0,2}",
            RegexOptions.Compiled);

        /// <summary>
        /// Takes the large base64 contents (and their data-URI prefix) out of a text, such as the
        /// JSON of a notification, so that only the light data is pushed.
        /// </summary>
        public static string RemoveLargeBase64Strings(this string text)
            => string.IsNullOrEmpty(text) ? text : LargeBase64.Replace(text, string.Empty);
    }
}
