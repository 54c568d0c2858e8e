/*
 * Builds regexes with RegexOptions.Compiled, trading slower construction for faster repeated
 * matching.
 */
using System.Text.RegularExpressions;

namespace ObreVik.Text
{
    public class RegexUtils
    {
        public static Regex CreateRegex(string aMatch)
        {
            return new Regex(aMatch, RegexOptions.Compiled);
        }
    }
}
