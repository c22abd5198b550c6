/*
 * Parses JSON text in a single pass with one cursor, mPos, that every method shares. ParseValue
 * skips whitespace, looks at the next character and hands off to the object, array, string or
 * number reader. Each reader moves the cursor past what it consumes and calls ParseValue again for
 * nested values. ParseJSON makes one such walk and then requires that only whitespace is left.
 * Every error is a FormatException that carries the cursor position at the point of failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UT.JSON
{
    /// <summary>
    /// Reads JSON text into what the Loader overloads take: an object becomes a Hashtable, an
    /// array an object[], a string a string, true and false a bool and null null. A whole number
    /// becomes a long and any other number a double, so that Parse(value.ToString()) in the
    /// loaders reads it back.
    /// </summary>
    public class Parser
    {
        private string mText;
        /// <summary>
        /// Index of the next unread character. Each reader leaves it just past what it consumed, so
        /// the caller can carry on from there.
        /// </summary>
        private int mPos;

        private Parser(string text)
        {
            mText = text;
            mPos = 0;
        }

        /// <summary>
        /// The object that the text holds, or null when it holds another value. Text that is not
        /// JSON throws a FormatException.
        /// </summary>
        public static Hashtable ParseJSON(string json)
        {
            Parser parser = new Parser(json);
            object value = parser.ParseValue();
            parser.SkipSpace();
            // Rejects content after the value, so "{} x" throws at position 3 instead of returning
            // the empty table.
            if (parser.mPos < parser.mText.Length)
                throw parser.Error("text after the value");
            return value as Hashtable;
        }

        private object ParseValue()
        {
            SkipSpace();
            if (mPos >= mText.Length)
                throw Error("no value");

            char ch = mText[mPos];
            if (ch == '{')
                return ParseObject();
            if (ch == '[')
                return ParseArray();
            if (ch == '"')
                return ParseString();
            // A leading '-' or a digit is enough to choose the number reader; a malformed number
            // such as a lone "-" is rejected there.
            if (ch == '-' || (ch >= '0' && ch <= '9'))
                return ParseNumber();
            // TakeWord needs no delimiter after the word, so "trueX" takes "true", and the 'X'
            // then fails in whichever caller reads next.
            if (TakeWord("true"))
                return true;
            if (TakeWord("false"))
                return false;
            if (TakeWord("null"))
                return null;
            throw Error("unexpected '" + ch + "'");
        }

        private Hashtable ParseObject()
        {
            Hashtable table = new Hashtable();
            // Steps over the '{' that ParseValue has already looked at.
            mPos++;
            SkipSpace();
            if (Take('}'))
                return table;

            while (true)
            {
                SkipSpace();
                if (mPos >= mText.Length || mText[mPos] != '"')
                    throw Error("a name in quotes expected");
                string name = ParseString();
                SkipSpace();
                if (!Take(':'))
                    throw Error("':' expected");
                // A repeated name overwrites the earlier value, so the last one wins. After a ','
                // the loop demands another quoted name, so {"a":1,} throws.
                table[name] = ParseValue();
                SkipSpace();
                if (Take('}'))
                    return table;
                if (!Take(','))
                    throw Error("',' or '}' expected");
            }
        }

        private object[] ParseArray()
        {
            List<object> list = new List<object>();
            mPos++;
            SkipSpace();
            if (Take(']'))
                return list.ToArray();

            while (true)
            {
                // After a ',' a value is required, so "[1,]" throws "unexpected ']'".
                list.Add(ParseValue());
                SkipSpace();
                if (Take(']'))
                    return list.ToArray();
                if (!Take(','))
                    throw Error("',' or ']' expected");
            }
        }

        private string ParseString()
        {
            StringBuilder sb = new StringBuilder();
            mPos++;
            while (true)
            {
                if (mPos >= mText.Length)
                    throw Error("string not closed");
                char ch = mText[mPos++];
                if (ch == '"')
                    return sb.ToString();
                // Any other character, raw newlines and control characters included, is copied
                // unchanged.
                if (ch != '\\')
                {
                    sb.Append(ch);
                    continue;
                }

                if (mPos >= mText.Length)
                    throw Error("string not closed");
                char esc = mText[mPos++];
                switch (esc)
                {
                case '"': sb.Append('"'); break;
                case '\\': sb.Append('\\'); break;
                case '/': sb.Append('/'); break;
                case 'b': sb.Append('\b'); break;
                case 'f': sb.Append('\f'); break;
                case 'n': sb.Append('\n'); break;
                case 'r': sb.Append('\r'); break;
                case 't': sb.Append('\t'); break;
                case 'u':
                    int code;
                    if (mPos + 4 > mText.Length ||
                        !int.TryParse(mText.Substring(mPos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
                        throw Error("bad \\u escape");
                    sb.Append((char)code);
                    mPos += 4;
                    break;
                default:
                    throw Error("bad escape '\\" + esc + "'");
                }
            }
        }

        private object ParseNumber()
        {
            int start = mPos;
            // Stays true only if neither a fraction nor an exponent follows the digits.
            bool whole = true;
            if (mText[mPos] == '-')
                mPos++;
            SkipDigits();
            if (mPos < mText.Length && mText[mPos] == '.')
            {
                whole = false;
                mPos++;
                SkipDigits();
            }
            if (mPos < mText.Length && (mText[mPos] == 'e' || mText[mPos] == 'E'))
            {
                whole = false;
                mPos++;
                if (mPos < mText.Length && (mText[mPos] == '+' || mText[mPos] == '-'))
                    mPos++;
                SkipDigits();
            }

            // For example, "-12" becomes the long -12, while "1.5" and "2e3" become the doubles
            // 1.5 and 2000. A whole number beyond the range of long, such as 9223372036854775808,
            // fails the long parse and falls back to a double.
            string text = mText.Substring(start, mPos - start);
            long l;
            if (whole && long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l))
                return l;
            double d;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                return d;
            // Rewinds so that the error reports where the number began; a lone "-" fails here.
            mPos = start;
            throw Error("bad number '" + text + "'");
        }

        private void SkipDigits()
        {
            while (mPos < mText.Length && mText[mPos] >= '0' && mText[mPos] <= '9')
                mPos++;
        }

        private void SkipSpace()
        {
            // char.IsWhiteSpace accepts more than the four JSON whitespace characters, such as the
            // non-breaking space.
            while (mPos < mText.Length && char.IsWhiteSpace(mText[mPos]))
                mPos++;
        }

        private bool Take(char ch)
        {
            if (mPos < mText.Length && mText[mPos] == ch)
            {
                mPos++;
                return true;
            }
            return false;
        }

        private bool TakeWord(string word)
        {
            // Near the end of the text only the remaining characters are compared, so a truncated
            // "tru" compares unequal and the cursor stays put.
            if (string.CompareOrdinal(mText, mPos, word, 0, word.Length) != 0)
                return false;
            mPos += word.Length;
            return true;
        }

        private FormatException Error(string what)
        {
            // The position is the cursor when this is called, usually just past the last character
            // consumed.
            return new FormatException("JSON: " + what + " at " + mPos);
        }
    }
}
