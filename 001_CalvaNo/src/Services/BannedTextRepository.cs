/*
 * Decides whether user text contains banned language. HasBannedText splits the input into words
 * and normalizes each one as it goes: it lowercases it, maps look-alike digits and symbols back to
 * letters, and removes separators such as '-' and '.'. Each word is then tested with IsBadWord,
 * which combines fixed prefix, suffix and substring rules with the _badwords list. If no word is
 * flagged, the normalized words are rejoined with single spaces and searched for each entry of
 * Settings.BannedPhrases. Both settings are '^^'-separated lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CalvaNo.Helpers;
using CalvaNo.Services.Interfaces;

using Xamarin.Forms;

namespace CalvaNo.Services
{
    public class BannedTextRepository : IBannedTextRepository
    {
        private StringBuilder _sb;
        /// <summary>
        /// Built once when the instance is created, so later changes to Settings.BannedText are not
        /// seen here; empty entries are dropped. IsBadWord compares words to these entries by exact
        /// equality, and the words are already lowercased, so entries must be lowercase to match.
        /// </summary>
        private List<String> _badwords = Settings.BannedText.Split(new string[] { "^^" }, StringSplitOptions.RemoveEmptyEntries).ToList();

        #region IBannedTextRepository implementation
        /// <summary>
        /// Returns true as soon as one word is flagged, so the phrase search runs only when no
        /// single word matched. data must not be null because its Length is read directly. An empty
        /// string gives false.
        /// </summary>
        public Boolean HasBannedText(String data)
        {
            _sb = new StringBuilder();
            // sbSource holds the word currently being built; sbDest collects accepted words,
            // joined by single spaces, for the phrase search.
            var sbDest = new StringBuilder();
            var sbSource = new StringBuilder();

            // Counts consecutive whitespace so that only the first whitespace in a run ends a
            // word. Any following whitespace falls into the else branch, where it is dropped.
            Byte cSpace = 0;

            for (Int32 i = 0, l = data.Length; i < l; ++i)
            {
                var c = data[i];
                // Only the first whitespace in a run ends the current word. Trace for "W0-rd  go":
                // the words are "word" and "go", and sbDest becomes "word go".
                if ((Char.IsWhiteSpace(c)) && cSpace == 0)
                {
                    if (sbSource.Length > 0)
                    {
                        var word = sbSource.ToString();
                        if (IsBadWord(word))
                            return true;

                        sbDest.Append(word);
                        sbDest.Append(" ");
                        sbSource.Clear();
                    }

                    // cSpace only goes from 0 to 1 here and is reset to 0 in the else branch, so
                    // the Byte never overflows.
                    ++cSpace;
                }
                else
                {
                    cSpace = 0;
                    // Lowercasing comes before the switch so that uppercase input is normalized
                    // too. The switch then maps look-alikes, e.g. '$' and '5' both become 's', and
                    // '@' and '4' both become 'a'.
                    c = Char.ToLower(c);
                    switch(c)
                    {
                        // These separators are removed without ending the word, so "a.b_c" is
                        // tested as the single word "abc".
                        case ' ':
                        case '-':
                        case '.':
                        case '_':
                            break;
                        case '@':
                        case '4':
                            sbSource.Append("a");
                            break;
                        case '3':
                            sbSource.Append("e");
                            break;
                        case '!':
                        case '1':
                            sbSource.Append("i");
                            break;
                        case '0':
                            sbSource.Append("o");
                            break;
                        case '$':
                        case '5':
                            sbSource.Append("s");
                            break;
                        case '+':
                        case '7':
                            sbSource.Append("t");
                            break;
                        default:
                            // Later whitespace in a run that is not a plain space, such as a tab
                            // after a space, is dropped here as well.
                            if (!Char.IsWhiteSpace(c))
                                sbSource.Append(c);
                            break;
                    }
                }
            }

            // The last word has no whitespace after it to end it, so it is checked here and added
            // without a trailing space.
            if (sbSource.Length > 0)
            {
                var word = sbSource.ToString();
                if (IsBadWord(word))
                    return true;

                sbDest.Append(word);
            }

            var cEntered = sbDest.ToString();
            // Unlike _badwords, the phrases are read from Settings on every call. They are matched
            // as substrings of the normalized, space-joined text, so a phrase is found only if it
            // is written in that same lowercase, normalized form.
            var banned = CalvaNo.Helpers.Settings.BannedPhrases.Split(new string[] { "^^" }, StringSplitOptions.RemoveEmptyEntries);

            for (Int32 i = 0, l = banned.Length; i < l; ++i)
            {
                if (cEntered.IndexOf(banned[i]) > -1)
                    return true;
            }

            return false;
        }
        #endregion

        private String FormatEnteredText(String data)
        {
            _sb.Clear();

            for (Int32 i = 0, l = data.Length; i < l; ++i)
            {
                var c = data.Substring(i, 1).ToLower();
                switch (c)
                {
                    case " ":
                    case "-":
                    case ".":
                    case "_":
                        break;
                    case "@":
                        _sb.Append("a");
                        break;
                    case "+":
                        _sb.Append("t");
                        break;
                    case "!":
                        _sb.Append("i");
                        break;
                    case "$":
                        _sb.Append("s");
                        break;
                    case "0":
                        _sb.Append("o");
                        break;
                    case "1":
                        _sb.Append("i");
                        break;
                    case "3":
                        _sb.Append("e");
                        break;
                    case "4":
                        _sb.Append("a");
                        break;
                    case "5":
                        _sb.Append("s");
                        break;
                    case "7":
                        _sb.Append("t");
                        break;
                    default:
                        _sb.Append(c);
                        break;
                }
            }

            return _sb.ToString();
        }

        private Boolean AddWord(StringBuilder sbDest, StringBuilder sbSource)
        {
            if (sbSource.Length > 0)
            {
                var word = sbSource.ToString();
                if (IsBadWord(word))
                    return false;    

                sbDest.Append(word);
                sbDest.Append(" ");
                sbSource.Clear();
            }

            return true;
        }

        /// <summary>
        /// Receives a word that HasBannedText has already lowercased and normalized. The word is
        /// flagged if it passes the first rule group, which needs both a listed prefix and a listed
        /// suffix, or any single test in the second group, or exact membership in _badwords. A last
        /// prefix rule also flags a word unless it is one of four exact exemptions.
        /// </summary>
        private Boolean IsBadWord(String word)
        {
            // Because the first group tests StartsWith and EndsWith on the same word, a word that
            // is exactly one listed stem, such as "butt", meets both halves at once.
            if ((word.StartsWith("ass") || word.StartsWith("asses") || word.StartsWith("arse") || word.StartsWith("arses") || word.StartsWith("butt") || word.StartsWith("butts")) &&
                (word.EndsWith("ass") || word.EndsWith("asses") || word.EndsWith("arse") || word.EndsWith("arses") || 
                word.EndsWith("butt") || word.EndsWith("butts") || word.EndsWith("bandit") || word.EndsWith("bang") || word.EndsWith("banged") || word.EndsWith("banger") || 
                word.EndsWith("bangs") || word.EndsWith("bite") || word.EndsWith("cheek") || word.EndsWith("cheeks") || word.EndsWith("face") || word.EndsWith("faces") || 
                word.EndsWith("fuk") || word.EndsWith("head") || word.EndsWith("hole") || word.EndsWith("holes") || word.EndsWith("jabber") || word.EndsWith("jacker") || 
                word.EndsWith("lick") || word.EndsWith("licker") || word.EndsWith("licking") || word.EndsWith("master") || word.EndsWith("mucus") || word.EndsWith("munch") || word.EndsWith("muncher") || 
                word.EndsWith("pirate") || word.EndsWith("plug") || word.EndsWith("suck") || word.EndsWith("sucka") || word.EndsWith("sucker") || 
                word.EndsWith("sucking") || word.EndsWith("wad") || word.EndsWith("wipe") || word.EndsWith("wipes"))
                ||
                (word.StartsWith("bastard") || word.StartsWith("bitch") || word.StartsWith("boob") || word.StartsWith("clit") || word.StartsWith("cock") || 
                word.StartsWith("cum") || word.StartsWith("cunt") || word.EndsWith("cunt") || word.StartsWith("daggie") || word.StartsWith("doggie") || word.StartsWith("doggy") || 
                word.StartsWith("douch") || word.StartsWith("ejacula") || word.StartsWith("ejakula") || word.StartsWith("fag") ||
                word.IndexOf("focka") > -1 || word.IndexOf("fuck") > -1 || word.IndexOf("fukka") > -1 || 
                (word.StartsWith("gang") && (word.IndexOf("bang") > -1)) || (word.StartsWith("god") && ((word.IndexOf("dam") > -1) || (word.IndexOf("dan") > -1) || (word.IndexOf("dar") > -1))) ||
                ((word.StartsWith("jack") || word.StartsWith("jag") || word.StartsWith("jerk")) && (word.IndexOf("off") > -1)) || (word.EndsWith("licking") && !word.Equals("licking")) ||
                (word.StartsWith("masterba") || word.StartsWith("masturba") || word.StartsWith("mutha") || word.StartsWith("muther") ||
                word.StartsWith("nigga") || word.EndsWith("nigga") || word.EndsWith("niggah") || word.StartsWith("nigge") || word.EndsWith("nigger") || word.StartsWith("orgas") || 
                word.StartsWith("pecker") || word.StartsWith("piss") || word.StartsWith("penis") || 
                word.IndexOf("shit") > -1 ||
                word.IndexOf("slut") > -1 || word.StartsWith("twat") || word.StartsWith("wank") || 
                word.StartsWith("whore") || word.EndsWith("whore") || word.EndsWith("whores") || word.Equals("whoring") || this._badwords.Contains(word)) )
                )
				return true;

			else if (word.StartsWith("dick") && !word.Equals("dickens") && !word.Equals("dickering") && !word.Equals("dickcissel") && !word.Equals("dickcissels"))
	            return true;

            return false;
        }
    }
}
