// Stand-in for the obfuscation tool's runtime, which decoded the program's hidden strings and
// numbers. Neither that runtime nor the data it decoded is here, so this decodes nothing: a
// string is the text of its number, a number is the number itself (see README).
namespace App
{
    internal static class StringConstants
    {
        internal static string Get(int n)
        {
            return n.ToString();
        }
    }

    internal static class IntConstants
    {
        internal static int Get(int n)
        {
            return n;
        }

        internal static double GetDouble(int n)
        {
            return n;
        }
    }
}
