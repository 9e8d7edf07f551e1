namespace VelviBex.ViewModel.Dialogs
{
    using System.Windows.Input;

    using VelviBex.Command;
    using VelviBex.View.Dialogs;

    /// <summary>
    /// Selects a new grid config for the MobileController
    /// </summary>
    public class MobileGridConfigViewModel : ViewModelBase
    {
        #region Private Fields

        /// <summary>
        /// The users decision
        /// </summary>
        private MessageBoxResult result;

        /// <summary>
        /// The description for an item
        /// </summary>
        private string description;

        /// <summary>
        /// The ok button command
        /// </summary>
        private ICommand okButtonCommand;

        /// <summary>
        /// The cancel command
        /// </summary>
        public ICommand cancelButtonCommand;

        /// <summary>
        /// Number of columns for a tab
        /// </summary>
        private int columnCount;

        /// <summary>
        /// Number of rows for a tab
        /// </summary>
        private int rowCount;

        /// <summary>
        /// Static, so the count is shared by every dialog instance rather than reset for each one.
        /// It counts panel names handed out so far.
        /// </summary>
        private static int counter = 0;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MobileGridConfigViewModel"/> class.
        /// </summary>
        public MobileGridConfigViewModel()
        {
            // Raised before the name is built, so the first dialog formats its name with 1, the
            // second with 2, and so on.
            counter++;
            // Every new panel starts as a one-by-one grid.
            this.RowCount = 1;
            this.ColumnCount = 1;
            this.Description = string.Format(ViewModel_Res.Panel, counter);
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Gets the cancel button command.
        /// </summary>
        public ICommand CancelButtonCommand
        {
            get
            {
                return this.cancelButtonCommand ?? (this.cancelButtonCommand = new RelayCommand(this.ExcuteCancelButtonCommand));
            }
        }

        /// <summary>
        /// Gets or sets the column count.
        /// </summary>
        /// <value>
        /// The column count.
        /// </value>
        public int ColumnCount
        {
            get
            {
                return this.columnCount;
            }

            set
            {
                this.columnCount = value;
                this.OnPropertyChanged("ColumnCount");
            }


        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description
        {
            get
            {
                return this.description;
            }

            set
            {
                this.description = value;
                this.OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Gets the ok button command.
        /// </summary>
        /// <value>
        /// The ok button command.
        /// </value>
        public ICommand OkButtonCommand
        {
            get
            {
                // Built on first access and then cached, so every binding shares one command. It
                // takes a string parameter, which its can-execute check looks at.
                return this.okButtonCommand ?? (this.okButtonCommand = new RelayCommand<string>(this.ExecuteOkButtonCommand, this.CanExecuteOkButtonCommand));
            }
        }

        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        public MessageBoxResult Result
        {
            get
            {
                return this.result;
            }

            set
            {
                this.result = value;
                this.OnPropertyChanged("Result");
            }
        }

        /// <summary>
        /// Gets or sets the row count.
        /// </summary>
        /// <value>
        /// The row count.
        /// </value>
        public int RowCount
        {
            get
            {
                return this.rowCount;
            }

            set
            {
                this.rowCount = value;
                this.OnPropertyChanged("RowCount");
            }


        }
        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// Determines whether this instance can execute ok button command.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if this instance can execute ok button command; otherwise, <c>false</c>.
        /// </returns>
        private bool CanExecuteOkButtonCommand(string parameter)
        {
            // OK stays disabled while the command parameter is null, empty or only whitespace.
            return !string.IsNullOrWhiteSpace(parameter);
        }

        /// <summary>
        /// Excutes the cancel button command.
        /// </summary>
        private void ExcuteCancelButtonCommand()
        {
            // Cancelling gives back the number the constructor took, so the next dialog opened
            // gets that same number again. Each cancel lowers the shared count by one. OK does not
            // lower it, so a confirmed panel keeps its number.
            counter--;
            this.Result = MessageBoxResult.Cancel;
        }

        /// <summary>
        /// Executes the ok button command.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void ExecuteOkButtonCommand(string parameter)
        {
            // Only the result is set here. Rows, columns and name are read from the properties by
            // whoever opened the dialog. Until either button runs, Result keeps its default value.
            this.Result = MessageBoxResult.OK;
        }
        #endregion Private Methods
    }
}
