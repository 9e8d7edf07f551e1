namespace VelviBex.Tests.Utils
{
    using System;
    using System.IO;
    using global::Utils.IO;
    using Xunit;

    /// <summary>
    /// The file lookups that the element library uses: INSTALLATION_ROOT_REL under a root folder,
    /// File under a root and a resource prefix taken from the program's folder.
    /// </summary>
    public class ResourceDescriptorLookupTests
    {
        [Fact]
        public void FileLookupsFindPathUnderRootAndPrefixAndThrowForMissingFiles()
        {
            string root = Path.Combine(Path.GetTempPath(), "rdtest" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "Library", "VectorElements"));
            File.WriteAllText(Path.Combine(root, "Library", "VectorElements", "A.xml"), "a");
            try
            {
                var underRoot = new ResourceDescriptor("VectorElements\\A.xml", ResourceLookupType.INSTALLATION_ROOT_REL, Path.Combine(root, "Library"));
                using (var reader = new StreamReader(underRoot.GetStream()))
                    Assert.Equal("a", reader.ReadToEnd());
                Assert.Throws<Exception>(() => underRoot.RootClone("VectorElements\\B.xml").GetStream());

                // A relative root and prefix start from the program's folder, as VelviBex's
                // "VectorElements\\Pencil.xml" under "Resources\\Library" does.
                string relativeRoot = Path.GetRelativePath(AppContext.BaseDirectory, root);
                var besideProgram = new ResourceDescriptor("VectorElements\\A.xml", ResourceLookupType.File, relativeRoot, "Library", null, false);
                using (var reader = new StreamReader(besideProgram.GetStream()))
                    Assert.Equal("a", reader.ReadToEnd());
                Assert.Throws<Exception>(() => new ResourceDescriptor("VectorElements\\A.xml", ResourceLookupType.File, relativeRoot, "Other", null, false).GetStream());
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
