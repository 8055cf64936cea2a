using System.Collections.ObjectModel;
using System.Windows.Input;

using Calranex.Integration.Types;
using Calranex.Integration.UI.Common.Command;

namespace Calranex.Integration.UI.Common.ViewModel
{
    /// <summary>
    /// View model of a wizard window: its pages, the page shown, and the Back, Next, Finish and Cancel buttons.
    /// The window shows <see cref="CurrentPage"/> through a view of its <see cref="CompleteStep.ViewType"/>.
    /// </summary>
    public class WizardContainerViewModel : NotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Both Finish and Cancel call this; it must be set before either command runs, or the call
        /// throws NullReferenceException.
        /// </summary>
        public delegate void CloseButtonHandlerDelegate();
        public CloseButtonHandlerDelegate CloseButtonHandler;

        private ReadOnlyCollection<CompleteStep> _pages;
        private CompleteStep _currentPage;
        private string _finishButtonContent = "Finish";
        private string _finishButtonToolTip = string.Empty;
        private bool _enableBackButton;
        private bool _enableFinishButton;
        private ICommand _moveNextCommand;
        private ICommand _movePreviousCommand;
        private ICommand _finishCommand;
        private ICommand _cancelCommand;

        #endregion

        #region Properties

        /// <summary>
        /// The pages of the wizard, in their order; setting them shows the first.
        /// </summary>
        public ReadOnlyCollection<CompleteStep> Pages
        {
            get { return _pages; }
            set
            {
                _pages = value;
                OnPropertyChanged("Pages");
                // Setting Pages always returns to the first page, or to null when the list is null
                // or empty; EnableBackButton is not reset here.
                CurrentPage = (_pages != null && _pages.Count > 0) ? _pages[0] : null;
            }
        }

        /// <summary>
        /// The page shown.
        /// </summary>
        public CompleteStep CurrentPage
        {
            get { return _currentPage; }
            private set
            {
                _currentPage = value;
                OnPropertyChanged("CurrentPage");
                // IsOnLastPage is computed from CurrentPage, so its change is raised with every
                // page change.
                OnPropertyChanged("IsOnLastPage");
            }
        }

        /// <summary>
        /// True when the page shown is the last one.
        /// </summary>
        public bool IsOnLastPage
        {
            // The page is compared by reference with the last entry; false when there are no
            // pages.
            get { return _pages != null && _pages.Count > 0 && _currentPage == _pages[_pages.Count - 1]; }
        }

        /// <summary>
        /// True when the page shown lets the wizard go on.
        /// </summary>
        public bool CanMoveToNextPage
        {
            // This runs the page's own check, which may set its ErrorMessage as a side effect.
            get { return CurrentPage != null && CurrentPage.ViewModel.IsValidToMoveNext(); }
        }

        public string FinishButtonContent
        {
            get { return _finishButtonContent; }
            set
            {
                _finishButtonContent = value;
                OnPropertyChanged("FinishButtonContent");
            }
        }

        public string FinishButtonToolTip
        {
            get { return _finishButtonToolTip; }
            set
            {
                _finishButtonToolTip = value;
                OnPropertyChanged("FinishButtonToolTip");
            }
        }

        public bool EnableBackButton
        {
            get { return _enableBackButton; }
            set
            {
                _enableBackButton = value;
                OnPropertyChanged("EnableBackButton");
            }
        }

        public bool EnableFinishButton
        {
            get { return _enableFinishButton; }
            set
            {
                _enableFinishButton = value;
                OnPropertyChanged("EnableFinishButton");
            }
        }

        #endregion

        #region Commands

        public ICommand MoveNextCommand
        {
            get
            {
                if (_moveNextCommand == null)
                {
                    // Created on first read and then reused, so every binding gets the same
                    // command instance.
                    _moveNextCommand = new CustomCommand(MoveToNextPage, true);
                }
                return _moveNextCommand;
            }
        }

        public ICommand MovePreviousCommand
        {
            get
            {
                if (_movePreviousCommand == null)
                {
                    _movePreviousCommand = new CustomCommand(MoveToPreviousPage, true);
                }
                return _movePreviousCommand;
            }
        }

        public ICommand FinishCommand
        {
            get
            {
                if (_finishCommand == null)
                {
                    _finishCommand = new CustomCommand(FinishAction, true);
                }
                return _finishCommand;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    _cancelCommand = new CustomCommand(CancelAction, true);
                }
                return _cancelCommand;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows the next page. Subclasses check <see cref="CanMoveToNextPage"/> first.
        /// </summary>
        protected virtual void MoveToNextPage()
        {
            // This base version does no validation. IndexOf gives -1 when CurrentPage is not in
            // Pages, which moves to the first page; a null Pages throws.
            int index = _pages.IndexOf(CurrentPage);
            if (index + 1 < _pages.Count)
            {
                CurrentPage = _pages[index + 1];
                // Every page after the first can go back.
                EnableBackButton = true;
            }
        }

        /// <summary>
        /// Shows the previous page when the page shown allows it.
        /// </summary>
        protected virtual void MoveToPreviousPage()
        {
            int index = _pages.IndexOf(CurrentPage);
            // The page shown can refuse to be left backwards; on the first page nothing happens.
            if (index > 0 && CurrentPage.ViewModel.IsValidToMoveBack())
            {
                CurrentPage = _pages[index - 1];
                // Back stays on unless the new page is the first: from index 2 to 1 it stays on,
                // from 1 to 0 it goes off.
                EnableBackButton = index - 1 > 0;
            }
        }

        /// <summary>
        /// Ends the wizard: closes the window.
        /// </summary>
        protected virtual void FinishAction()
        {
            // Here Finish does the same as Cancel; an override can do its work before closing.
            CloseButtonHandler();
        }

        /// <summary>
        /// Closes the window without finishing.
        /// </summary>
        protected virtual void CancelAction()
        {
            CloseButtonHandler();
        }

        #endregion
    }
}
