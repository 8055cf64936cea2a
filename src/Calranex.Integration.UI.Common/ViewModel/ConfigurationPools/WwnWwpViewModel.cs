using System.Collections.ObjectModel;
using System.Windows;

using Calranex.Integration.Types;
using Calranex.Integration.UI.Common.View.ConfigurationPools;

using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace Calranex.Integration.UI.Common.ViewModel.ConfigurationPools
{
    /// <summary>
    /// Editor of a WWNN or WWPN pool: the MAC pool editor with blocks of world wide names.
    /// </summary>
    public class WwnWwpViewModel : MacPoolViewModel
    {
        #region Constructors

        /// <summary>
        /// Creates the editor of a new pool of the given type (WwnnPool or WwpnPool).
        /// </summary>
        /// <param name="pooltype">WwnnPool or WwpnPool.</param>
        /// <param name="poolList">Names of the pools that exist, to refuse a duplicate.</param>
        /// <param name="connection">Connection to the site.</param>
        public WwnWwpViewModel(ConfigurationPoolType pooltype, ObservableCollection<string> poolList, WqlConnectionManager connection)
            : base(poolList, connection)
        {
            // _poolType is set only after the base constructor has finished. Anything the base
            // constructor does with it sees its default value.
            _poolType = pooltype;
        }

        /// <summary>
        /// Creates the editor of a pool read from the site.
        /// </summary>
        public WwnWwpViewModel(CalranexConfigurationPool configPool, ObservableCollection<string> poolList, WqlConnectionManager connection)
            : base(configPool, poolList, connection)
        {
            _poolType = configPool.PoolType;
        }

        #endregion Constructors

        #region Methods

        public override string DisplayName
        {
            get
            {
                // Every type other than WwnnPool is labelled as WWPN.
                return _poolType == ConfigurationPoolType.WwnnPool ? "Add WWNN Blocks" : "Add WWPN Blocks";
            }
        }

        public override void CloseWorkspace()
        {
            MessageBoxResult result = MessageBox.Show(Properties.Resources.AreYouSureYouWantToCancelChanges, DisplayName, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                // Only Yes closes the editor. No leaves it open with its changes.
                CloseButtonHandler();
            }
        }

        public override void AddBlock()
        {
            WwnWwpPoolView blockView = new WwnWwpPoolView();
            WwnWwpPoolBlockViewModel vm = new WwnWwpPoolBlockViewModel(_poolType, BlockList);
            blockView.DataContext = vm;
            vm.CloseButtonHandler += blockView.Close;
            // ShowDialog blocks until the dialog closes, so the checks below see its final state.
            blockView.ShowDialog();

            // If the cancel button is pressed or if the window is closed then ignore the From and Size block
            if (vm.IsValid && vm.isSaveClick)
            {
                BlockList.Add(vm.GetWwnWwpBlock());
            }
            // Raised even when nothing was added.
            OnPropertyChanged("BlockList");
        }

        #endregion Methods
    }
}
