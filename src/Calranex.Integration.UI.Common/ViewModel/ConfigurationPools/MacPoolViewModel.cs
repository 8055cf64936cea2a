using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.ComponentModel;
using System.Text.RegularExpressions;

using Calranex.Imc;
using Calranex.Integration.Types;
using Calranex.Integration.Common;
using Calranex.Integration.UI.Common.View.ConfigurationPools;

using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace Calranex.Integration.UI.Common.ViewModel.ConfigurationPools
{
    /// <summary>
    /// Edits a pool of MAC address blocks, either new or existing. The blocks live in a
    /// MacWwnWwpPool that is serialized into the configuration pool's PoolData, and each read of
    /// ConfigPool also records the total address count in ExtraData and expands every block into
    /// its individual addresses in FreeItems. Adding a block opens a modal MacPoolBlockViewModel
    /// dialog bound to the current BlockList, and deleting asks for confirmation first. Validation
    /// requires a non-blank Name and Description without leading or repeated whitespace, a Name not
    /// already taken by another pool, and at least one block. The shared error field carries the
    /// last validation message.
    /// </summary>
    public class MacPoolViewModel : BasePoolViewModel<CommonPoolBlock>, IDataErrorInfo
    {
        private MacWwnWwpPool _macPool;
        private CommonPoolBlock _selectedMacPoolBlock;
        private CalranexConfigurationPool _configPool;
        /// <summary>
        /// Replaced by the list passed to either constructor.
        /// </summary>
        private ObservableCollection<String> _poolNames = new ObservableCollection<string> ();

        /// <summary>
        /// Type of the pool and of its items: MAC here, WWNN or WWPN in a derived editor.
        /// </summary>
        protected ConfigurationPoolType _poolType = ConfigurationPoolType.MacPool;

        /// <summary>
        /// Used to get all the pool names in order to check for duplicates.
        /// </summary>
        public MacPoolViewModel (ObservableCollection<string> poolList, WqlConnectionManager connection)
            : base (connection)
        {
            _configPool = new CalranexConfigurationPool ();
            _oldConfigPool = new CalranexConfigurationPool ();
            _configPool.PoolType = ConfigurationPoolType.MacPool;
            _macPool = new MacWwnWwpPool ();
            // Stores the caller's collection itself; no copy is made.
            PoolNames = poolList;
            _configPool = new CalranexConfigurationPool ();
            BlockList = new ObservableCollection<CommonPoolBlock> ();
        }

        public MacPoolViewModel (CalranexConfigurationPool configPool, ObservableCollection<string> poolList, WqlConnectionManager connection)
            : base (connection)
        {

            // Keeps the caller's original object; every read of ConfigPool copies the edited
            // fields back into it through CloneObject.
            _oldConfigPool = configPool;
            ConfigPool = new CalranexConfigurationPool ();
            _macPool = new MacWwnWwpPool ();
            PoolNames = poolList;
            PoolNames = poolList;
            // Removes this pool's own name from the caller's shared list so keeping the name
            // unchanged is not reported as a duplicate.
            PoolNames.Remove (configPool.Name);
            // The setter deserializes the clone's PoolData into Pool, replacing the empty
            // MacWwnWwpPool created above when PoolData is present.
            ConfigPool = Utilities.CloneObject (configPool);
        }

        /// <summary>
        /// The Pool
        /// </summary>
        public MacWwnWwpPool Pool {
            get { return _macPool; }
            set {
                _macPool = value;
                OnPropertyChanged ("Pool");
            }
        }

        public string Id {
            get {
                return _configPool.ID;
            }
            set {
                _configPool.ID = value;
                OnPropertyChanged ("Id");
            }
        }

        public override string Name {
            get {
                return _configPool.Name;
            }
            set {
                // Trimmed before storing, so validation and saving see the value without
                // surrounding whitespace.
                _configPool.Name = value.Trim ();
                OnPropertyChanged ("Name");
            }
        }

        public override string Description {
            get {
                return _configPool.Description;
            }
            set {
                _configPool.Description = value.Trim ();
                OnPropertyChanged ("Description");
            }
        }
        #region UuID Block

        public override CommonPoolBlock SelectedBlock {
            get {
                return _selectedMacPoolBlock;
            }
            set {
                _selectedMacPoolBlock = value;
                OnPropertyChanged ("SelectedBlock");
            }
        }

        public override ObservableCollection<CommonPoolBlock> BlockList {
            // Reads through _macPool, so a Pool replaced during deserialization also replaces the
            // list shown here.
            get { return _macPool.PoolBlocks; }
            set {
                _macPool.PoolBlocks = value;
                OnPropertyChanged ("BlockList");
            }
        }

        public ObservableCollection<string> PoolNames
        {
            // No change notification; the collection is the caller's instance and is used for the
            // duplicate-name check.
            get {return _poolNames;}
            set {_poolNames = value;}
        }

        #endregion

        #region Methods

        public override string DisplayName {
            get {
                return "Add MAC Address Blocks";
            }
        }

        public override CalranexConfigurationPool ConfigPool {
            get {
                // Derived editors set _poolType, so the same getter tags WWNN or WWPN pools and
                // formats their items accordingly.
                _configPool.PoolType = _poolType;
                _configPool.ExtraData = getTotalMacAddresses ();                
                _configPool.PoolData = Utilities.Serialize (Pool);                               
                // FreeItems is rebuilt from scratch on every read; any free list loaded with the
                // pool is discarded.
                _configPool.FreeItems = new List<string> ();                
                // Copies onto the original pool before FreeItems is filled, but the list is shared
                // by reference, so the addresses added below also appear in _oldConfigPool.
                CloneObject (_configPool, _oldConfigPool);
                foreach (CommonPoolBlock block in BlockList)
                {
                    // Example: a block whose From converts to n with Size "3" adds the items for
                    // n, n + 1 and n + 2, each formatted back to text for _poolType.
                    for (int i = 0; i < Convert.ToInt32 (block.Size); i++)
                    {
                        string item = Utilities.ConvertLongToMacWwnWwpValue (Utilities.ConvertMacWwnWwpValueToLong (block.From) + i, _poolType);
                        // Skips addresses already listed, so overlapping blocks do not produce
                        // duplicates and the base save's single Remove per used item is enough.
                        if (!_configPool.FreeItems.Contains (item))
                        {
                            _configPool.FreeItems.Add (item);
                        }
                    }
                }
                return _configPool;
            }
            set {
                _configPool = value;
                if (!String.IsNullOrEmpty (_configPool.PoolData))
                {
                    System.IO.StringReader reader = new System.IO.StringReader (_configPool.PoolData);
                    Pool = Utilities.DeSerialize<MacWwnWwpPool>(reader);                    
                }
                OnPropertyChanged ("ConfigPool");
            }
        }

        private string getTotalMacAddresses ()
        {
            uint total = 0;
            foreach (CommonPoolBlock block in BlockList)
            {
                // Convert.ToUInt32 throws FormatException on a non-numeric Size; sizes entered
                // through the block dialog are limited to 1–1000.
                total = total + Convert.ToUInt32 (block.Size);
            }
            return total.ToString ();
        }

        public override void CloseWorkspace ()
        {
            // Only an explicit Yes closes the editor; No keeps it open with the edits intact.
            MessageBoxResult result = MessageBox.Show (Properties.Resources.AreYouSureYouWantToCancelChanges, "Mac Address Pool", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                CloseButtonHandler ();
            }
        }

        public override void AddBlock ()
        {
            MacPoolView macBlock = new MacPoolView ();
            MacPoolBlockViewModel vm = new MacPoolBlockViewModel (BlockList);
            macBlock.DataContext = vm;
            // Lets the dialog's Save and Cancel commands close this window through the view
            // model's handler.
            vm.CloseButtonHandler += macBlock.Close;
            // ShowDialog blocks until the dialog closes, so the checks below see the final state
            // of the dialog's view model.
            macBlock.ShowDialog ();

            // If the cancel button is pressed or if the window is closed then ignore the From and Size block            
            if (vm.IsValid && vm.IsSaveCLick)
            {
                // IsValid is checked again because closing the window by other means skips the
                // dialog's own save check.
                BlockList.Add (vm.GetMacBlock ());
            }
            // Raised even when no block was added.
            OnPropertyChanged ("BlockList");
        }

        public override void DeleteBlock (object param)
        {
            // The prompt appears before the selection is checked, so answering Yes with nothing
            // selected removes nothing.
            MessageBoxResult result = MessageBox.Show (Properties.Resources.AreYouSureToDeleteTheBlock,
                                                        Properties.Resources.ConfirmDeletion, MessageBoxButton.YesNo);
            if (SelectedBlock != null && result == MessageBoxResult.Yes)
            {
                BlockList.Remove (SelectedBlock);
            }
            OnPropertyChanged ("BlockList");
        }

        public override bool IsOkToSave ()
        {
            foreach (string property in ValidatedProperties)
                if (GetValidationError (property) != String.Empty)
                    return false;
            return true;

        }
        #endregion Methods

        #region Validation
        /// <summary>
        /// Shared by every validation call: Error returns whatever message the most recent indexer
        /// or IsOkToSave check produced.
        /// </summary>
        string error = String.Empty;

        /// <summary>
        /// Returns an error message indicating what is wrong with this object.
        /// </summary>
        public string Error {
            get { return error; }
        }

        /// <summary>
        /// Returns error message if there are any errors in any of the properties we've validated.
        /// </summary>
        public string this [string propertyName] {
            get { return GetValidationError (propertyName); }
        }

        static readonly string[] ValidatedProperties = 
		{
            "Name",
            "Description",
            "BlockList",
        };

        private CalranexConfigurationPool _oldConfigPool;

        /// <summary>
        /// Checks whether an error is present in any of the pool properties.
        /// </summary>
        /// <returns>A string that Contains the Error Message</returns>
        private string GetValidationError (String propertyName)
        {
            if (Array.IndexOf (ValidatedProperties, propertyName) < 0)
                return null;

            // Reset here so an earlier property's message does not leak into this one's result.
            error = String.Empty;

            switch (propertyName)
            {
                case "Name":
                    if (String.IsNullOrWhiteSpace (Name))
                    { 
                        error = String.Format (Properties.Resources.CannotBeEmpty, propertyName); 
                    } 
                    else 
                    {
                        // Leading whitespace is rejected; with the trimming setter this only
                        // triggers if the field is set without going through Name.
                        if (Char.IsWhiteSpace (Name[0])) 
                        { 
                            error = String.Format (Properties.Resources.InvalidString, propertyName); 
                        } 
                        else 
                        { 
                            // Matches any run of two or more whitespace characters anywhere in the
                            // text, for example "My  Pool".
                            var spaceMatch = new Regex (@"\s{2,}"); 
                            if (spaceMatch.IsMatch (Name)) 
                                error = "Trailing spaces not allowed"; 
                        } 
                    }

                    // Runs after the whitespace checks and overwrites their message on a match;
                    // ObservableCollection<string>.Contains uses ordinal, case-sensitive string
                    // equality, so "Pool1" and "pool1" are treated as different names.
                    if (PoolNames.Contains (Name))
                        error = String.Format (Properties.Resources.PoolAlreadyExists, Name);

                    break;

                case "Description":
                    if (String.IsNullOrWhiteSpace (Description))
                    {   
                        error = String.Format (Properties.Resources.CannotBeEmpty, propertyName);
                    }
                    else
                    {
                        if (Char.IsWhiteSpace (Description[0]))
                        {
                            error = String.Format (Properties.Resources.InvalidString, propertyName);
                        }
                        else
                        {
                            var spaceMatch = new Regex (@"\s{2,}");
                            if (spaceMatch.IsMatch (Description))
                                error = "Trailing spaces not allowed";
                        }
                    }
                    break;
                case "BlockList":
                    // At least one block is required, so a new pool cannot be saved until a block
                    // has been added.
                    if (BlockList.Count <= 0)
                        error = Properties.Resources.AddAtleastOneBlockToSavePool;
                    break;
            }
            return error;
        }

        public override bool CanDeleteBlock (object param)
        {
            // Example: a selected block whose Size is empty keeps the delete command disabled even
            // when other blocks exist.
            return (SelectedBlock != null && !string.IsNullOrEmpty (SelectedBlock.Size) && BlockList.Count > 0);

        }
        #endregion
    }
}
