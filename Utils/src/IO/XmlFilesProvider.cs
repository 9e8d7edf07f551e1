using System.Collections.Generic;
using System.IO;

namespace Utils.IO
{
	/// <summary>
	///      Class for retrieving paths of xml files located in directories and subdirectories.
	/// </summary>
	public static class XmlFilesProvider
	{
        /// <summary>
        /// Gets all xml files located in main directory and subdirectories.
        /// </summary>
        /// <param name="rootDirectory">The root directory to search from.</param>
        /// <returns></returns>
        public static List<string> GetXmlFiles(string rootDirectory)
        {
            var fileList = new List<string>();
            AnalyzeRecurrent(rootDirectory, fileList);
            return fileList;
        }

        private static void AnalyzeRecurrent(string startDir, ICollection<string> files)
        {
            // Descends depth-first, so files from subdirectories are listed before the files of
            // their parent. An inaccessible directory throws and stops the whole search.
            string[] dirs = Directory.GetDirectories(startDir);
            if (dirs.Length > 0)
            {
                foreach (string dir in dirs)
                    AnalyzeRecurrent(dir, files);
            }

            // The "*.xml" pattern matches extensions of exactly three characters here, as well as
            // longer ones that begin with ".xml".
            string[] newFiles = Directory.GetFiles(startDir, "*.xml");
            foreach (string newFile in newFiles)
                files.Add(newFile);
        }
    }
}
