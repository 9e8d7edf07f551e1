/*
 * Checks ProjectLoader's file work against a throwaway working folder under the temp path, with
 * the loader singleton swapped for an instance whose constructor never runs. The constructor
 * redirects the working-directory setting and the key store into that folder, and Dispose puts the
 * setting back and deletes the folder. One test covers how the working folder is prepared with
 * drafts. The other saves a server's status file and reads it back through the disk listing and
 * the GUID lookup. That test also checks that a status file holding foreign types runs none of
 * their deserialization callbacks.
 */
namespace VelviBex.Tests.Projects
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Xml.Linq;
    using global::VelviBex.IL;
    using global::VelviBex.ProjectManagement.Model;
    using global::VelviBex.ProjectManagement.ViewModel;
    using Xunit;

    /// <summary>
    /// ProjectLoader without WPF: the working folder with its drafts and the per-server status
    /// file. Loading and saving a project's drawing goes through ApplicationMainViewModel and the
    /// WPF dialogs, so it cannot run here.
    /// </summary>
    [Collection("ProjectLoader")]
    public class ProjectsLoaderTests : IDisposable
    {
        /// <summary>
        /// CreateInstance takes the main view model, whose type needs WPF, so the loader is put in
        /// place without one: only its file work runs here.
        /// </summary>
        private static readonly FieldInfo Instance = typeof(ProjectLoader).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static);

        /// <summary>
        /// A new GUID per test instance keeps parallel or repeated runs from sharing files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "velvibex-projects-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Read before the constructor overwrites it, so Dispose can restore the user's real
        /// setting.
        /// </summary>
        private readonly string workingDirectory = global::VelviBex.Properties.Settings.Default.WorkingDirectory;

        /// <summary>
        /// xUnit builds a fresh instance per test, so every test gets its own folder, store and
        /// loader.
        /// </summary>
        public ProjectsLoaderTests()
        {
            Directory.CreateDirectory(folder);
            // The stored connection key lands here, so the second test reads it back from this
            // folder and not from a shared store.
            Trustee.Instance.StoreFolder = Path.Combine(folder, "trustee");
            global::VelviBex.Properties.Settings.Default.WorkingDirectory = Path.Combine(folder, "work");
            Directory.CreateDirectory(global::VelviBex.Properties.Settings.Default.WorkingDirectory);
            // Skips ProjectLoader's constructor, so its fields start at their defaults. Every
            // ProjectLoader.Instance call in the tests reads this object.
            Instance.SetValue(null, RuntimeHelpers.GetUninitializedObject(typeof(ProjectLoader)));
        }

        /// <summary>
        /// Clears the singleton first, so a later test cannot reach a loader whose folder is about
        /// to be deleted.
        /// </summary>
        public void Dispose()
        {
            Instance.SetValue(null, null);
            global::VelviBex.Properties.Settings.Default.WorkingDirectory = workingDirectory;
            // Recursive delete, because the tests leave work, draft and status files behind.
            Directory.Delete(folder, true);
        }

        [Fact]
        public void WorkingFolderGetsTheShippedDraftsWhichTheDeserializerReads()
        {
            string work = ProjectLoader.Instance.WorkingFolder;
            Directory.CreateDirectory(Path.Combine(work, "Templates"));
            File.WriteAllText(Path.Combine(work, "Templates", "Old.hcp"), "<HomerProject />");

            // Per the asserts below, this renames the old Templates folder to Drafts and copies in
            // the Sample draft shipped with the program.
            ProjectLoader.Instance.CreateDefaultPcbSolution(true);

            // The old "Templates" folder becomes "Drafts", and the samples beside the program are added.
            Assert.False(Directory.Exists(Path.Combine(work, "Templates")));
            // Sorting by name makes the order fixed: Old, then Sample at index 1.
            ProjectModel[] drafts = ProjectLoader.Instance.TemplatesList().OrderBy(p => p.Name).ToArray();
            Assert.Equal(new[] { "Old", "Sample" }, drafts.Select(p => p.Name));
            ProjectModel sample = drafts[1];
            Assert.True(sample.IsTemplate());
            Assert.Equal(Path.Combine("Drafts", "Sample.hcp"), sample.Path);
            // A draft has no separate temporary path, unlike a server project, whose PathTmp ends
            // in ".tmp".
            Assert.Equal(sample.Path, sample.PathTmp);

            XDocument x = XDocument.Load(Path.Combine(work, sample.Path));
            HomerProjectDTO dto = new HomerProjectXmlDeserializer().DeserializeHomerProject(x);
            Assert.True(HomerVersioning.Version.IsMatch(HomerProjectXmlDeserializer.GetVersionMajor(x), HomerProjectXmlDeserializer.GetVersionMinor(x), HomerProjectXmlDeserializer.GetVersionBuild(x)));
            // The shipped sample holds exactly one element, and it is a floor.
            Assert.IsType<HomerFloorDTO>(Assert.Single(dto.RomElementDTOs.Values));
        }

        [Fact]
        public void StatusFileAndStoredKeyComeBackWithTheServersProjects()
        {
            ProjectModel pm = ProjectModel.DefaultPcbSolution;
            pm.FolderName = "My_Home";
            pm.No = "3";
            // StorePassword set to true means the key goes to the store redirected in the
            // constructor.
            pm.PcbModel.ConnectionData = new PcbConnectionData("127.0.0.1") { Name = "My Home", GUIDString = "guid-1", StorePassword = true, Password = "secret", Salt = "$pbkdf2-sha256$abc" };
            // Taken before saving so it can be compared with what the listing reads back.
            string key = pm.PcbModel.ConnectionData.GeneratePassword();
            // Built as FolderName plus GUID_No.hcp, here "My_Home/guid-1_3.hcp".
            Assert.Equal(Path.Combine("My_Home", "guid-1_3.hcp"), pm.Path);
            Assert.Equal(pm.Path + ".tmp", pm.PathTmp);

            // The project stays read-only until its folder exists.
            Assert.True(ProjectLoader.Instance.IsReadOnly(pm));
            ProjectLoader.Instance.CreateDirectory(pm);
            Assert.False(ProjectLoader.Instance.IsReadOnly(pm));
            // A minimal project file at pm.Path, so the folder holds a project next to its status
            // file.
            File.WriteAllText(Path.Combine(ProjectLoader.Instance.WorkingFolder, pm.Path), "<HomerProject />");
            ProjectLoader.Instance.SaveStatusBin(pm);

            ProjectModel found = Assert.Single(ProjectLoader.Instance.ProjectsOnDiskList());
            Assert.Equal("3", found.No);
            Assert.Equal("My_Home", found.FolderName);
            Assert.Equal(pm.Path, found.Path);
            PcbConnectionData read = found.PcbModel.ConnectionData;
            Assert.Equal(new[] { "My Home", "guid-1", "127.0.0.1" }, new[] { read.Name, read.GUIDString, read.IP });
            // The key is not in the status file: it comes from the store.
            Assert.Equal(key, read.PasswordEncrypted);

            // A server is found again by its GUID, whatever its folder is called.
            ProjectModel again = new ProjectModel(new PcbConnectionData() { GUIDString = "guid-1" });
            // On a match the lookup also fills in FolderName, so a model known only by GUID gets
            // its folder name.
            Assert.True(ProjectLoader.Instance.DirectoryExist(again));
            Assert.Equal("My_Home", again.FolderName);
            Assert.False(ProjectLoader.Instance.DirectoryExist(new ProjectModel(new PcbConnectionData() { GUIDString = "guid-2" })));

            // A status file that holds other objects builds none of them while it is read.
            string other = Path.Combine(ProjectLoader.Instance.WorkingFolder, "Other" + ProjectModel.SolutionExtenstion);
            // The solution extension makes this folder look like a server folder to the scan.
            Directory.CreateDirectory(other);
            using (FileStream file = File.Create(Path.Combine(other, "status.bin")))
                new BinaryFormatter().Serialize(file, new object[] { new OtherObject() });
            // Reset right before the read, so only the lookup below can set it.
            OtherObject.Built = false;
            Assert.False(ProjectLoader.Instance.DirectoryExist(new ProjectModel(new PcbConnectionData() { GUIDString = "guid-2" })));
            // Still false, so the OtherObject in the file was never built.
            Assert.False(OtherObject.Built);
        }

        /// <summary>
        /// Its OnDeserialized callback records whether an instance was ever built from the stream.
        /// </summary>
        [Serializable]
        private class OtherObject
        {
            public static bool Built;

            [OnDeserialized]
            private void OnDeserialized(StreamingContext context)
            {
                Built = true;
            }
        }
    }
}
