/*
 * Checks HomerVersioning.Version against the assembly that defines it. VersionString must equal
 * that assembly's three-part version. The three-argument IsMatch must match only when all three
 * parts are equal. IsNewer must look at Major first, then Minor, and then Build.
 */
namespace VelviBex.Tests
{
    using Xunit;

    /// <summary>
    /// The version that the library check and the project importer compare with.
    /// </summary>
    public class HomerVersioningTests
    {
        [Fact]
        public void VersionComesFromTheAssemblyAndMatchesOnlyAllThreeParts()
        {
            Assert.Equal(typeof(HomerVersioning.Version).Assembly.GetName().Version.ToString(3), HomerVersioning.Version.VersionString);
            Assert.True(HomerVersioning.Version.IsMatch(HomerVersioning.Version.Major, HomerVersioning.Version.Minor, HomerVersioning.Version.Build));
            // Changing only Minor is enough to make the three-part match fail.
            Assert.False(HomerVersioning.Version.IsMatch(HomerVersioning.Version.Major, HomerVersioning.Version.Minor + 1, HomerVersioning.Version.Build));
            // The two-argument overload still matches when given the current Major and a Minor of
            // 99.
            Assert.True(HomerVersioning.Version.IsMatch(HomerVersioning.Version.Major, 99));
        }

        [Fact]
        public void IsNewerComparesMajorThenMinor()
        {
            Assert.True(HomerVersioning.Version.IsNewer(HomerVersioning.Version.Major + 1, 0, 0));
            // A lower Major is not newer even with Minor 99, so Major decides before Minor is
            // looked at.
            Assert.False(HomerVersioning.Version.IsNewer(HomerVersioning.Version.Major - 1, 99, 0));
            Assert.True(HomerVersioning.Version.IsNewer(HomerVersioning.Version.Major, HomerVersioning.Version.Minor + 1, 0));
            // With Major and Minor equal, a higher Build alone counts as newer.
            Assert.True(HomerVersioning.Version.IsNewer(HomerVersioning.Version.Major, HomerVersioning.Version.Minor, HomerVersioning.Version.Build + 1));
        }
    }
}
