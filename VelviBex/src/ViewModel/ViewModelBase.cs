using System;
using System.Windows.Threading;
using VelviBex.CommonData;
using VelviBex.Mediator;

namespace VelviBex.ViewModel
{
    /// <summary>
    /// Base for every view model.
    /// </summary>
    public abstract class ViewModelBase : NotificationObject, IDisposable, IColleague
    {
        #region Fields

        private string _displayName;
        private ViewModelBase _parentViewModel;
        private Dispatcher _guiDispatcher;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        protected ViewModelBase()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="guiDispatcher">the GUI dispatcher</param>
        protected ViewModelBase(Dispatcher guiDispatcher)
        {
            // A view model built this way always has a dispatcher; the parameterless constructor
            // leaves GUIDispatcher null until a derived class sets it.
            if (guiDispatcher == null)
                throw new ArgumentNullException("guiDispatcher");
            GUIDispatcher = guiDispatcher;
        }
        #endregion

        /// <summary>
        /// Dispose will be called when the view model is no longer needed e.g.
        /// when the ViewModel is being remove from memory. Make sure all resources 
        /// e.g. timers or BackgroundWorker's or any unmanaged code will be disposed as well.
        /// </summary>
        public void Dispose()
        {
            // Dispose only forwards to OnDispose, so derived classes release timers, workers and
            // other resources there; the base class holds nothing that needs releasing.
            OnDispose();
        }

        /// <summary>
        /// OnDispose should be overridden by deriving classes to release any resources allocated.
        /// </summary>
        protected virtual void OnDispose()
        {
        }

        #region Public Properties

        /// <summary>
        /// Name of the View Model in a displayable manner.
        /// </summary>
        public virtual string DisplayName
        {
            get { return _displayName; }
            protected set { _displayName = value; }
        }

        /// <summary>
        /// The parent view model of this view model.
        /// </summary>
        public ViewModelBase ParentViewModel
        {
            get { return _parentViewModel; }
            set { _parentViewModel = value; }
        }
        #endregion



        #region IColleague implementation

        /// <summary>
        /// Broadcast messages arrive here through the mediator; the base ignores them, so only
        /// overriding view models react to a message.
        /// </summary>
        public virtual void MessageNotification(string message, object args)
        {
        }

        /// <summary>
        /// Derived classes use this to marshal work onto the UI thread; it may be null when the
        /// parameterless constructor was used.
        /// </summary>
        protected Dispatcher GUIDispatcher
        {
            get { return _guiDispatcher; }
            set { _guiDispatcher = value; }
        }

        #endregion
    }
}
