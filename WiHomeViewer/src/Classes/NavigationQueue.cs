using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace WiHomeViewer.Classes
{
    /// <summary>
    /// Handler of NavigationQueue.NewNavigationRequest
    /// </summary>
    public delegate void NewNavigationRequestHandler();

    /// <summary>
    /// Queue of the requests VelviBex writes into the pipe file (%TEMP%\WiHomeViewer.pipe). The file
    /// is read when the queue starts and whenever it is written again, then deleted, so that each
    /// request is taken once.
    /// </summary>
    public class NavigationQueue
    {
        private readonly string pipeFile;
        private readonly Queue<NavigationRequest> requests = new Queue<NavigationRequest>();
        private readonly object sync = new object();
        private FileSystemWatcher watcher;

        /// <summary>
        /// Raised, possibly off the UI thread, after a request has been queued
        /// </summary>
        public event NewNavigationRequestHandler NewNavigationRequest;

        /// <summary>
        /// Queue on the pipe file in the temp folder
        /// </summary>
        public NavigationQueue()
            : this(Path.Combine(Path.GetTempPath(), "WiHomeViewer.pipe"))
        {
        }

        /// <summary>
        /// Queue on the given pipe file
        /// </summary>
        public NavigationQueue(string pipeFile)
        {
            this.pipeFile = pipeFile;
        }

        /// <summary>
        /// Takes a request already waiting in the pipe file and watches the file for new ones
        /// </summary>
        public void Initialize()
        {
            watcher = new FileSystemWatcher(Path.GetDirectoryName(pipeFile), Path.GetFileName(pipeFile));
            watcher.Created += new FileSystemEventHandler(watcher_Changed);
            watcher.Changed += new FileSystemEventHandler(watcher_Changed);
            watcher.EnableRaisingEvents = true;
            ReadPipe();
        }

        /// <summary>
        /// Removes and returns the oldest request, or null when the queue is empty
        /// </summary>
        public NavigationRequest GetNextRequest()
        {
            lock (sync)
            {
                return requests.Count > 0 ? requests.Dequeue() : null;
            }
        }

        /// <summary>
        /// Returns the oldest request without removing it, or null when the queue is empty
        /// </summary>
        public NavigationRequest PeekNextRequest()
        {
            lock (sync)
            {
                return requests.Count > 0 ? requests.Peek() : null;
            }
        }

        private void watcher_Changed(object sender, FileSystemEventArgs e)
        {
            ReadPipe();
        }

        /// <summary>
        /// Reads and deletes the pipe file. While VelviBex is still writing it the file is locked
        /// or empty: a locked file is tried again shortly, an empty one is left for the next change.
        /// </summary>
        private void ReadPipe()
        {
            string content = null;
            lock (sync)
            {
                for (int attempt = 0; attempt < 10 && content == null; attempt++)
                {
                    try
                    {
                        if (!File.Exists(pipeFile))
                            return;
                        content = File.ReadAllText(pipeFile);
                        if (content.Trim() == "")
                            return;
                        File.Delete(pipeFile);
                    }
                    catch (IOException)
                    {
                        content = null;
                        Thread.Sleep(50);
                    }
                }
                if (content == null)
                    return;
                requests.Enqueue(new NavigationRequest(content));
            }

            if (NewNavigationRequest != null)
                NewNavigationRequest();
        }
    }
}
