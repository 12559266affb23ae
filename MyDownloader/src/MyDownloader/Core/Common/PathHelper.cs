using System.IO;

namespace MyDownloader.Core.Common
{
    public class PathHelper
    {
        /// <summary>
        /// The folder with a directory separator at its end.
        /// </summary>
        public string GetWithBackslash(string path)
        {
            if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                path += Path.DirectorySeparatorChar;
            }
            return path;
        }
    }
}
