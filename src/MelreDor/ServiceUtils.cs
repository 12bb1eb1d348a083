/*
 * Converts names between underscore-separated lower case and PascalCase, one word or character at
 * a time, with no checks on the input.
 */
using System.Text;

namespace MelreDor
{
    public static class ServiceUtils
    {
        /// <summary>
        /// "bundle_id" becomes "BundleId".
        /// </summary>
        public static string UnderscoreWordsToPascalCase(string name)
        {
            StringBuilder result = new StringBuilder();
            foreach (string word in name.Split('_'))
            {
                // Empty pieces from doubled, leading or trailing underscores are dropped, so
                // "_a__b_" becomes "AB".
                if (word.Length > 0)
                {
                    result.Append(char.ToUpperInvariant(word[0])).Append(word.Substring(1));
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// "BundleId" becomes "bundle_id".
        /// </summary>
        public static string PascalToUnderscoreCase(string name)
        {
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                // Every upper-case letter but the first starts a new word, so a run of capitals
                // splits per letter: "URLPath" becomes "u_r_l_path".
                if (char.IsUpper(name[i]) && i > 0)
                {
                    result.Append('_');
                }
                result.Append(char.ToLowerInvariant(name[i]));
            }
            return result.ToString();
        }
    }
}
