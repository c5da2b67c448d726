/*
 * String helpers for URL character checks and path handling that treat both '/' and '\' as
 * separators.
 */
namespace IXNOREN.Utils
{
    public static class StringUtils
    {
        /// <summary>
        /// Allows ASCII letters, digits and the listed URL punctuation, including '%'.
        /// </summary>
        public static bool IsValidUrlCharacter(char c)
        {
            // Plain switch over explicit characters. Space, '"', '<', '>', '\', '^', '`', '{',
            // '|', '}' and every non-ASCII character, such as 'é', fall to default and return
            // false.
            switch (c)
            {
                case 'A':
                case 'B':
                case 'C':
                case 'D':
                case 'E':
                case 'F':
                case 'G':
                case 'H':
                case 'I':
                case 'J':
                case 'K':
                case 'L':
                case 'M':
                case 'N':
                case 'O':
                case 'P':
                case 'Q':
                case 'R':
                case 'S':
                case 'T':
                case 'U':
                case 'V':
                case 'W':
                case 'X':
                case 'Y':
                case 'Z':
                case 'a':
                case 'b':
                case 'c':
                case 'd':
                case 'e':
                case 'f':
                case 'g':
                case 'h':
                case 'i':
                case 'j':
                case 'k':
                case 'l':
                case 'm':
                case 'n':
                case 'o':
                case 'p':
                case 'q':
                case 'r':
                case 's':
                case 't':
                case 'u':
                case 'v':
                case 'w':
                case 'x':
                case 'y':
                case 'z':
                case '0':
                case '1':
                case '2':
                case '3':
                case '4':
                case '5':
                case '6':
                case '7':
                case '8':
                case '9':
                case '%':
                case '!':
                case '#':
                case '$':
                case '&':
                case '\'':
                case '(':
                case ')':
                case '*':
                case '+':
                case ',':
                case '-':
                case '.':
                case '/':
                case ':':
                case ';':
                case '=':
                case '?':
                case '@':
                case '[':
                case ']':
                case '_':
                case '~':
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Turns both '\' and '/' into '_', so "a/b\c" becomes "a_b_c"; null or empty input comes
        /// back unchanged.
        /// </summary>
        public static string ReplaceSlashWithUnderscores(this string s)
        {
            return string.IsNullOrEmpty(s) ? s : s.Replace('\\', '_').Replace('/', '_');
        }

        /// <summary>
        /// Returns the text after the last separator of either kind: "dir\sub/file.txt" gives
        /// "file.txt". A trailing separator gives an empty string, and null or empty input gives
        /// null rather than an empty string.
        /// </summary>
        public static string ExtractFilename(this string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return null;
            }

            int lastForwardSlash = s.LastIndexOf('/');
            int lastBackSlash = s.LastIndexOf('\\');
            // Takes whichever separator occurs later; LastIndexOf returns -1 when one is absent,
            // so the other one wins.
            int lastSlash = lastForwardSlash > lastBackSlash ? lastForwardSlash : lastBackSlash;
            if (lastSlash == -1)
            {
                return s; // Whole thing is the file name
            }

            return s.Substring(lastSlash + 1);
        }
    }
}
