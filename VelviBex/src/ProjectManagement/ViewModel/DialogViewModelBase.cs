/*
 * Base view model for dialogs: the view binds CloseCommand, whose bool parameter becomes the
 * dialog result unless a subclass overrides Close or CanClose to decide otherwise. DialogResult
 * raises a change notification only when its value actually changes.
 */
using System;
using System.Windows.Input;
using VelviBex.Command;
using VelviBex.Model;

using VelviBex.CommonData;

namespace VelviBex.ProjectManagement.ViewModel
{
    public abstract class DialogViewModelBase : NotificationObject
    {
        #region Properties

        #region DialogResult

        private Nullable<bool> _dialogResult = null;

        public Nullable<bool> DialogResult
        {
            get { return _dialogResult; }
            set
            {
                if (_dialogResult != value)
                {
                    _dialogResult = value;
                    this.OnPropertyChanged("DialogResult");
                }
            }
        }

        #endregion

        private ICommand _closeCommand;
        public ICommand CloseCommand
        {
            get
            {
                // The command is built once on first access and reused, so bindings all share one
                // instance.
                return _closeCommand ??
                    (_closeCommand = new RelayCommand<bool>(
                        p => this.Close(p),
                        p => this.CanClose(p)));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Subclasses may ignore param and set DialogResult from their own state.
        /// </summary>
        protected virtual void Close(bool param)
        {
            this.DialogResult = param;
        }

        protected virtual bool CanClose(bool param)
        {
            return true;
        }

        #endregion
    }
}
