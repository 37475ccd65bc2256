using System.IO;
using System.Linq;

namespace BelnoRo.Logic.Windows
{
    /// <summary>
    /// Makes names from profiles, serials and customers usable as file and folder names: every
    /// character Windows refuses in a name (and the host's own) is replaced.
    /// </summary>
    public static class PathSanitizer
    {
        private static readonly char[] InvalidNameChars = Path.GetInvalidFileNameChars()
            .Concat("<>:\"/\\|?*").Concat(Enumerable.Range(0, 32).Select(i => (char)i)).Distinct().ToArray();

        public static string SanitizeFilename(string fileName, char replacement)
        {
            return fileName == null ? null : new string(fileName.Select(c => InvalidNameChars.Contains(c) ? replacement : c).ToArray());
        }

        /// <summary>
        /// Sanitizes one folder name (not a path: separators are replaced too).
        /// </summary>
        public static string SanitizeDirectoryName(string directoryName, char replacement)
        {
            return SanitizeFilename(directoryName, replacement);
        }
    }
}
