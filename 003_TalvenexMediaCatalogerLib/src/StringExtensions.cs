/*
 * String helpers for parsing text. They cover HTML and URL encoding wrappers, extracting and
 * removing text between marker strings, cutting before or after a match, conversions that return 0
 * instead of throwing, and rewriting newlines. The public Find methods all delegate to one private
 * scanner. Its first flag stops after the first begin marker, and its trim flag trims each result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Globalization;
using System.IO;

namespace Talvenex.MediaCatalogerLib
{
    public static class StringExtensions
    {
        public static string DecodeHtml(this string str)
        {
            return HttpUtility.HtmlDecode(str);
        }

        public static string EncodeHtml(this string str)
        {
            return HttpUtility.HtmlEncode(str);
        }

        public static string EncodeANSIUrl(this string str)
        {
            // Encoding.Default is the system's default code page, so the percent escapes for
            // non-ASCII characters depend on the machine's settings.
            return HttpUtility.UrlEncode(str, Encoding.Default);
        }

        public static string FindFirstBetween(this string str, string begin, string end)
        {
            // Returns the text after the first begin marker. It returns an empty string when the
            // marker does not occur or has no end marker after it.
            string[] res = FindBetween(str, begin, end, true, false);

            if (res.Length > 0)
                return res[0];
            return string.Empty;
        }

        public static string FindLastBetween(this string str, string begin, string end)
        {
            string[] res = FindBetween(str, begin, end, false, false);

            // Takes the last of all matches: "[a][b]" with [ and ] gives b. Returns empty when
            // there is no match.
            if (res.Length > 0)
                return res[res.Length - 1];
            return string.Empty;
        }

        public static string[] FindBetween(this string str, string begin, string end)
        {
            return FindBetween(str, begin, end, false, false);
        }

        public static string[] FindBetweenTrim(this string str, string begin, string end)
        {
            return FindBetween(str, begin, end, false, true);
        }

        private static string[] FindBetween(this string str, string begin, string end, bool first, bool trim)
        {
            List<string> ret = new List<string>();
            int index = 0;
            // Scans left to right. Each match starts after a begin marker and runs to the next end
            // marker, and scanning resumes after that end marker. So "a[b]c[d]" with [ and ]
            // yields b and d, and nested markers are not paired.
            while ((index = str.IndexOf(begin, index)) >= 0)
            {
                index += begin.Length;
                int indexEnd = str.IndexOf(end, index);
                if (indexEnd >= index)
                {
                    string s = str.Substring(index, indexEnd - index);
                    if (trim)
                        s = s.Trim();
                    ret.Add(s);
                }
                else
                {
                    // No end marker remains, so nothing is added and the next index becomes the
                    // string's length, which ends the scan.
                    indexEnd = str.Length - end.Length;
                }
                index = indexEnd + end.Length;
                if (first)
                    break;
            }
            return ret.ToArray();
        }

        public static string RemoveBetween(this string str, string begin, string end)
        {
            string res = str;
            int index = 0;
            // Removes each span from a begin marker through its end marker, inclusive, then
            // searches again from the same spot. "x<a>y<b>z" with < and > gives "xyz". A begin
            // marker with no end marker stops the loop and keeps the rest.
            while ((index = res.IndexOf(begin, index)) >= 0)
            {
                int indexEnd = res.IndexOf(end, index + begin.Length);
                if (indexEnd == -1)
                    break;
                res = res.Remove(index, indexEnd + end.Length - index);
            }
            return res;
        }

        public static string UntilMatch(this string str, string match)
        {
            int index = str.IndexOf(match);
            // With no match, UntilMatch returns the whole string, while FromMatch below returns an
            // empty one.
            if (index < 0)
                return str;
            return str.Substring(0, index);
        }

        public static string FromMatch(this string str, string match)
        {
            int index = str.IndexOf(match);
            if (index < 0)
                return string.Empty;
            index += match.Length;
            return str.Substring(index, str.Length - index);
        }

        public static bool Contains(this string str, string match, StringComparison comparison)
        {
            return str.IndexOf(match, comparison) >= 0;
        }

        public static Int64 SafeConvertToInt64(this string str)
        {
            // The SafeConvert methods return 0 when the conversion throws, for example on
            // non-numeric text or an out-of-range value, so a real 0 and a failure look the same.
            Int64 ret = 0;
            try
            {
                ret = Convert.ToInt64(str);
            }
            catch
            {
            }
            return ret;
        }

        public static int SafeConvertToInt32(this string str)
        {
            int ret = 0;
            try
            {
                ret = Convert.ToInt32(str);
            }
            catch
            {
            }
            return ret;
        }

        public static Int16 SafeConvertToInt16(this string str)
        {
            short ret = 0;
            try
            {
                ret = Convert.ToInt16(str);
            }
            catch
            {
            }
            return ret;
        }

        public static byte SafeConvertToByte(this string str)
        {
            byte ret = 0;
            try
            {
                ret = Convert.ToByte(str);
            }
            catch
            {
            }
            return ret;
        }

        public static float SafeConvertToSingle(this string str)
        {
            float ret = 0;
            try
            {
                // Commas become dots before parsing with the invariant culture, so both "7,5" and
                // "7.5" give 7.5.
                ret = Convert.ToSingle(str.Replace(',', '.'), CultureInfo.InvariantCulture);
            }
            catch
            {
            }
            return ret;
        }

        public static string NormalizeNewLines(this string str)
        {
            // ReadLine splits on \r, \n or \r\n, and WriteLine ends every line, including the
            // last, with Environment.NewLine.
            StringReader reader = new StringReader(str);
            StringWriter output = new StringWriter();
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                output.WriteLine(line);
            }
            return output.ToString();
        }

        public static string RemoveNewLines(this string str, bool trim)
        {
            // Joins the lines with no separator. "a \r\n b" gives "a  b", or "ab" with trim.
            StringReader reader = new StringReader(str);
            StringWriter output = new StringWriter();
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                output.Write(trim ? line.Trim() : line);
            }
            return output.ToString();
        }
    }
}
