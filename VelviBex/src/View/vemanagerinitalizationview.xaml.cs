/*
 * A ribbon window that runs a supplied work delegate, handing it this window as the progress
 * context plus the UI dispatcher, and shows the reported progress on a bar. The work runs either
 * on the constructing thread or on a new thread, and the window refuses to close while it is
 * marked as working. Finish clears that mark and queues the close.
 */
using System;
using System.Threading;
using System.Windows.Threading;
using Divelements.SandRibbon;
using VelviBex.Model;

namespace VelviBex.View
{
    public partial class VEManagerInitalizationView : RibbonWindow, IProgressContext
    {
        private readonly Dispatcher iUIDispatcher;
        private readonly ProgressWorkerDelegate iWorkDelegate;


        public VEManagerInitalizationView()
            : this(null)
        {

        }


        public VEManagerInitalizationView(ProgressWorkerDelegate workDelegate)
            : this(workDelegate, false)
        {

        }

        public VEManagerInitalizationView(ProgressWorkerDelegate workDelegate, bool startInBackground)
        {
            iWorkDelegate = workDelegate;
            // Taken from the constructing thread so that a background worker still receives the UI
            // thread's dispatcher.
            iUIDispatcher = Dispatcher.FromThread(Thread.CurrentThread);
            InitializeComponent();
            Ribbon.SetColorScheme(this, RibbonColorScheme.Aero);
            
            // With a null delegate nothing runs and Working stays false, so the window can be
            // closed freely.
            if (workDelegate != null)
                if (startInBackground)
                    new Thread(StartWork).Start();
                else
                    StartWork();
        }


        public void UpdateProgress(double progress)
        {
            // ReSharper disable RedundantDelegateCreation
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback((object a) => progressBarMain.Value = progress), null);
            // ReSharper restore RedundantDelegateCreation
        }


        public void SetMaximum(double max)
        {
            // Not marshalled like UpdateProgress, so call it from the UI thread.
            progressBarMain.Maximum = max;
        }


        public void UpdateStatus(string status)
        {
        }


        public void Finish()
        {
            // Cleared before Close is queued so the Closing handler lets the close through.
            Working = false;
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback((object a) => Close()), null);
        }


        public bool Canceled => throw new Exception("The method or operation is not implemented.");


        /// <summary>
        /// Volatile because a worker thread writes it and the Closing handler reads it on the UI
        /// thread.
        /// </summary>
        volatile bool isWorking;


        public bool Working
        {
            get
            {
                return isWorking;
            }
            set
            {
                isWorking = value;
            }
        }


        void StartWork()
        {
            // Set before the delegate runs so the window cannot be closed mid-work.
            Working = true;
            iWorkDelegate(this, iUIDispatcher);
        }

        private void RibbonWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (Working)
                e.Cancel = true;
        }
    }
}
