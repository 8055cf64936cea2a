using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;

using Calranex.Integration.Types;
using Calranex.Integration.Common;
using Calranex.Integration.UI.Common.View.ConfigurationPools;

using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace Calranex.Integration.UI.Common.ViewModel.ConfigurationPools
{
    /// <summary>
    /// Editor of a WWNN or WWPN pool: its name, description and blocks of world wide names.
    /// </summary>
    public class WwnWwpViewModel : BasePoolViewModel<CommonPoolBlock>, IDataErrorInfo
    {
        private ConfigurationPoolType _pooltype;
        private MacWwnWwpPool _wwnWwpPool;
        private CommonPoolBlock _selectedPoolBlock;
        private CalranexConfigurationPool _configPool;
        private CalranexConfigurationPool _oldConfigPool;
        private ObservableCollection<String> _poolNames = new ObservableCollection<string>();

        #region Constructors

        /// <summary>
        /// Creates the editor of a new pool of the given type (WwnnPool or WwpnPool).
        /// </summary>
        /// <param name="pooltype">WwnnPool or WwpnPool.</param>
        /// <param name="poolList">Names of the pools that exist, to refuse a duplicate.</param>
        /// <param name="connection">Connection to the site.</param>
        public WwnWwpViewModel(ConfigurationPoolType pooltype, ObservableCollection<string> poolList, WqlConnectionManager connection)
            : base(connection)
        {
            _pooltype = pooltype;
            _configPool = new CalranexConfigurationPool();
            _oldConfigPool = new CalranexConfigurationPool();
            _wwnWwpPool = new MacWwnWwpPool();
            PoolNames = poolList;
            BlockList = new ObservableCollection<CommonPoolBlock>();
        }

        /// <summary>
        /// Creates the editor of a pool read from the site.
        /// </summary>
        public WwnWwpViewModel(CalranexConfigurationPool configPool, ObservableCollection<string> poolList, WqlConnectionManager connection)
            : base(connection)
        {
            _pooltype = configPool.PoolType;
            _oldConfigPool = configPool;
            _wwnWwpPool = new MacWwnWwpPool { PoolBlocks = new ObservableCollection<CommonPoolBlock>() };
            PoolNames = poolList;
            PoolNames.Remove(configPool.Name);
            ConfigPool = Utilities.CloneObject(configPool);
        }

        #endregion Constructors

        #region Properties

        public MacWwnWwpPool Pool
        {
            get { return _wwnWwpPool; }
            set
            {
                _wwnWwpPool = value;
                OnPropertyChanged("Pool");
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

        public override CommonPoolBlock SelectedBlock
        {
            get { return _selectedPoolBlock; }
            set
            {
                _selectedPoolBlock = value;
                OnPropertyChanged("SelectedBlock");
            }
        }

        public override ObservableCollection<CommonPoolBlock> BlockList
        {
            get { return _wwnWwpPool.PoolBlocks; }
            set
            {
                _wwnWwpPool.PoolBlocks = value;
                OnPropertyChanged("BlockList");
            }
        }

        public ObservableCollection<string> PoolNames
        {
            get { return _poolNames; }
            set { _poolNames = value; }
        }

        public override string DisplayName
        {
            get
            {
                return _pooltype == ConfigurationPoolType.WwnnPool ? "Add WWNN Blocks" : "Add WWPN Blocks";
            }
        }

        public override CalranexConfigurationPool ConfigPool
        {
            get
            {
                _configPool.PoolType = _pooltype;
                _configPool.ExtraData = GetTotalItems();
                _configPool.PoolData = Utilities.Serialize(Pool);
                _configPool.FreeItems = new List<string>();
                CloneObject(_configPool, _oldConfigPool);
                foreach (CommonPoolBlock block in BlockList)
                {
                    for (int i = 0; i < Convert.ToInt32(block.Size); i++)
                    {
                        string item = Utilities.ConvertLongToMacWwnWwpValue(Utilities.ConvertMacWwnWwpValueToLong(block.From) + i, _pooltype);
                        if (!_configPool.FreeItems.Contains(item))
                        {
                            _configPool.FreeItems.Add(item);
                        }
                    }
                }
                return _configPool;
            }
            set
            {
                _configPool = value;
                if (!String.IsNullOrEmpty(_configPool.PoolData))
                {
                    System.IO.StringReader reader = new System.IO.StringReader(_configPool.PoolData);
                    Pool = Utilities.DeSerialize<MacWwnWwpPool>(reader);
                }
                OnPropertyChanged("ConfigPool");
            }
        }

        #endregion Properties

        #region Methods

        private string GetTotalItems()
        {
            uint total = 0;
            foreach (CommonPoolBlock block in BlockList)
            {
                total = total + Convert.ToUInt32(block.Size);
            }
            return total.ToString();
        }

        public override void CloseWorkspace()
        {
            MessageBoxResult result = MessageBox.Show(Properties.Resources.AreYouSureYouWantToCancelChanges, DisplayName, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                CloseButtonHandler();
            }
        }

        public override void AddBlock()
        {
            WwnWwpPoolView blockView = new WwnWwpPoolView();
            WwnWwpPoolBlockViewModel vm = new WwnWwpPoolBlockViewModel(_pooltype, BlockList);
            blockView.DataContext = vm;
            vm.CloseButtonHandler += blockView.Close;
            blockView.ShowDialog();

            // If the cancel button is pressed or if the window is closed then ignore the From and Size block
            if (vm.IsValid && vm.isSaveClick)
            {
                BlockList.Add(vm.GetWwnWwpBlock());
            }
            OnPropertyChanged("BlockList");
        }

        public override void DeleteBlock(object param)
        {
            MessageBoxResult result = MessageBox.Show(Properties.Resources.AreYouSureToDeleteTheBlock,
                                                      Properties.Resources.ConfirmDeletion, MessageBoxButton.YesNo);
            if (SelectedBlock != null && result == MessageBoxResult.Yes)
            {
                BlockList.Remove(SelectedBlock);
            }
            OnPropertyChanged("BlockList");
        }

        public override bool CanDeleteBlock(object param)
        {
            return (SelectedBlock != null && !string.IsNullOrEmpty(SelectedBlock.Size) && BlockList.Count > 0);
        }

        public override bool IsOkToSave()
        {
            foreach (string property in ValidatedProperties)
                if (GetValidationError(property) != String.Empty)
                    return false;
            return true;
        }

        #endregion Methods

        #region Validation

        string error = String.Empty;

        static readonly string[] ValidatedProperties =
        {
            "Name",
            "Description",
            "BlockList",
        };

        /// <summary>
        /// Returns an error message indicating what is wrong with this object.
        /// </summary>
        public string Error
        {
            get { return error; }
        }

        /// <summary>
        /// Returns error message if there are any errors in any of the properties we've validated.
        /// </summary>
        public string this[string propertyName]
        {
            get { return GetValidationError(propertyName); }
        }

        /// <summary>
        /// Checks whether an error is present in any of the pool properties.
        /// </summary>
        /// <returns>A string that Contains the Error Message</returns>
        private string GetValidationError(String propertyName)
        {
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;

            error = String.Empty;
            switch (propertyName)
            {
                case "Name":
                case "Description":
                    string value = propertyName == "Name" ? Name : Description;
                    if (String.IsNullOrWhiteSpace(value))
                        error = String.Format(Properties.Resources.CannotBeEmpty, propertyName);
                    else if (Char.IsWhiteSpace(value[0]))
                        error = String.Format(Properties.Resources.InvalidString, propertyName);
                    else if (new Regex(@"\s{2,}").IsMatch(value))
                        error = "Trailing spaces not allowed";

                    if (propertyName == "Name" && PoolNames.Contains(Name))
                        error = String.Format(Properties.Resources.PoolAlreadyExists, Name);
                    break;

                case "BlockList":
                    if (BlockList.Count <= 0)
                        error = Properties.Resources.AddAtleastOneBlockToSavePool;
                    break;
            }
            return error;
        }

        #endregion Validation
    }
}
