using System;
using System.Collections.Generic;
using System.IO;
using Utils.IO;

namespace HEL
{
    /// <summary>
    /// The element library shipped beside the program: Resources\Library under the installation
    /// directory, with the element definitions in Elements, their sub-element drawings in
    /// VectorSubElements, shared brushes and pens in SharedProperties and the help pages in
    /// Resources. VectorElements holds the special elements that VelviBex loads by name
    /// (Pencil, Description, Display); they are not listed, so they are not offered for placing.
    /// LibraryRootDir and LibraryResourcesRootDir are relative to the installation directory, as
    /// their callers take them; the folders read and written here and by the dialogs are absolute.
    /// </summary>
    public static class LibraryDirectories
    {
        public static string LibraryRootDir
        {
            get { return Path.Combine("Resources", "Library"); }
        }

        /// <summary>
        /// Help pages, as &lt;protocol&gt;\&lt;protocol&gt;.&lt;class&gt;\&lt;class&gt;.html.
        /// </summary>
        public static string LibraryResourcesRootDir
        {
            get { return Path.Combine(LibraryRootDir, "Resources"); }
        }

        /// <summary>
        /// LibraryRootDir beside the program.
        /// </summary>
        private static string LibraryRootFullDir
        {
            get { return Path.Combine(AppContext.BaseDirectory, LibraryRootDir); }
        }

        private static string LibraryElementsDir
        {
            get { return Path.Combine(LibraryRootFullDir, "Elements"); }
        }

        public static string LibrarySharedPropertiesBrushesDir
        {
            get { return Path.Combine(LibraryRootFullDir, "SharedProperties", "Brushes"); }
        }

        public static string LibrarySharedPropertiesPensDir
        {
            get { return Path.Combine(LibraryRootFullDir, "SharedProperties", "Pens"); }
        }

        /// <summary>
        /// One descriptor per element definition file found under Elements (sub-folders
        /// included), each relative to LibraryRootDir, so its Path is what a project stores as the
        /// element's VERelativePath. Read again on every call; an empty list if the folder is
        /// missing.
        /// </summary>
        public static List<ResourceDescriptor> VectorElementsFlatListForResourcesOnly
        {
            get
            {
                List<ResourceDescriptor> list = new List<ResourceDescriptor>();
                if (!Directory.Exists(LibraryElementsDir))
                    return list;

                string root = LibraryRootFullDir;
                List<string> files = XmlFilesProvider.GetXmlFiles(LibraryElementsDir);
                foreach (string file in files)
                {
                    string relativePath = Path.GetRelativePath(root, file);
                    list.Add(new ResourceDescriptor(relativePath, ResourceLookupType.INSTALLATION_ROOT_REL, LibraryRootDir));
                }
                return list;
            }
        }

        /// <summary>
        /// Creates the folders that the editor writes into (shared brushes and pens).
        /// </summary>
        public static void EnsureDirectoriesExist()
        {
            Directory.CreateDirectory(LibrarySharedPropertiesBrushesDir);
            Directory.CreateDirectory(LibrarySharedPropertiesPensDir);
        }
    }
}
