/*
 * Describes where a readable stream comes from, either a file on disk or an entry in an assembly's
 * ".g" resource set, and opens it on demand. A descriptor stores a path plus a root directory, a
 * resource prefix, an assembly and a ResourceLookupType, and GetStream dispatches on the lookup
 * type to one private opener. The mixed mode chains the file and resource openers: it calls the
 * first quietly, getting null on a miss, and calls the second so that it throws. RootClone makes
 * siblings that share every setting except the path.
 */
using System;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Linq;
namespace Utils.IO
{
    /// <summary>
    /// Chooses which opener GetStream uses; File and INSTALLATION_ROOT_REL share one opener and
    /// differ only in whether RootResourcePrefix becomes part of the path.
    /// </summary>
    public enum ResourceLookupType
    {
        /// <summary>
        /// Lookup for read/absolute file or relative embedded resource
        /// </summary>
        RelativeResourceOrFile,

        /// <summary>
        /// Lookup only for readable file (no embedded resource lookup)
        /// </summary>
        AbsoluteFileOnly,

        /// <summary>
        /// Lookup only for readable file (with RootDir prefix)
        /// </summary>
        RelativeFileOnly,

        /// <summary>
        /// Lookup only for embedded resource (without real file system lookup)
        /// </summary>
        RelativeResourceOnly,

        /// <summary>
        /// Lookup only for readable file at RootDir, RootResourcePrefix and Path combined; a
        /// relative result is taken from the installation directory (beside the program)
        /// </summary>
        File,

        /// <summary>
        /// Lookup only for readable file at Path under RootDir, a relative RootDir being taken
        /// from the installation directory
        /// </summary>
        INSTALLATION_ROOT_REL,
    }

    public class ResourceDescriptor
    {
        /// <summary>
        /// Backing fields for the properties below; fPath is only assigned through the Path setter,
        /// so it always holds backslash separators.
        /// </summary>
        string fPath; 
        string fRootDir;
        string fRootResourcePrefix;
        Assembly fAssemblyWithResources;
        ResourceLookupType fLookupType;
        bool fFilesBeforeResources;
        ResourceDescriptorBag fDescriptorBag;

        /// <summary>
        /// Assigns through the properties, so path goes through the separator rewrite, and a null
        /// path makes that setter throw NullReferenceException. No other argument is checked here;
        /// a missing value only fails when GetStream reaches an opener that needs it.
        /// </summary>
        public ResourceDescriptor(string path, ResourceLookupType lookupType, string rootDir, string rootResourcePrefix, Assembly assembly, bool filesBeforeResources)
        { 
            Path                    = path;
            RootDir                 = rootDir;
            RootResourcePrefix      = rootResourcePrefix;
            AssemblyWithResources   = assembly;
            LookupType              = lookupType;
            FilesBeforeResources    = filesBeforeResources;
        }

        /// <summary>
        /// File lookup under rootDir, with no resource prefix and no assembly.
        /// </summary>
        public ResourceDescriptor(string path, ResourceLookupType lookupType, string rootDir)
            : this(path, lookupType, rootDir, null, null, false)
        {
        }

        /// <summary>
        /// Copies the lookup type, root dir, resource prefix, assembly and ordering flag onto a new
        /// descriptor for another path; Bag is not copied, so the clone's Bag is null.
        /// </summary>
        public ResourceDescriptor RootClone(string path)
        {
            var resourceDescriptor = new ResourceDescriptor(path, LookupType, RootDir, RootResourcePrefix, AssemblyWithResources, FilesBeforeResources);
            return resourceDescriptor;
        }

        /// <summary>
        /// Opens a new stream on each call, and the caller owns and must dispose it. A lookup type
        /// outside the enum's declared values throws.
        /// </summary>
        public Stream GetStream()
        {
            switch (LookupType)
            {
                case ResourceLookupType.RelativeResourceOrFile:
                    return GetStreamForRelativeResourceOrFile();
                case ResourceLookupType.AbsoluteFileOnly:
                    return GetStreamForAbsoluteOnly();
                case ResourceLookupType.RelativeFileOnly:
                    return GetStreamForRelativeFileOnly(true);
                case ResourceLookupType.RelativeResourceOnly:
                    return GetStreamForRelativeResourceOnly(true);
                case ResourceLookupType.File:
                case ResourceLookupType.INSTALLATION_ROOT_REL:
                    return GetStreamForInstallationFile();
                default:
                    throw new Exception("ResourceDescriptor.GetStream: invalid LookupType!");
            }

        }

        public string Path
        {
            get { return fPath; }
            // Stores forward slashes as backslashes, so "img/a.png" becomes "img\\a.png". The
            // resource opener turns them back into slashes, and the installation opener turns them
            // into the platform separator.
            set { fPath = value.Replace("/","\\"); }
        }
        public string RootDir
        { 
            get { return fRootDir; } 
            set { fRootDir = value; }
        }
        public string RootResourcePrefix
        {
            get { return fRootResourcePrefix; }
            set { fRootResourcePrefix = value; }
        }
        public Assembly AssemblyWithResources
        {
            get { return fAssemblyWithResources; }
            set { fAssemblyWithResources = value; }
        }

        public ResourceLookupType LookupType
        {
            get { return fLookupType; }
            set { fLookupType = value; }
        }

        public string FileName
        {
            get { return System.IO.Path.GetFileName(Path); }
        }

        public string FileNameWithoutExtension
        {
            get { return System.IO.Path.GetFileNameWithoutExtension(Path); }
        }
        
        public bool FilesBeforeResources
        {
            get { return fFilesBeforeResources; }
            set { fFilesBeforeResources = value; }
        }

        public ResourceDescriptorBag Bag
        {
            get { return fDescriptorBag; }
            set { fDescriptorBag = value; }
        }
        /// <summary>
        /// Formats each setting for diagnostics, showing "null" for unset references.
        /// </summary>
        public override string ToString()
        {
            string p = Path                                                 ?? "null";
            string r = RootDir                                              ?? "null";
            string rr = RootResourcePrefix                                  ?? "null";
            string a = (AssemblyWithResources == null ? "null" : AssemblyWithResources.ToString());
            string f = FilesBeforeResources                                 ? "true" : "false";
            string l = LookupType.ToString();
            string resString = string.Format("ResourceDescriptor: Path = '{0}'; RootDir = '{1}'; ResourcePrefix = '{2}'; LookupType = '{3}'; AssemblyWithResources = '{4}';FilesBeforeResources = '{5}';",
                            p, r, rr, l, a, f);

            return resString;
        }

        private Stream GetStreamForRelativeResourceOrFile()
        {
            Stream st;

            // With files first, a missing file yields null quietly, and the resource lookup then
            // throws if it also misses. Without the flag the resource is tried quietly first, but
            // a null AssemblyWithResources still throws ArgumentException there before any file is
            // tried.
            if (FilesBeforeResources)
            {
                st = GetStreamForRelativeFileOnly(false);
                if (st != null)
                    return st;
                else
                    return GetStreamForRelativeResourceOnly(true);
            }
            
            st = GetStreamForRelativeResourceOnly(false);
            if (st != null)
                return st;
            else
                return GetStreamForRelativeFileOnly(true);
        }

        private Stream GetStreamForAbsoluteOnly()
        {
            // Path is used as given, so a relative value resolves against the process's current
            // directory rather than RootDir.
            if (!File.Exists(Path))
            {
                string err = string.Format("ResourceDescriptor.GetStreamForAbsoluteOnly: Unable to find '{0}' file!",Path);
                throw new Exception(err);
            }

            // FileShare.Read lets other readers open the same file while this stream is open.
            FileStream st = new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.Read);
            return st;
        }

        /// <summary>
        /// RootDir, RootResourcePrefix (File only) and Path under the installation directory; an
        /// absolute RootDir replaces the installation directory. The stored backslashes are turned
        /// into this system's separator.
        /// </summary>
        private Stream GetStreamForInstallationFile()
        {
            // For example, base directory C:\\App\\, RootDir "data", prefix "res" and Path
            // "a\\b.xml" give C:\\App\\data\\res\\a\\b.xml; the prefix is left out for
            // INSTALLATION_ROOT_REL. Path.Combine discards earlier parts when a later one is
            // rooted, which is how an absolute RootDir replaces the base directory.
            string prefix = LookupType == ResourceLookupType.File ? RootResourcePrefix ?? "" : "";
            string path = System.IO.Path.Combine(AppContext.BaseDirectory, RootDir ?? "", prefix, Path)
                .Replace('\\', System.IO.Path.DirectorySeparatorChar);
            if (!File.Exists(path))
            {
                string err = string.Format("ResourceDescriptor.GetStreamForInstallationFile: Unable to find '{0}' file!", path);
                throw new Exception(err);
            }

            return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        private Stream GetStreamForRelativeFileOnly(bool withExceptionIfNotFound)
        {
            // RootDir must be set, because Path.Combine throws ArgumentNullException on null, so a
            // descriptor without a root fails here rather than with the not-found message.
            string path = System.IO.Path.Combine(RootDir, Path);
            if (!File.Exists(path))
            {
                // The quiet mode lets GetStreamForRelativeResourceOrFile fall back to resources.
                if (!withExceptionIfNotFound)
                    return null;

                string err = string.Format("ResourceDescriptor.GetStreamForRelativeFileOnly: Unable to find '{0}' file!", path);
                throw new Exception(err);
            }

            FileStream st = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            return st;
        }

        private Stream GetStreamForRelativeResourceOnly(bool withExceptionIfNotFound)
        {
            var assembly = AssemblyWithResources;

            if (assembly == null)
                throw new ArgumentException("ResourceDescriptor.GetStreamForRelativeResourceOnly: AssemblyWithResources is null");
            
            // Looks up the resource set named after the assembly's simple name with ".g" appended.
            string resourceName = assembly.GetName().Name + ".g";
            var resourceMan = new ResourceManager(resourceName, assembly);
            try
            {
                // Asks for the current culture, creating the set if needed and falling back to
                // parent cultures.
                using (var resourceSet = resourceMan.GetResourceSet(System.Globalization.CultureInfo.CurrentCulture, true, true))
                {
                    string path = string.IsNullOrEmpty(RootResourcePrefix) ? Path : System.IO.Path.Combine(RootResourcePrefix, Path);
                    // Keys are matched as lower-case, slash-separated paths with case ignored, so
                    // prefix "Images" and Path "Icons\\Add.png" give "images/icons/add.png".
                    var stream = (UnmanagedMemoryStream)resourceSet.GetObject(path.Replace("\\", "/").ToLowerInvariant(), true);
                    if (stream != null)
                        return stream;

                    // A plain miss does not throw in quiet mode; control leaves the set and falls
                    // through to the null return.
                    if (withExceptionIfNotFound)
                    {
                        string err = string.Format("ResourceDescriptor.GetStreamForRelativeResourceOnly: Unable to find '{0}' resource in the '{1}' assembly!", path, assembly);
                        throw new Exception(err);
                    }
                }
            }
            catch (MissingManifestResourceException)
            {
                // An assembly without this resource set raises MissingManifestResourceException,
                // which gets the same choice between returning null and throwing; the Exception
                // thrown above is not caught here.
                if (withExceptionIfNotFound)
                {
                    string err = string.Format("ResourceDescriptor.GetStreamForRelativeResourceOnly: Unable to find resources in the '{0}' assembly!", assembly);
                    throw new Exception(err);
                }
            }

            return null;
        }
    }
}
