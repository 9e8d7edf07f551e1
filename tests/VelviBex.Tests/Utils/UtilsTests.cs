/*
 * Tests the Utils helpers that other assemblies call. A child SyncLockDefaultImplementation linked
 * to a parent times out while another thread holds the parent's lock. MultiDictionary drops a key
 * once its last value is removed. The string helpers and Round are checked on sample values, and
 * XmlFilesProvider on a temporary folder.
 */
namespace VelviBex.Tests.Utils
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using global::Utils.Collections;
    using global::Utils.Extensions;
    using global::Utils.IO;
    using global::Utils.Strings;
    using global::Utils.Threading;
    using Xunit;

    /// <summary>
    /// The Utils jobs the other assemblies call: timed locks, the multi-value dictionary, string
    /// and number helpers, and the XML file listing of the element library.
    /// </summary>
    public class UtilsTests
    {
        [Fact]
        public void TimedLockThrowsWhenHeldElsewhereAndChildSharesParentLock()
        {
            var parent = new SyncLockDefaultImplementation("Parent");
            var child = new SyncLockDefaultImplementation("Child");
            // After linking, the child locks through the parent's lock, which the timeouts below
            // depend on.
            child.LinkToParentISyncLock(parent);

            // held tells the test the owner thread has the lock, and release lets that thread give
            // it back.
            using (var held = new ManualResetEventSlim())
            using (var release = new ManualResetEventSlim())
            {
                var owner = new Thread(() =>
                {
                    using (parent.SyncLock.AutoLock(1, "owner"))
                    {
                        held.Set();
                        release.Wait();
                    }
                });
                owner.Start();
                // Waiting here makes sure the parent lock is taken before the child tries it.
                held.Wait();

                var ex = Assert.Throws<LockTimeoutException>(() => child.SyncLock.Lock(1, "waiting child"));
                // The timeout message names the lock being waited for and the caller's text.
                Assert.Contains("Parent", ex.Message);
                Assert.Contains("waiting child", ex.Message);
                // A timeout of 0 also throws while the lock is held elsewhere.
                Assert.Throws<LockTimeoutException>(() => child.SyncLock.AutoLock(0, "again"));

                release.Set();
                // Join makes sure the owner has left its using block and released the lock before
                // the final Lock.
                owner.Join();
            }

            // Free again: the timed lock is taken and given back.
            child.SyncLock.Lock(1, "free");
            // Lock taken without a using block must be given back by hand with Unlock.
            child.SyncLock.Unlock();
        }

        [Fact]
        public void MultiDictionaryDropsKeyWhenItsLastValueGoes()
        {
            var d = new MultiDictionary<string, int>();
            d.AddValue("a", 1);
            d.AddValues("a", new[] { 2, 3 });
            // A key set to null still accepts AddValue, which then holds just 4.
            d["b"] = null;
            d.AddValue("b", 4);
            Assert.Equal(new[] { 1, 2, 3 }, d["a"]);
            Assert.Equal(new[] { 4 }, d["b"]);

            // RemoveAllValue removes 2 and 3 and returns true because something was removed.
            Assert.True(d.RemoveAllValue("a", v => v > 1));
            // Removing 1, the last value, also removes the key "a".
            Assert.True(d.RemoveValue("a", 1));
            Assert.False(d.ContainsKey("a"));
            Assert.False(d.RemoveValue("a", 1));
            // An unknown key returns false instead of throwing.
            Assert.False(d.RemoveAllValue("missing", v => true));
        }

        [Fact]
        public void StringAndNumberHelpers()
        {
            Assert.Equal("Kitchen", GeneralStringHelpers.UppercaseFirst("kitchen"));
            // A null input gives an empty string rather than null or an exception.
            Assert.Equal(string.Empty, GeneralStringHelpers.UppercaseFirst(null));
            Assert.Equal("Zolc", "Żółć".RemoveDiacritics());
            Assert.Equal(string.Empty, ((string)null).RemoveDiacritics());

            // Round gives the nearest multiple of the step: 7.3 / 0.5 = 14.6 rounds to 15, which
            // gives 7.5.
            Assert.Equal(7.5, 7.3.Round(0.5));
            // A tie goes to the even multiple: 2.5 / 1 = 2.5 gives 2, 25 / 10 = 2.5 gives 20, and
            // 35 / 10 = 3.5 gives 40.
            Assert.Equal(2.0, 2.5.Round(1.0));
            Assert.Equal(20, 25.Round(10));
            Assert.Equal(40, 35.Round(10));
            // An int with a fractional step gives 7 / 2.5 = 2.8, which rounds to 3, so 7.5.
            Assert.Equal(7.5, 7.Round(2.5));
            Assert.Equal(100, 149.9.Round(100));
        }

        [Fact]
        public void XmlFilesAreListedFromSubfoldersFirst()
        {
            string root = Path.Combine(Path.GetTempPath(), "xmlfiles" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "Sub"));
            File.WriteAllText(Path.Combine(root, "Top.xml"), "<a/>");
            File.WriteAllText(Path.Combine(root, "Sub", "Inner.xml"), "<a/>");
            File.WriteAllText(Path.Combine(root, "Note.txt"), "x");
            try
            {
                var files = XmlFilesProvider.GetXmlFiles(root).Select(Path.GetFileName).ToList();
                // Only .xml files are listed, so Note.txt is left out. Inner.xml from Sub comes
                // before Top.xml from the root.
                Assert.Equal(new[] { "Inner.xml", "Top.xml" }, files);
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
