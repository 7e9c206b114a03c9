using System;
using System.Text.RegularExpressions;
using System.Globalization;

namespace RalreDor.OutSpoken.PhraseGenerator
{
    /// <summary>
    /// Static class that implements tokenizing supplied text.
    /// </summary>
    public sealed class Tokenizer
    {
        private Tokenizer() { }

        /// <summary>
        /// Tokenizes a string into words.
        /// </summary>
        /// <param name="text">Text to be tokenized.</param>
        /// <returns>Array of tokens.</returns>
        public static string[] Parse(string text)
        {
            // Punctuation is split off first so marks become separate tokens; line breaks then
            // become markers.
            text = ScrubPunctuation(text);
            text = ScrubLineBreaks(text);
            // split based on spaces        
            Regex spaceFinder = new Regex(" +");
            // Runs of spaces collapse into one split; text ending in a line break still yields an
            // empty last token.
            return spaceFinder.Split(text.ToLower(CultureInfo.CurrentCulture));
        }

        private static string ScrubPunctuation(string text)
        {
            string[] punctionList = { ",", ".", "?", ";", ":", "!" };
            foreach (string punction in punctionList)
                text = text.Replace(punction, " " + punction);
            return text;
        }

        private static string ScrubLineBreaks(string text)
        {
            // "\r\n" and "\n\r" are replaced before the single characters so a pair becomes one
            // marker, not two.
            string[] lineBreaks = { "\r\n", "\n\r", "\n", "\r" };
            foreach (string lineBreak in lineBreaks)
                text = text.Replace(lineBreak, " ~ * ");
            // The leading "*" gives the first word a start prior, and each line break emits "~"
            // then "*" to end one line and start the next; a last line with no line break after
            // it is ended with "~" too.
            if (!text.TrimEnd(' ').EndsWith("~ *", StringComparison.Ordinal))
                text += " ~";
            return "* " + text;
        }


    }

}
