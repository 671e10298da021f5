/*
 * Checks that a string is a well-formed e-mail address: name@domain.tld.
 */
using System.Text.RegularExpressions;

public static class TestEmail
{
    static readonly Regex pattern = new Regex(
        @"^[A-Za-z0-9_%+-]+(\.[A-Za-z0-9_%+-]+)*@([A-Za-z0-9]([A-Za-z0-9-]*[A-Za-z0-9])?\.)+[A-Za-z]{2,}$");

    public static bool IsEmail(string email)
    {
        return !string.IsNullOrEmpty(email) && pattern.IsMatch(email);
    }
}
