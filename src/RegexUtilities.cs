/*
 * Checks whether a string looks like an e-mail address. First, every character after the first "@"
 * is converted to its ASCII (Punycode, "xn--") form with IdnMapping. The result is then matched
 * against one pattern. DomainMapper reports a conversion failure through the static invalid flag,
 * which IsValidEmail resets on each call.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

public class RegexUtilities
{
    private static bool invalid = false;

    /// <summary>
    /// The local part is either a quoted string or starts and ends with a letter or digit and has
    /// no two dots in a row. The domain is either a bracketed dotted-quad literal or dot-separated
    /// labels whose last label is 2 to 24 characters long.
    /// </summary>
    private const string pattern =
            @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
            @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))" +
            @"$";

    private static readonly MatchEvaluator evaluator = new
        MatchEvaluator(DomainMapper);
    public static bool IsValidEmail(string strIn)
    {
        // Null or empty input gives false. Input without "@" passes through Replace unchanged and
        // then fails the pattern.
        invalid = false;
        if (String.IsNullOrEmpty(strIn))
            return false;

        // Use IdnMapping class to convert Unicode domain names.
        try
        {
            strIn = Regex.Replace(strIn, @"(@)(.+)$", evaluator,
                                  RegexOptions.None);
        }
        catch (Exception)
        {
            // Any exception from the conversion or the match gives false, not an error.
            return false;
        }

        if (invalid)
            return false;

        // Return true if strIn is in valid e-mail format.
        try
        {
            return Regex.IsMatch(strIn, pattern,RegexOptions.IgnoreCase);
        }
        catch (Exception)
        {
            return false;
        }
    }

    private static string DomainMapper(Match match)
    {
        // IdnMapping class with default property values.
        IdnMapping idn = new IdnMapping();

        // Group 1 is the "@" itself and group 2 is everything after it, so only the domain is
        // converted.
        string domainName = match.Groups[2].Value;
        try
        {
            domainName = idn.GetAscii(domainName);
        }
        catch (ArgumentException)
        {
            invalid = true;
        }
        return match.Groups[1].Value + domainName;
    }
}
