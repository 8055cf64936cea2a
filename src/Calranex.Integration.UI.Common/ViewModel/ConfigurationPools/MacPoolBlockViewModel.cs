using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

using Calranex.Imc;
using Calranex.Integration.Types;
using Calranex.Integration.Common;
using Calranex.Integration.UI.Common.Command;
using Calranex.Integration.UI.Common.Properties;
using Calranex.Integration.UI.Common.View.ConfigurationPools;

namespace Calranex.Integration.UI.Common.ViewModel.ConfigurationPools
{
    /// <summary>
    /// Backs the dialog that creates one MAC address block for the pool editor. The user enters a
    /// start address (From) and a count (Size); validation through IDataErrorInfo checks the
    /// address format, keeps Size within 1 to 1000 and rejects any overlap with the blocks already
    /// in the pool list passed to the constructor. Saving marks IsSaveCLick, and when the input is
    /// valid it computes To as From plus Size minus one before closing. The caller then reads the
    /// finished block with GetMacBlock. The view must set CloseButtonHandler before Save or Cancel
    /// runs.
    /// </summary>
    public class MacPoolBlockViewModel : NotifyPropertyChanged, IDataErrorInfo
    {
        private CommonPoolBlock _selectedMacBlock;
        /// <summary>
        /// The block being built; every property reads and writes it, and GetMacBlock hands out
        /// this same instance.
        /// </summary>
        private CommonPoolBlock newMacBlock;
        public delegate void CloseButtonHandlerDelegate ();
        public CloseButtonHandlerDelegate CloseButtonHandler;

        /// <summary>
        /// The existing blocks of the pool being edited; validation compares the new range against
        /// these but never adds to them.
        /// </summary>
        private ObservableCollection<CommonPoolBlock> _blockList;

        public MacPoolBlockViewModel (ObservableCollection<CommonPoolBlock> blockList)
        {
            _blockList = blockList;
            newMacBlock = new CommonPoolBlock ();
            // Defaults are assigned through the setters so change notifications fire and the first
            // validation runs against a complete block.
            From = "00:25:B5:00:00:00";
            Size = "1";

        }
        public MacPoolBlockViewModel (CommonPoolBlock SelectedBlock, ObservableCollection<CommonPoolBlock> blockList)
        {
            _blockList = blockList;
            _selectedMacBlock = SelectedBlock;
            newMacBlock = new CommonPoolBlock ();
            From = "00:25:B5:00:00:00";
            Size = "1";

        }


        #region Public Properties

        public string PoolHeader
        {
            get
            {
                return Resources.Createmacpoolblock;
            }
        }


        public string From
        {
            get
            {
                return newMacBlock.From;
            }
            set
            {
                newMacBlock.From = value;
                OnPropertyChanged ("From");
                // Size is re-announced because its validation depends on From through the overlap
                // check, so changing the start address can turn the Size field valid or invalid.
                OnPropertyChanged ("Size");

            }
        }


        public string Size
        {
            get
            {
                return newMacBlock.Size;
            }
            set
            {
                newMacBlock.Size = value;
                OnPropertyChanged ("Size");

            }
        }

        public string To
        {
            get
            {
                return newMacBlock.To;
            }
            set
            {
                // No change notification is raised; To is only filled in by SaveBlock when the
                // dialog is saved.
                newMacBlock.To = value;
            }
        }

        public ObservableCollection<CommonPoolBlock> BlockList
        {
            get
            {
                return _blockList;
            }
            set
            {
                _blockList = value;
                OnPropertyChanged ("BlockList");
            }
        }
        #endregion

        #region Validation

        /// <summary>
        /// Returns an error message indicating what is wrong with this object.
        /// </summary>
        public string Error
        {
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
        /// Checks whether there are any errors in any of the MAC block properties.
        /// </summary>
        public bool IsValid
        {
            get
            {
                // IsValid stops at the first property that reports an error, checking From first
                // and then Size.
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
        /// Checks whether an error is present in any of the MAC block properties.
        /// </summary>
        /// <returns>A string that Contains the Error Message</returns>
        private string GetValidationError (String propertyName)
        {
            // Property names outside From and Size report no error, which is what IDataErrorInfo
            // expects for unvalidated fields.
            if (Array.IndexOf (ValidatedProperties, propertyName) < 0)
                return null;

            string error = null;
            switch (propertyName)
            {
                case "From":
                    // Checks run in order and stop at the first failure: empty, then format
                    // against the adaptor MAC restriction, then whether the address already falls
                    // inside an existing block.
                    if (string.IsNullOrEmpty (From))
                        error = string.Format (Resources.CannotBeEmpty, propertyName);
                    else if (!Utilities.ValidatePropertyValue (Calranex.Imc.AdaptorHostEthIf.MacMeta.Restriction, From, out error))
                        error = "Not a valid value.";
                    else if (itemAlreadyExistsinPool (From))
                        error = "From Mac Address already exists in current pool.";
                    break;

                case "Size":
                    int size;
                    if (string.IsNullOrEmpty (Size))
                        error = string.Format (Resources.CannotBeEmpty, propertyName);
                    else
                    {
                        // A non-numeric Size such as "abc" fails here before any range or overlap
                        // check.
                        if (!int.TryParse (Size, out size))
                            error = "Not a valid value.";
                        else
                        {
                            if (size <= 0 || size > 1000)
                                error = "Value out of range. Value must be between 1-1000.";
                            // This check runs even after the range error is set and replaces that
                            // message when it matches. Example: an existing block spanning numeric
                            // values 100 to 109 and a new From of 105 with size 10 give the range
                            // 105 to 114, which overlaps because 105 <= 109 and 114 >= 100.
                            if (rangeOverlapsPool (Utilities.ConvertMacWwnWwpValueToLong (From), Utilities.ConvertMacWwnWwpValueToLong (From) + size - 1))
                                error = "Mac Addresses already exists in current pool.";
                        }
                    }
                    break;
            }

            return error;
        }

        /// <summary>
        /// Inclusive test: an address equal to a block's From or its To counts as already present.
        /// </summary>
        private bool itemAlreadyExistsinPool (string Mac)
        {
            bool ret = false;
            long macAdress = Utilities.ConvertMacWwnWwpValueToLong (Mac);
            foreach (CommonPoolBlock block in BlockList)
            {
                long from = Utilities.ConvertMacWwnWwpValueToLong (block.From);
                long to = Utilities.ConvertMacWwnWwpValueToLong (block.To);
                if (macAdress >= from && macAdress <= to)
                {
                    ret = true;
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Standard closed-interval overlap test: two ranges intersect exactly when each starts no
        /// later than the other ends.
        /// </summary>
        private bool rangeOverlapsPool (long start, long end)
        {
            foreach (CommonPoolBlock block in BlockList)
            {
                if (start <= Utilities.ConvertMacWwnWwpValueToLong (block.To) && end >= Utilities.ConvertMacWwnWwpValueToLong (block.From))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Used as the save command's can-execute predicate, so the Save button stays disabled
        /// while any field has an error.
        /// </summary>
        private bool CanSaveProperties (object obj)
        {
            return IsValid;
        }

        #endregion

        #region Command Properties

        private ICommand _saveCommand;
        /// <summary>
        /// The save command contains the reference to method which will save a MAC block
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    // Unlike Cancel, Save is a RelayCommand so its enabled state tracks
                    // CanSaveProperties.
                    _saveCommand = new RelayCommand<object> (SaveBlock, CanSaveProperties);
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

        public void SaveBlock (Object Parameter)
        {
            // Set before validation so the parent can tell a save attempt from a cancel or a
            // window close after the dialog returns.
            IsSaveCLick = true;
            if (IsValid)
            {
                int size;
                // Example: From converted to n with Size "1" gives To equal to From; Size "16"
                // gives To as n + 15.
                if (int.TryParse (Size, out size))
                {
                    To = Utilities.ConvertLongToMacWwnWwpValue (Utilities.ConvertMacWwnWwpValueToLong (From) + size - 1, ConfigurationPoolType.MacPool);
                }
                // The window closes only when the block is valid; an invalid save leaves the
                // dialog open.
                CloseButtonHandler ();
            }
        }

        /// <summary>
        /// The parent requires this flag and IsValid together before adding the block.
        /// </summary>
        public bool IsSaveCLick { get; set; }

        public void CloseBlock ()
        {
            CloseButtonHandler ();
        }
        #endregion Command Properties

        #region Methods

        /// <summary>
        /// Returns the live block object, so later edits to this view model would show up in the
        /// pool that holds it.
        /// </summary>
        public CommonPoolBlock GetMacBlock ()
        {
            return newMacBlock;
        }
        #endregion Methods
    }
}
