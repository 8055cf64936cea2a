using Calranex.Integration.Types;

namespace Calranex.Integration.UI.Common.ViewModel
{
    /// <summary>
    /// Base class of the view models of a wizard's pages.
    /// </summary>
    public abstract class WizardControlViewModelBase : NotifyPropertyChanged
    {
        /// <summary>
        /// Starts empty so a bound view shows no message until a check fails.
        /// </summary>
        private string _errorMessage = string.Empty;

        #region Properties

        /// <summary>
        /// The title of the page.
        /// </summary>
        public abstract string DisplayName
        {
            get;
        }

        /// <summary>
        /// The message telling why the page cannot be left.
        /// </summary>
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                _errorMessage = value;
                OnPropertyChanged("ErrorMessage");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Tells whether the wizard may go on to the next page; sets <see cref="ErrorMessage"/> when not.
        /// </summary>
        public virtual bool IsValidToMoveNext()
        {
            // By default every move is allowed; an override that refuses should also set
            // ErrorMessage.
            return true;
        }

        /// <summary>
        /// Tells whether the wizard may go back from this page.
        /// </summary>
        public virtual bool IsValidToMoveBack()
        {
            return true;
        }

        #endregion
    }
}
