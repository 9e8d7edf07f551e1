/*
 * Checks how WiHomeViewer turns the text read from its pipe file into a NavigationRequest, and how
 * NavigationQueue takes requests from that file. A relative path below the program folder or below
 * the library resources becomes a Help request with a file URI. An address with lang and password
 * becomes a MobilePanel request over http with the password taken out. Other text is not a valid
 * request. The queue test writes the pipe file before and after Initialize and checks that each
 * request is handed out once.
 */
namespace VelviBex.Tests.WiHomeViewer
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Xml.Linq;
    using global::HEL;
    using global::Utils.IO;
    using global::WELLERO.Helpers;
    using global::WiHomeViewer.Classes;
    using Xunit;

    /// <summary>
    /// The requests VelviBex writes into WiHomeViewer.pipe, as the viewer reads and parses them.
    /// </summary>
    public class NavigationTests
    {
        [Fact]
        public void HelpRequestBecomesAFileUriBelowTheProgramFolder()
        {
            string dir = AppContext.BaseDirectory;
            // The lang value uses an underscore; Culture reads it as de-DE, while CompleteUri
            // keeps the query exactly as it was given.
            NavigationRequest req = new NavigationRequest("Help\\index.html?lang=de_DE", dir);

            Assert.True(req.IsValid());
            Assert.Equal(RequestType.Help, req.RequestType);
            Assert.Equal("de-DE", req.Culture.Name);
            Assert.Null(req.Password);
            Assert.StartsWith("file:///", req.CompleteUri());
            // The path is joined to the folder passed in and turned into an absolute file URI, and
            // the query is appended unchanged.
            Assert.Equal(new Uri(Path.Combine(dir, "Help", "index.html")).AbsoluteUri + "?lang=de_DE", req.CompleteUri());
            Assert.True(File.Exists(Path.Combine(dir, "Help", "index.html")));
        }

        [Fact]
        public void ElementHelpRequestOpensTheShippedPageOfEachLibraryElement()
        {
            // Each library element's page lies at protocol, then protocol.class, then class.html
            // below the resources root, where protocol is the text of the value GetProtocolValue
            // returns for the element's Protocol entry.
            foreach (ResourceDescriptor descriptor in LibraryDirectories.VectorElementsFlatListForResourcesOnly)
            {
                XElement element = ALDADEX.LibraryDirectoriesTests.LoadElement(descriptor);
                string protocol = MemCellHelper.GetProtocolValue(element.Element("Protocol").Value).ToString();
                string vClass = element.Element("Class").Value;
                string elementName = Path.Combine(protocol, Path.Combine(protocol + "." + vClass, vClass + ".html"));

                NavigationRequest req = new NavigationRequest(Path.Combine(LibraryDirectories.LibraryResourcesRootDir, elementName) + "?lang=de_DE");

                Assert.Equal(RequestType.Help, req.RequestType);
                Assert.True(File.Exists(new Uri(req.CompleteUri()).LocalPath), req.CompleteUri());
            }
        }

        [Fact]
        public void PanelRequestKeepsThePasswordWholeAndOutOfTheAddress()
        {
            // Everything after password= is the password, so the & and = inside it stay part of
            // it; the URI and ToString carry only the address.
            NavigationRequest req = new NavigationRequest("192.168.1.10?lang=de-DE&password=a&b=c");

            Assert.True(req.IsValid());
            Assert.Equal(RequestType.MobilePanel, req.RequestType);
            Assert.Equal("de-DE", req.Culture.Name);
            Assert.Equal("a&b=c", req.Password);
            Assert.Equal("http://192.168.1.10/", req.CompleteUri());
            Assert.Equal("192.168.1.10", req.ToString());
        }

        [Theory]
        [InlineData("")]
        [InlineData("http://example.com/page.html")]
        [InlineData("\\\\server\\share\\index.html")]
        public void OtherTextIsNoValidRequest(string text)
        {
            // Empty text, an http URL and a UNC path all fail IsValid, and CompleteUri then
            // returns null.
            NavigationRequest req = new NavigationRequest(text);

            Assert.False(req.IsValid());
            Assert.Null(req.CompleteUri());
        }

        [Fact]
        public void QueueTakesTheWaitingRequestAndThenEachNewOneOnce()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string pipe = Path.Combine(dir, "WiHomeViewer.pipe");
            try
            {
                // The file is written before the queue exists, so Initialize has to pick up the
                // request already waiting.
                File.WriteAllText(pipe, "Help\\index.html?lang=en_US");
                NavigationQueue queue = new NavigationQueue(pipe);
                SemaphoreSlim raised = new SemaphoreSlim(0);
                queue.NewNavigationRequest += () => raised.Release();
                queue.Initialize();

                Assert.Equal(RequestType.Help, queue.PeekNextRequest().RequestType);
                Assert.Equal(RequestType.Help, queue.GetNextRequest().RequestType);
                Assert.Null(queue.GetNextRequest());
                // Taking the request deletes the pipe file, so the next write creates it anew.
                Assert.False(File.Exists(pipe));

                File.WriteAllText(pipe, "10.0.0.2?lang=de-DE&password=x");
                // The one new write raises NewNavigationRequest twice within the timeout, yet
                // GetNextRequest below returns it only once and then null.
                Assert.True(raised.Wait(TimeSpan.FromSeconds(10)));
                Assert.True(raised.Wait(TimeSpan.FromSeconds(10)));
                Assert.Equal("10.0.0.2", queue.GetNextRequest().ToString());
                Assert.Null(queue.GetNextRequest());
            }
            finally
            {
                // Removes the temporary folder and any pipe file left in it, even when an assert
                // fails.
                Directory.Delete(dir, true);
            }
        }
    }
}
