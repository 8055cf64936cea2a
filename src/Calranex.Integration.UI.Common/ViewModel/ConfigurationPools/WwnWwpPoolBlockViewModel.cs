/*
 * Backs a dialog that defines a new block of WWNN or WWPN addresses for a configuration pool,
 * given as a start address and a count. From, Size and To read and write straight through to a
 * private CommonPoolBlock, which GetWwnWwpBlock hands back after the dialog closes. Validation
 * through IDataErrorInfo rejects empty or malformed input, sizes outside 1 to 1000, and ranges
 * that overlap blocks already in BlockList. SaveCommand is enabled only while both validated
 * fields pass; saving computes To from From and Size and then calls CloseButtonHandler, which the
 * host must assign beforehand.
 */
using Calranex.Integration.Common;
using Calranex.Integration.Types;
using Calranex.Integration.UI.Common.Command;
using Calranex.Integration.UI.Common.Properties;
using static Calranex.Imc.AdaptorHostFcIf;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace Calranex.Integration.UI.Common.ViewModel.ConfigurationPools
{
    public class WwnWwpPoolBlockViewModel : NotifyPropertyChanged, IDataErrorInfo
    {
        #region Private Members
        private CommonPoolBlock _selectedPoolBlock;
        /// <summary>
        /// Working copy that the bound properties edit; each constructor creates a fresh one, so
        /// the dialog's edits land in this new block and not in an entry of BlockList.
        /// </summary>
        private CommonPoolBlock newPoolBlock;
        private ICommand _saveCommand;
        private ICommand _cancelCommand;
        public CloseButtonHandlerDelegate CloseButtonHandler;
        /// <summary>
        /// Selects the WWNN or WWPN wording, the restriction rules and the address formatting used
        /// during validation and saving.
        /// </summary>
        private ConfigurationPoolType _pooltype;
        /// <summary>
        /// Existing blocks of the pool; every overlap check scans this collection, so it must be
        /// set and each entry's From and To must convert to numbers.
        /// </summary>
        private ObservableCollection<CommonPoolBlock> _blockList;
        #endregion
        #region Constructors
        public WwnWwpPoolBlockViewModel(ConfigurationPoolType pooltype, ObservableCollection<CommonPoolBlock> blockList)
        {
            _blockList = blockList;
            newPoolBlock = new CommonPoolBlock();
            _pooltype = pooltype;
            // Goes through the property setters, so the default start address and the size of 1
            // both raise change notifications as they are stored.
            this.From = "20:00:00:25:B5:00:00:00";
            this.Size = "1";
        }

        public WwnWwpPoolBlockViewModel(ConfigurationPoolType pooltype, CommonPoolBlock SelectedBlock, ObservableCollection<CommonPoolBlock> blockList)
        {
            _blockList = blockList;
            _pooltype = pooltype;
            _selectedPoolBlock = SelectedBlock;
            newPoolBlock = new CommonPoolBlock();
            this.From = "20:00:00:25:B5:00:00:00";
            this.Size = "1";
        }
        #endregion Constructors
        #region Public Properties
        /// <summary>
        /// Dialog title chosen by pool type; any pool type other than the two handled gets an empty
        /// header.
        /// </summary>
        public string PoolHeader
        {
            get
            {
                if (_pooltype == ConfigurationPoolType.WwnnPool)
                {
                    return Resources.CreateWWNPoolBlock;
                }
                else if (_pooltype == ConfigurationPoolType.WwpnPool)
                {
                    return Resources.CreateWWPPoolBlock;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public string From
        {
            get
            {
                return newPoolBlock.From;
            }
            set
            {
                newPoolBlock.From = value;
                OnPropertyChanged("From");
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
                OnPropertyChanged("Size");
            }
        }

        /// <summary>
        /// Never validated or typed in directly: SaveBlock computes it from From and Size, and this
        /// setter raises no change notification.
        /// </summary>
        public string To
        {
            get
            {
                return newPoolBlock.To;
            }
            set
            {
                newPoolBlock.To = value;
            }
        }
        public ObservableCollection<CommonPoolBlock> BlockList
        {
            get { return _blockList; }
            set
            {
                _blockList = value;
                this.OnPropertyChanged("BlockList");
            }
        }
        #endregion
        #region IDataErrorInfo
        /// <summary>
        /// Only these names are checked by the indexer and IsValid; any other property name reports
        /// no error.
        /// </summary>
        private static readonly string[] ValidatedProperties = { "From", "Size", };

        //A delegate type for hooking up close button notifications.
        public delegate void CloseButtonHandlerDelegate();

        public string Error
        {
            get { return null; }
        }

        public string this[string propertyName]
        {
            get { return this.GetValidationError(propertyName); }
        }

        /// <summary>
        /// Reruns the full validation for each listed property on every read, so each read scans
        /// BlockList again; both CanSaveProperties and SaveBlock depend on it.
        /// </summary>
        public bool IsValid
        {
            get
            {
                foreach (string property in ValidatedProperties)
                    if (GetValidationError(property) != null)
                        return false;

                return true;
            }
        }

        /// <summary>
        /// Returns null when there is no error, as IDataErrorInfo expects, and otherwise a message
        /// describing the problem.
        /// </summary>
        private string GetValidationError(string propertyName)
        {
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;

            string error = null;

            switch (propertyName)
            {
                case "From":

                    // Checks run in order: empty, then the WWNN or WWPN restriction through
                    // Utilities.ValidatePropertyValue, then whether the address already lies
                    // inside an existing block; the restriction's own message is replaced with a
                    // generic one.
                    if (string.IsNullOrEmpty(From))
                    {
                        error = String.Format(Resources.CannotBeEmpty, propertyName);
                    }
                    else if (!Utilities.ValidatePropertyValue(_pooltype == ConfigurationPoolType.WwnnPool ? WwnnMeta.Restriction : WwpnMeta.Restriction, this.From, out error))
                    {
                        error = "Not a valid value.";
                    }
                    else if (itemAlreadyExistsinPool(this.From))
                    {
                        error = String.Format("From {0} already exists in current pool.", _pooltype == ConfigurationPoolType.WwnnPool ? "WWNN" : "WWPN");
                    }
                    break;
                case "Size":
                    int value = 0;
                    if (string.IsNullOrEmpty(Size))
                    {
                        error = String.Format(Resources.CannotBeEmpty, propertyName);
                    }
                    else if (!int.TryParse(Size, out value))
                    {
                        error = "Not a valid value.";
                    }
                    else
                    {
                        // Accepted sizes are 1 through 1000 inclusive, so 0, negatives and 1001
                        // are all rejected here.
                        if (value <= 0 || value > 1000)
                        {
                            error = "Value out of range. Value must be between 1-1000.";
                        }

                        // The new block spans rangeStart to rangeStart + Size - 1 in numeric form;
                        // for example, a From that converts to 100 with Size 4 spans 100 to 103.
                        // It conflicts if 103 lies inside an existing block, or if any existing
                        // block starts between 100 and 103, which also catches a new range that
                        // covers a whole block.
                        long rangeStart = Utilities.ConvertMacWwnWwpValueToLong(this.From);
                        long rangeEnd = rangeStart + Convert.ToInt32(Size) - 1;
                        if (itemAlreadyExistsinPool(Utilities.ConvertLongToMacWwnWwpValue(rangeEnd, this._pooltype))
                            || this.BlockList.Any(pb => Utilities.ConvertMacWwnWwpValueToLong(pb.From) >= rangeStart && Utilities.ConvertMacWwnWwpValueToLong(pb.From) <= rangeEnd))
                        {
                            error = String.Format("{0} already exists in current pool.", _pooltype == ConfigurationPoolType.WwnnPool ? "WWNN" : "WWPN");
                        }

                    }
                    break;
                default:
                    break;
            }

            return error;
        }

        /// <summary>
        /// Linear scan that returns true at the first block whose inclusive From-to-To range
        /// contains the converted address, and false when BlockList is empty.
        /// </summary>
        private Boolean itemAlreadyExistsinPool(string Mac)
        {
            Boolean isExists = false;
            long item = Utilities.ConvertMacWwnWwpValueToLong(Mac);

            foreach (CommonPoolBlock pb in this.BlockList)
            {
                long from = Utilities.ConvertMacWwnWwpValueToLong(pb.From);
                long to = Utilities.ConvertMacWwnWwpValueToLong(pb.To);
                if (item >= from && item <= to)
                {
                    isExists = true;
                    break;
                }
            }
            return isExists;
        }
        #endregion IDataErrorInfo

        #region Commands

        /// <summary>
        /// Keeps Save disabled while any validated field has an error.
        /// </summary>
        bool CanSaveProperties(object obj)
        {
            return IsValid;
        }

        #region SaveRecordCommand
        public ICommand SaveCommand
        {
            get
            {
                if (this._saveCommand == null)
                    this._saveCommand = new RelayCommand<object>(this.SaveBlock, this.CanSaveProperties);

                return this._saveCommand;
            }
        }
        #endregion SaveRecordCommand

        public ICommand CancelCommand
        {
            get
            {
                // Cancel is always enabled and closes the dialog without setting isSaveClick, so
                // that flag separates a save from a cancel.
                if (this._cancelCommand == null)
                    this._cancelCommand = new CustomCommand(this.CloseBlock, true);

                return this._cancelCommand;
            }
        }
        #endregion

        #region Methods
        public void SaveBlock(object Paramter)
        {
            // Set before the validity check, so it stays true even when validation fails and the
            // dialog remains open.
            isSaveClick = true;
            if (IsValid)
            {
                int value;
                if (int.TryParse(this.Size, out value))
                {
                    // To is From + Size - 1 in numeric form, converted back to the pool's address
                    // format; with From at 100 and Size 1, To equals From.
                    this.To = Utilities.ConvertLongToMacWwnWwpValue(Utilities.ConvertMacWwnWwpValueToLong(this.From) + value - 1, this._pooltype);
                }
                // Invoking an unassigned delegate throws NullReferenceException, so
                // CloseButtonHandler must be set before Save or Cancel can run.
                this.CloseButtonHandler();
            }
        }

        public Boolean isSaveClick { get; set; }

        public void CloseBlock()
        {
            this.CloseButtonHandler();
        }

        /// <summary>
        /// Returns the same instance the properties edited, so after a save it carries From, Size
        /// and the computed To together.
        /// </summary>
        public CommonPoolBlock GetWwnWwpBlock()
        {
            return newPoolBlock;
        }
        #endregion
    }
}
