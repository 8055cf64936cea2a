/*
 * Drives the modal dialog that edits one IpPoolBlock. The properties read and write the block
 * directly, IDataErrorInfo reports a message per field, and the range check compares the block
 * with the other blocks in the shared list. Save sets IsSaveClicked and calls CloseButtonHandler,
 * which the host wires to the window's Close; the host then checks IsValid and IsSaveClicked and
 * reads the block through GetIpBlock. Cancel only calls CloseButtonHandler, so IsSaveClicked stays
 * false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Calranex.Integration.Common;
using Calranex.Integration.Types;
using static Calranex.Imc.MgmtIf;
using Calranex.Integration.UI.Common.Command;
using System.Collections.ObjectModel;
using Calranex.Integration.UI.Common.Properties;
using System.ComponentModel;
using System.Windows.Controls;

namespace Calranex.Integration.UI.Common.ViewModel.ConfigurationPools
{
    public class IpBlockViewModel : NotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// The fields IsValid checks, in this order; any other property name gets no validation.
        /// </summary>
        private static readonly string[] ValidatedProperties = { "From", "Size", "SubnetMask", "DefaultGateway", "PrimaryDns", "SecondaryDns" };
        #region VARIABLES
        IpPoolBlock newIpBlock;        
        private ICommand _saveCommand;
        private ICommand _cancelCommand;
        string error = string.Empty;
        /// <summary>
        /// Must be assigned by the host before Save or Cancel runs, because both invoke it
        /// directly.
        /// </summary>
        public CloseButtonHandlerDelegate CloseButtonHandler;
        private ObservableCollection<IpPoolBlock> _blockList;
        #endregion

        public delegate void CloseButtonHandlerDelegate();

        /// <summary>
        /// In new-block mode the block starts empty, and every block already in blockList counts
        /// for the overlap check.
        /// </summary>
        public IpBlockViewModel(ObservableCollection<IpPoolBlock> blockList)
        {
            newIpBlock = new IpPoolBlock();
            _blockList = blockList;
        }
        /// <summary>
        /// In edit mode the block is changed in place and removed from the shared list so it is not
        /// compared with itself. The caller's list lacks it until the caller adds it back.
        /// </summary>
        public IpBlockViewModel(IpPoolBlock selectedIpBlock, ObservableCollection<IpPoolBlock> blockList)
        {
            newIpBlock = selectedIpBlock;
            _blockList = blockList;
            _blockList.Remove(selectedIpBlock);
        }


        public string From
        {
            get { return newIpBlock.From; }
            set
            {
                newIpBlock.From = value;               
                OnPropertyChanged("From");
                // Raising Size too makes the binding re-run the Size check, whose overlap result
                // depends on From.
                OnPropertyChanged("Size");
            }
        }

        public string Size
        {
            get { return newIpBlock.Size; }
            set
            {
                newIpBlock.Size = value;               
                OnPropertyChanged("Size");
                // Raising From too re-runs the From check, whose overlap result depends on Size.
                OnPropertyChanged("From");
            }
        }

        public string SubnetMask
        {
            get { return newIpBlock.SubnetMask; }
            set
            {
                newIpBlock.SubnetMask = value;
                OnPropertyChanged("SubnetMask");
            }
        }

        public string DefaultGateway
        {
            get { return newIpBlock.DefaultGateway; }
            set
            {
                newIpBlock.DefaultGateway = value;
                OnPropertyChanged("DefaultGateway");
            }
        }

        public string PrimaryDns
        {
            get { return newIpBlock.PrimaryDns; }
            set
            {
                newIpBlock.PrimaryDns = value;
                OnPropertyChanged("PrimaryDns");
            }
        }

        public string SecondaryDns
        {
            get { return newIpBlock.SecondaryDns; }
            set
            {
                newIpBlock.SecondaryDns = value;
                OnPropertyChanged("SecondaryDns");
            }
        }

        public ObservableCollection<IpPoolBlock> BlockList
        {
            get { return _blockList; }
            set
            {
                _blockList = value;
                OnPropertyChanged("BlockList");
            }
        }

        /// <summary>
        /// Set only by SaveBlock, so it stays false when the dialog is cancelled.
        /// </summary>
        public bool IsSaveClicked { get; set; }

        #region IDataErrorInfo Members
        /// <summary>
        /// Holds the message from the most recent check of any field.
        /// </summary>
        public string Error
        {
            get { return error; }
        }

        public string this[string propertyName]
        {
            get
            {
                return GetValidationError(propertyName);
            }
        }


        /// <summary>
        /// Runs every field check and, only when all pass, writes the block's To address from From
        /// and Size. CanSaveProperties returns this value, so each call from the save command also
        /// refreshes To.
        /// </summary>
        public bool IsValid
        {
            get
            {
                foreach (string property in ValidatedProperties)
                {
                    if (!string.IsNullOrEmpty(GetValidationError(property)))
                               return false;
                }

                newIpBlock.To = CalculateEndIpAddress(From, Size);
                return true;
            }
        }
        private string GetValidationError(string propertyName)
        {
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;

            error = string.Empty;
            uint size = 0;

            switch (propertyName)
            {
                case "From":
                    if (string.IsNullOrEmpty(this.From))
                    {
                        error = string.Format(Resources.CannotBeEmpty, propertyName);
                    }
                    else
                    {
                        error = Utilities.ValidateIPAddress(From.Replace(" ",""));
                        if (string.IsNullOrEmpty(error))
                        {
                            // The overlap check needs a numeric Size; until Size parses, only the
                            // address format is checked here.
                            if (uint.TryParse(Size, out size))
                            {
                                if (IsIpAddressExists(From.Replace(" ", ""), Size))
                                {
                                    error = "Ip Address range is overlapping with other ip blocks";
                                }
                            }
                        }
                    }

                    break;
                case "Size":
                    if (string.IsNullOrEmpty(this.Size))
                    {
                        error = string.Format(Resources.CannotBeEmpty, propertyName);
                    }
                    else
                    {
                        // Accepts whole numbers from 1 through 1000. Zero, negatives, decimals and
                        // values above 1000 are rejected.
                        if (!uint.TryParse(Size, out size) || size <= 0)
                        {
                            error = "Not a valid value.";
                        }
                        else if (size > 1000)
                        {
                            error = "Should be less than 1000";
                        }
                        else
                        {
                            // The overlap check runs only once From is a valid address, so an
                            // address problem is reported on From alone.
                            if (!string.IsNullOrEmpty(From) && string.IsNullOrEmpty(Utilities.ValidateIPAddress(From.Replace(" ", ""))))
                            {
                                if (IsIpAddressExists(From.Replace(" ", ""), size.ToString()))
                                {
                                    error = "Ip Address range is overlapping with other ip blocks";
                                }
                            }
                        }
                    }
                    break;
                case "SubnetMask":
                    if (string.IsNullOrEmpty(this.SubnetMask))
                    {
                        error = string.Format(Resources.CannotBeEmpty, propertyName);
                    }
                    else
                    {
                        // On success the message produced by ValidatePropertyValue is kept; on
                        // failure it is replaced with the generic invalid-address text.
                        if (!Utilities.ValidatePropertyValue(ExtMaskMeta.Restriction, SubnetMask.Replace(" ", ""), out error))
                        {
                            error = Resources.EnterAValidIPAddress;
                        }
                    }
                    break;
                case "DefaultGateway":
                    if (string.IsNullOrEmpty(this.DefaultGateway))
                    {
                        error = string.Format(Resources.CannotBeEmpty, propertyName);
                    }
                    else
                    {
                        error = Utilities.ValidateIPAddress(DefaultGateway.Replace(" ", ""));
                    }
                    break;
                case "PrimaryDns":
                    if (string.IsNullOrEmpty(this.PrimaryDns))
                    {
                        error = string.Format(Resources.CannotBeEmpty, propertyName);
                    }
                    else
                    {
                        error = Utilities.ValidateIPAddress(PrimaryDns.Replace(" ", ""));                        
                    }
                    break;
                case "SecondaryDns":
                    if (string.IsNullOrEmpty(this.SecondaryDns))
                    {
                        error = string.Format(Resources.CannotBeEmpty, propertyName);
                    }
                    else
                    {
                        error = Utilities.ValidateIPAddress(SecondaryDns.Replace(" ", ""));
                    }
                    break;
            }

            return error;
        }

        #endregion

        #region Commands
        private bool CanSaveProperties(object obj)
        {       
            return IsValid;
        }

        public ICommand SaveCommand
        {
            get
            {
                if(_saveCommand==null)
                    _saveCommand=new RelayCommand<object>(SaveBlock, CanSaveProperties);

                return _saveCommand;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                if(_cancelCommand==null)
                    _cancelCommand=new CustomCommand(CloseBlock, true);

                return _cancelCommand;
            }
        }

        /// <summary>
        /// Marks the dialog as saved before closing, so the host adds the block.
        /// </summary>
        public void SaveBlock(object Parameter)
        {
            IsSaveClicked = true;
            CloseButtonHandler();

        }

        public void CloseBlock()
        {
            CloseButtonHandler();
        }

        #endregion

        #region Public Function
        public IpPoolBlock GetIpBlock()
        {
            return newIpBlock;
        }
        #endregion
        #region PRIVATE FUNCTION

        /// <summary>
        /// Treats each block as an inclusive range and reports overlap when start &lt;= otherEnd
        /// and otherStart &lt;= end. For example, a new range covering N..N+2 overlaps a block
        /// covering N+2..N+3 but not one starting at N+3. An empty list, or an empty from or size,
        /// gives false.
        /// </summary>
        private bool IsIpAddressExists(string from, string size)
        {
            if (BlockList.Count <= 0)
                return false;

            bool overlaps = false;

            uint startIp = 0, endIp = 0;
            if (!string.IsNullOrEmpty(from) && !string.IsNullOrEmpty(size))
            {

                ConvertIpAddressToUint(from, size, ref startIp, ref endIp);

                foreach (IpPoolBlock block in BlockList)
                {
                    // Only the part before any '-' is parsed, so a From written as "start-end"
                    // still yields its start.
                    string[] split = block.From.Split('-');
                    uint internalStartIp = IpHelpers.ParseIp(split[0].Replace(" ", ""));
                    // Each other block's end is recomputed from its From and Size rather than read
                    // from To.
                    uint internalEndIp = internalStartIp + Convert.ToUInt32(block.Size) - 1;

                    if (startIp <= internalEndIp && internalStartIp <= endIp)
                        overlaps = true;
                }
            }

            return overlaps;
        }


        /// <summary>
        /// Uses the same end-address rule as IpAddressPoolViewModel: the start plus size - 1, so
        /// size 1 returns the start itself.
        /// </summary>
        public string CalculateEndIpAddress(string fromIpAddress, string size)
        {
            uint fromIpAddr = IpHelpers.ParseIp(fromIpAddress);

            uint from = Convert.ToUInt32(fromIpAddress.Split('.')[3]);

            uint sizeInUint = Convert.ToUInt32(size);

            uint toIpAddress = fromIpAddr + sizeInUint - 1;

            return IpHelpers.ToIpString(toIpAddress);
        
        }

        /// <summary>
        /// Writes the inclusive range through the ref parameters; size 5 gives end = start + 4.
        /// </summary>
        private void ConvertIpAddressToUint(string from, string size,ref uint startIp,ref uint endIp)
        {
            startIp = IpHelpers.ParseIp(from);
            uint sizeInInt = Convert.ToUInt32(size);
            endIp = startIp + sizeInInt - 1;
        }

        #endregion
    }
}
