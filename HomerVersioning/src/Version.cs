namespace HomerVersioning
{
    using System;
    using System.Reflection;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Versioning support class.
    /// </summary>
    public static class Version
    {
        /// <summary>
        /// Major version.
        /// </summary>
        private const int iMajor = 2;

        /// <summary>
        /// Minor version.
        /// </summary>
        private const int iMinor = 0;

        /// <summary>
        /// Build version.
        /// </summary>
        private const int iBuild = 0;

        /// <summary>
        /// Version threshold. When version strings (such as 2.10) are converted into double, 
        /// this value should be used to separate the major and minor components of the version string.
        /// </summary>
        private const int VersionThreshold = 256;

        /// <summary>
        /// ISA library major version.
        /// </summary>
        private static int _major;

        /// <summary>
        /// ISA library minor version.
        /// </summary>
        private static int _minor;

        /// <summary>
        /// ISA library build version.
        /// </summary>
        private static int _build;

        /// <summary>
        /// ISA library revision version.
        /// </summary>
        private static int _revision;

        /// <summary>
        /// Static Initializer.
        /// </summary>
        static Version()
        {
            // These defaults are overwritten just below by the assembly's own version, so the
            // assembly metadata is what callers see.
            Major = iMajor;
            Minor = iMinor;
            Build = iBuild;

            // gets assembly versioning
            Major = Assembly.GetExecutingAssembly().GetName().Version.Major;
            Minor = Assembly.GetExecutingAssembly().GetName().Version.Minor;
            Build = Assembly.GetExecutingAssembly().GetName().Version.Build;

            Regex r = new Regex(@"(\d+)");
            // The first run of digits is taken from this revision keyword string; with the text as
            // shown that yields 549. If the string had no digits, Captures would be empty and the
            // type initializer would throw.
            Match m = r.Match("$Revision: 549 $");

            // int.Parse throws on a digit run too long for an int, which would also fail the type
            // initializer.
            Revision = int.Parse(m.Captures[0].Value);
        }

        /// <summary>
        /// Gets the major version for ISA library.
        /// </summary>
        public static int Major
        {
            get { return _major; }
            private set { _major = value; }
        }

        /// <summary>
        /// Gets the minor version for ISA libary.
        /// </summary>
        public static int Minor
        {
            get { return _minor; }
            private set { _minor = value; }
        }

        /// <summary>
        /// Gets the build version for ISA library.
        /// </summary>
        public static int Build
        {
            get { return _build; }
            private set { _build = value; }
        }

        /// <summary>
        /// Gets the revision version for ISA library.
        /// </summary>
        public static int Revision
        {
            get { return _revision; }
            private set { _revision = value; }
        }

        /// <summary>
        /// Get the Version Major.Minor.Build string.
        /// </summary>
        public static string VersionString
        {
            // With assembly version 2.0.0 this gives "2.0.0".
            get { return Major + "." + Minor + "." + Build; }
        }

        /// <summary>
        /// Get the Version Major.Minor.Build.Revision string.
        /// </summary>
        public static string VersionStringWithRevision
        {
            get { return Major + "." + Minor + "." + Build + "." + Revision; }
        }

        /// <summary>
        /// Checks if the major version matches.
        /// </summary>
        /// <param name="major">Major version, greater, smaller or equal than the ISA Library major.</param>
        /// <param name="minor">Minor version not compared..</param>
        /// <returns>True, if the found version is the same version as the one provided.</returns>
        public static bool IsMatch(int major, int minor)
        {
            //we ignore the minor and build version
            return (major == Major);
        }

        /// <summary>
        /// Checks if major, minor and build match.
        /// </summary>
        /// <param name="major">Major version, should be equal to the file's..</param>
        /// <param name="minor">Minor version, should be equal to the file's..</param>
        /// <param name="build">Build version, should be equal to the file's..</param>
        /// <returns>True, if the provided version matched the file found.</returns>
        public static bool IsMatch(int major, int minor, int build)
        {
            // All three parts must be equal; unlike the two-argument overload, minor is compared
            // here.
            return (major == Major && minor == Minor && build == Build);
        }

        /// <summary>
        /// Checks if the provided major, minor and build values represent a newer version than the one read from assembly.
        /// </summary>
        /// <param name="major">The major version.</param>
        /// <param name="minor">The minor version one.</param>
        /// <param name="build">The build version.</param>
        /// <returns>True if the version provided represents a version newer than a given</returns>
        public static bool IsNewer(int major, int minor, int build)
        {
            // Major alone decides the result whenever the two majors differ.
            if (major > Major)
            {
                return true;
            }

            if (major < Major)
            {
                return false;
            }

            // major match
            if (minor < VersionThreshold && Minor < VersionThreshold && minor > Minor)
            {
                return true;
            }

            // When only our minor is 256 or more, the given minor is compared with our minor
            // divided by 256. For example, our minor 512 gives 2, so a given minor of 3 counts as
            // newer.
            if (Minor >= VersionThreshold && minor < VersionThreshold && minor > Minor / VersionThreshold)
            {
                return true;
            }

            // The mirror case: a given minor of 768 divides to 3, which is newer than our minor 2.
            if (minor >= VersionThreshold && Minor < VersionThreshold && minor / VersionThreshold > Minor)
            {
                return true;
            }

            // When both minors are 256 or more, they are compared directly.
            if (minor >= VersionThreshold && Minor >= VersionThreshold && minor > Minor)
            {
                return true;
            }

            // The build only counts when the minors are equal. For example, with the same major
            // and minor, build 5 against 3 is newer.
            if (minor == Minor && build > Build)
            {
                return true;
            }

            // major and minor are the same and build is not larger
            return false;
        }
    }
}
