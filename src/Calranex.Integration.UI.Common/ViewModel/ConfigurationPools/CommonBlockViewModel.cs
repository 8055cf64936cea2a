using System;
using System.ComponentModel;
using System.Windows.Input;

using Calranex.Integration.Types;
using Calranex.Integration.Common;
using Calranex.Integration.UI.Common.Command;

namespace Calranex.Integration.UI.Common.ViewModel.ConfigurationPools
{
    /// <summary>
    /// Wraps one pool block for an editing window. The setters write straight into the wrapped
    /// block, so edits apply even if the window is cancelled.
    /// </summary>
    public class CommonBlockViewModel : NotifyPropertyChanged, IDataErrorInfo
    {
        #region Data
        private CommonPoolBlock newPoolBlock;

        public delegate void CloseButtonHandlerDelegate ();
        public CloseButtonHandlerDelegate CloseButtonHandler;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructs a new CommonBlockViewModel with a new <see cref="IpPoolBlock"/> as its data.
        /// </summary>
        public CommonBlockViewModel ()
        {
            newPoolBlock = new IpPoolBlock ();
        }

        /// <summary>
        /// A null block makes every property access throw.
        /// </summary>
        public CommonBlockViewModel (CommonPoolBlock poolBlock)
        {
            newPoolBlock = poolBlock;
        }

        #endregion

        #region Public Properties

        public string From
        {
            get
            {
                return newPoolBlock.From;
            }
            set
            {
                newPoolBlock.From = value;
                OnPropertyChanged ("From");
            }
        }


        public string Size
        {
            get
            {
                return newPoolBlock.Size;
            }
            set
            {
                newPoolBlock.Size = value;
                OnPropertyChanged ("Size");
            }
        }

        #endregion

        #region Validation

        /// <summary>
        /// Returns an error message indicating what is wrong with this object.
        /// </summary>
        public string Error
        {
            // No object-level error is reported; validation is done per property through the
            // indexer.
            get { return null; }
        }

        /// <summary>
        /// Returns error message if there are any errors in any of the properties we've validated.
        /// </summary>
        public string this [string propertyName]
        {
            get { return GetValidationError (propertyName); }
        }

        /// <summary>
        /// Checks whether there are any errors in any of the block properties.
        /// </summary>
        public bool IsValid
        {
            get
            {
                // Uses the same checks as the indexer, so IsValid is false exactly when the view
                // shows at least one property error.
                foreach (string property in ValidatedProperties)
                    if (GetValidationError (property) != null)
                        return false;
                return true;
            }
        }

        static readonly string[] ValidatedProperties = 
		{
            "From",
            "Size"
        };


        /// <summary>
        /// Checks whether an error is present in any of the block properties.
        /// </summary>
        /// <returns>A string that Contains the Error Message</returns>
        private string GetValidationError (String propertyName)
        {
            // Property names outside ValidatedProperties are reported as valid.
            if (Array.IndexOf (ValidatedProperties, propertyName) < 0)
                return null;

            string error = null;

            switch (propertyName)
            {

                case "From":
                    if (string.IsNullOrEmpty (From))
                        error = string.Format (Properties.Resources.CannotBeEmpty, propertyName);
                    break;

                case "Size":
                    if (string.IsNullOrEmpty (Size))
                        error = string.Format (Properties.Resources.CannotBeEmpty, propertyName);
                    break;
            }

            return error;
        }

        #endregion


        #region Command Properties

        private ICommand _saveCommand;
        /// <summary>
        /// The save command contains the reference to method which will save a block
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new CustomCommand (SaveBlock, true);
                }
                return _saveCommand;
            }
        }

        private ICommand _cancelCommand;
        /// <summary>
        /// The cancel command contains the reference to method which will close the block window
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    _cancelCommand = new CustomCommand (CloseBlock, true);
                }
                return _cancelCommand;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// An invalid block leaves the window open without any message; the bound fields already
        /// show their errors.
        /// </summary>
        public void SaveBlock ()
        {
            if (IsValid)
            {
                CloseButtonHandler ();
            }
        }

        /// <summary>
        /// This does not undo edits, because they were already written to the block.
        /// </summary>
        public void CloseBlock ()
        {
            CloseButtonHandler ();
        }

        /// <summary>
        /// Returns the same instance the view model edited, not a copy.
        /// </summary>
        public CommonPoolBlock GetBlock ()
        {
            return newPoolBlock;
        }

        #endregion Methods
    }
}
