/*
 * Backs the dialog that adds or edits an IP address pool. The pool's name and description are kept
 * in a CalranexConfigurationPool, and its blocks are kept in an IpAddressPool that is serialized
 * into that pool's PoolData. Blocks are added through a modal IpBlockView driven by
 * IpBlockViewModel. That view model shares BlockList so it can reject ranges that overlap existing
 * blocks. Validation runs through IDataErrorInfo over Name, Description and BlockList, and
 * IsOkToSave repeats the same checks. Every read of ConfigPool rebuilds PoolData, ExtraData and
 * FreeItems from the current blocks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Calranex.Integration.Common;
using Calranex.Integration.Types;
using Calranex.Integration.UI.Common.PoolData;
using System.Text.RegularExpressions;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using System.Windows;
using static Calranex.Imc.MgmtIf;
using Calranex.Integration.UI.Common.Command;
using System.IO;
using Calranex.Integration.UI.Common.View.ConfigurationPools;
using System.Windows.Controls;
using Calranex.Integration.ConfigurationManager;
using Calranex.Integration.UI.Common.Properties;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
namespace Calranex.Integration.UI.Common.ViewModel.ConfigurationPools
{
    public class IpAddressPoolViewModel : BasePoolViewModel<IpPoolBlock>, IDataErrorInfo
    {
        /// <summary>
        /// Holds the blocks. BlockList reads and writes this object's PoolBlocks directly, so
        /// replacing Pool also replaces the list that BlockList returns.
        /// </summary>
        private IpAddressPool _pool = new IpAddressPool();
        private IpPoolBlock _selectedIpPoolBlock = null;
        private string error = string.Empty;
        private CalranexConfigurationPool _configPool = null;
        /// <summary>
        /// The pool as it was before editing, or a blank pool when adding. The ConfigPool getter
        /// passes it to CloneObject together with the working copy.
        /// </summary>
        private CalranexConfigurationPool _oldConfigPool;
        /// <summary>
        /// Names of the other pools, used by the Name check to reject duplicates. It is the
        /// caller's collection, not a copy.
        /// </summary>
        private ObservableCollection<string> _poolNames = new ObservableCollection<string>();

        #region CONSTRUCTOR
        /// <summary>
        /// Add mode starts from empty pools and a fresh placeholder selection.
        /// </summary>
        public IpAddressPoolViewModel(ObservableCollection<string> poolList,WqlConnectionManager connection):base(connection)
        {
            /// Intitialize all object when rendering the view for adding and ip pool
            BlockList = new ObservableCollection<IpPoolBlock>();            
            _configPool = new CalranexConfigurationPool();
            _oldConfigPool = new CalranexConfigurationPool();
            _selectedIpPoolBlock = new IpPoolBlock();
            _poolNames = poolList;
            _configPool = new CalranexConfigurationPool();
        }


        /// <summary>
        /// Edit mode keeps the passed pool as the old pool and sends a clone through the ConfigPool
        /// setter. That setter deserializes its PoolData into Pool, so the existing blocks appear
        /// in BlockList.
        /// </summary>
        public IpAddressPoolViewModel(CalranexConfigurationPool configPool, ObservableCollection<string> poolList, WqlConnectionManager connection)
            : base(connection)
        {
            /// Initialize all object when rendering the view for modifying and ip pool.
            ConfigPool = new CalranexConfigurationPool();
            _oldConfigPool = configPool;
            ConfigPool = Utilities.CloneObject(configPool);
            _selectedIpPoolBlock = new IpPoolBlock();
            _poolNames = poolList;
            // Removes the edited pool's own name from the shared list so the duplicate-name check
            // does not flag the unchanged name. This changes the caller's collection.
            poolList.Remove(configPool.Name);
        }
        #endregion
        #region PROPERTIES

        public IpAddressPool Pool
        {
            get
            {
                return _pool;
            }            
            set
            {
                _pool = value;
                OnPropertyChanged("Pool");
            }
        }

        public override string DisplayName
        {
            get
            {
                return "Add IP Blocks";
            }
        }

        public string Id
        {
            get { return _configPool.ID; }
            set 
            { 
                _configPool.ID = value;
                OnPropertyChanged("Id");
            }
        }

        public override string Name
        {
            get { return _configPool.Name; }
            set
            {
                // The stored name is trimmed, so leading and trailing whitespace set through this
                // setter never reaches validation.
                _configPool.Name = value.Trim();
                OnPropertyChanged("Name");
            }
        }

        public override string Description
        {
            get { return _configPool.Description; }
            set
            {
                _configPool.Description = value.Trim();
                OnPropertyChanged("Description");
            }
        }

        public override IpPoolBlock SelectedBlock
        {
            get { return _selectedIpPoolBlock; }
            set
            {
                _selectedIpPoolBlock = value;
                OnPropertyChanged("SelectedBlock");
            }
        }

        public override ObservableCollection<IpPoolBlock> BlockList
        {
            get { return _pool.PoolBlocks; }
            set
            {
                _pool.PoolBlocks = value;
                OnPropertyChanged("BlockList");
            }
        }

        public ObservableCollection<string> PoolNames
        {
            get { return _poolNames; }
            set { _poolNames = value; }
        }

        public override CalranexConfigurationPool ConfigPool
        {
            get
            {
                // Each read of this getter assembles the pool for saving from the current blocks,
                // overwriting what the previous read wrote.
                _configPool.PoolType = ConfigurationPoolType.IpPool;
                _configPool.PoolData = Utilities.Serialize(Pool);
                // ExtraData holds the sum of all block sizes as text; for example, blocks of size
                // 3 and 4 give "7".
                _configPool.ExtraData = GetTotalIpAddressesInPool();
                // FreeItems is rebuilt from scratch on each read, so removed blocks leave no
                // addresses behind.
                _configPool.FreeItems = new List<string>();
                CloneObject(_configPool, _oldConfigPool);
                string endIpAddress;
               
                foreach (IpPoolBlock item in BlockList)
                {
                    // Passing i as the size makes CalculateEndIpAddress return From + i - 1. The
                    // loop therefore lists every address of the block: a From that parses to N
                    // with Size 3 yields the addresses for N, N+1 and N+2.
                    for (int i = 1; i <= Convert.ToInt32(item.Size); i++)
                    {
                        endIpAddress = CalculateEndIpAddress(item.From, i.ToString());

                        // An address covered by more than one block is listed once.
                        if (!_configPool.FreeItems.Contains(endIpAddress))
                        {
                            _configPool.FreeItems.Add(endIpAddress);
                        }
                    }
                }

                return _configPool;
            }
            set
            {
                _configPool = value;

                // An empty PoolData, as on a pool that has no blocks yet, leaves the current Pool
                // and its blocks unchanged.
                if (!string.IsNullOrEmpty(_configPool.PoolData))
                {
                    StringReader textReader = new StringReader(_configPool.PoolData);
                    Pool = Utilities.DeSerialize<IpAddressPool>(textReader);
                }
                OnPropertyChanged("ConfigPool");
            }
        }
        /// <summary>
        /// Returns the last address of a range by adding size - 1 to the number IpHelpers.ParseIp
        /// gives for the start and converting back; a start that parses to N with size 3 gives the
        /// address for N + 2, and size 1 gives the start itself. Convert.ToUInt32 throws if size is
        /// not a number.
        /// </summary>
        public string CalculateEndIpAddress(string fromIpAddress, string size)
        {
            uint fromIpAddr = IpHelpers.ParseIp(fromIpAddress);

            uint from = Convert.ToUInt32(fromIpAddress.Split('.')[3]);

            uint sizeInUint = Convert.ToUInt32(size);

            uint toIpAddress = fromIpAddr + sizeInUint - 1;

            return IpHelpers.ToIpString(toIpAddress);

        }
        #endregion
        /// <summary>
        /// Sums the block sizes as unsigned integers; an empty list gives "0".
        /// </summary>
        private string GetTotalIpAddressesInPool()
        {
            uint size = 0;
            foreach (IpPoolBlock block in BlockList)
            {
                size += Convert.ToUInt32(block.Size);               
            }
            return size.ToString();
        }
        #region PUBLIC FUNCTIONS
        /// <summary>
        /// Closes only after the user confirms discarding changes; answering No leaves the dialog
        /// open with its edits.
        /// </summary>
        public override void CloseWorkspace()
        {
            if (MessageBox.Show(Resources.AreYouSureYouWantToCancelChanges, "IP Pool", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                CloseButtonHandler();
            }
        }
        /// <summary>
        /// Opens a modal IpBlockView. ShowDialog blocks until Save or Cancel in IpBlockViewModel
        /// calls CloseButtonHandler, which is wired here to the window's Close.
        /// </summary>
        public override void AddBlock()
        {
            IpBlockView ipView = new IpBlockView();
            // The block view model gets the live BlockList, so its overlap check compares against
            // blocks already in this pool.
            IpBlockViewModel ipBlock = new IpBlockViewModel(BlockList);
            ipView.DataContext = ipBlock;
            ipBlock.CloseButtonHandler += ipView.Close;
            ipView.ShowDialog();

            // IsValid also fills the new block's To address, so it must be evaluated before the
            // block is added.
            if (ipBlock.IsValid && ipBlock.IsSaveClicked)
            {
                BlockList.Add(ipBlock.GetIpBlock());
            }

            // Raised even when nothing was added, so bindings re-read BlockList and its validation
            // message.
            OnPropertyChanged("BlockList");
        }

        public override void DeleteBlock(object param)
        {
            // The confirmation appears before the selection is checked; a block is removed only on
            // Yes with a selected block.
            MessageBoxResult result = MessageBox.Show(Resources.AreYouSureToDeleteTheBlock, Resources.ConfirmDeletion, MessageBoxButton.YesNo);

            if (SelectedBlock != null && result == MessageBoxResult.Yes)
            {
                BlockList.Remove(SelectedBlock);
            }

            OnPropertyChanged("BlockList");
        }

        public override bool CanDeleteBlock(object param)
        {
            // A selection whose Size is empty, such as a block whose size was never set, cannot be
            // deleted.
            return (SelectedBlock != null && !string.IsNullOrEmpty(SelectedBlock.Size) && BlockList.Count > 0);
        }

        /// <summary>
        /// Uses the same rules as the binding indexer, so any message on Name, Description or
        /// BlockList blocks saving.
        /// </summary>
        public override bool IsOkToSave() // Do a validattion check
        {
            foreach (string property in ValidatedProperties)  // Check for each validatable property defined in the view in the string[] ValidatedProperties
            {
                if (GetValidationError(property) != string.Empty)
                    return false;
            }
            return true;
        }

        #endregion
        #region IDataError Implementation
        private static readonly string[] ValidatedProperties = { "Name", "Description","BlockList"}; // Initailize all properties which need to be validated.
        #region PROPERTIES
        /// <summary>
        /// Holds the message from the most recent check of any property, not a summary of all of
        /// them.
        /// </summary>
        public string Error
        {
            get { return error; }
        }

        public string this[string propertyName]
        {
            get
            {
                return GetValidationError(propertyName); // implement validation rules in another function
            }
        }


        #endregion

        private string GetValidationError(string propertyName)
        {
            // Properties outside ValidatedProperties yield null, which IDataErrorInfo consumers
            // treat as no error.
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)   // Check for valid Properties
                return null;
            error = string.Empty;

            switch (propertyName)
            {
                case "Name":
                    if (string.IsNullOrEmpty(this.Name))
                    {
                        error = string.Format(Resources.CannotBeEmpty, propertyName);
                    }
                    else if (char.IsWhiteSpace(Name[0]))
                    {
                        error = string.Format(Resources.InvalidString, propertyName);
                    }                    
                    else
                    {
                        // Matches any run of two or more whitespace characters anywhere in the
                        // text, such as "Pool  A", not only at the end.
                        Regex rx = new Regex(@"\s{2,}");
                        if (rx.IsMatch(Name))
                        {
                            error = string.Format("Trailing spaces not allowed");
                        }                        
                    }
                    
                    // Runs after the format checks and replaces their message, so a taken name is
                    // reported even if it also has a format problem. Contains compares strings
                    // with case sensitivity, so "Pool" and "pool" count as different names.
                    if (PoolNames.Contains(Name))
                    {
                        error = string.Format(Resources.PoolAlreadyExists, Name);
                    }                   
                    break;
                case "Description":
                    if (string.IsNullOrEmpty(this.Description))
                    {
                        error = string.Format(Resources.CannotBeEmpty, propertyName);
                    }
                    else if (char.IsWhiteSpace(Description[0]))
                    {
                        error = String.Format(Resources.InvalidString, propertyName);
                    }
                    else
                    {
                        // Applies the same whitespace rules as Name, without the duplicate check.
                        Regex rx = new Regex(@"\s{2,}");
                        if (rx.IsMatch(Description))
                        {
                            error = string.Format("Trailing spaces not allowed");
                        }
                    }
                    break;
                case "BlockList":
                    // A pool needs at least one block before it can be saved.
                    if (BlockList.Count <= 0)
                        error = Resources.AddAtleastOneBlockToSavePool;
                    break;
            }
            return error;
        }

        #endregion

    }
}
