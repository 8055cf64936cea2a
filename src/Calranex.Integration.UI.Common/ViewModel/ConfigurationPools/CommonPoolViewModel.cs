/*
 * View model that edits one configuration pool as a list of CommonPoolBlock items. The blocks live
 * inside a CommonPool; the name, ID, description and pool type live in a
 * CalranexConfigurationPool. Whenever ConfigPool is read, the CommonPool is serialized into the
 * configuration pool's PoolData. Whenever ConfigPool is assigned, non-empty PoolData is
 * deserialized back into Pool. Property setters raise change notifications so bound views refresh.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

using Calranex.Integration.Types;
using Calranex.Integration.Common;
using Calranex.Integration.UI.Common.View.ConfigurationPools;

namespace Calranex.Integration.UI.Common.ViewModel.ConfigurationPools
{
    public class CommonPoolViewModel : BasePoolViewModel<CommonPoolBlock>
    {
        private CommonPool _pool;
        private CommonPoolBlock _selectedBlock;
        private CalranexConfigurationPool _configPool;


        /// <summary>
        /// _pool must exist before BlockList is assigned, because the BlockList setter writes into
        /// _pool.PoolBlocks. This constructor leaves PoolType at its default value.
        /// </summary>
        public CommonPoolViewModel ()
        {
            // Initialize the Pool
            _pool = new CommonPool ();
            _configPool = new CalranexConfigurationPool ();
            BlockList = new ObservableCollection<CommonPoolBlock> ();

        }

        /// <summary>
        /// Sets PoolType on a fresh configuration pool; as in the other constructor, _pool is
        /// created before BlockList is assigned.
        /// </summary>
        public CommonPoolViewModel (ConfigurationPoolType poolType)
        {
            _configPool = new CalranexConfigurationPool ();
            _configPool.PoolType = poolType;
            // Initialize the Pool
            _pool = new CommonPool ();

            BlockList = new ObservableCollection<CommonPoolBlock> ();
        }

        /// <summary>
        /// The Pool
        /// </summary>
        public CommonPool Pool
        {
            get
            {
                return _pool;
            }

            set
            {
                _pool = value;
                OnPropertyChanged ("Pool");
            }
        }

        public override string DisplayName
        {
            get
            {
                string displayName = string.Empty;
                switch (ConfigPool.PoolType)
                {
                    case ConfigurationPoolType.GenericPool:
                        break;
                    case ConfigurationPoolType.MacPool:
                        break;
                    case ConfigurationPoolType.UuIdPool:
                        break;
                    case ConfigurationPoolType.IpPool:
                        break;
                    case ConfigurationPoolType.WwnPool:
                        break;
                }
                return displayName;
            }
        }

        /// <summary>
        /// Id, Name and Description read and write the current _configPool directly, so assigning
        /// ConfigPool changes what they return without raising their own notifications.
        /// </summary>
        public string Id
        {
            get
            {
                return _configPool.ID;
            }
            set
            {
                _configPool.ID = value;                
                OnPropertyChanged ("Id");
            }
        }

        public override string Name
        {
            get
            {
                return _configPool.Name;
            }
            set
            {
                _configPool.Name = value;
                OnPropertyChanged ("Name");
            }
        }

        public override string Description
        {
            get
            {
                return _configPool.Description;
            }
            set
            {
                _configPool.Description = value;
                OnPropertyChanged ("Description");
            }
        }

        #region UuID Block

        public override CommonPoolBlock SelectedBlock
        {
            get
            {
                return _selectedBlock;
            }
            set
            {
                _selectedBlock = value;
                OnPropertyChanged ("SelectedBlock");
            }
        }

        /// <summary>
        /// Reads and writes the block collection owned by _pool, so replacing Pool also replaces
        /// the list this property returns.
        /// </summary>
        public override ObservableCollection<CommonPoolBlock> BlockList
        {
            get
            {
                return _pool.PoolBlocks;
            }
            set
            {
                _pool.PoolBlocks = value;
                OnPropertyChanged ("BlockList");
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Every read re-serializes Pool into PoolData, so the returned object reflects the current
        /// blocks. DisplayName and AddBlock also read this property, so they trigger the same
        /// serialization.
        /// </summary>
        public override CalranexConfigurationPool ConfigPool
        {
            get
            {
                _configPool.PoolData = Utilities.Serialize (Pool);
                // Save serialized form to _Pool data
                return _configPool;
            }
            set
            {
                _configPool = value;
                // With null or empty PoolData, the existing Pool and its blocks are kept;
                // otherwise the deserialized pool replaces them through the Pool setter, which
                // raises "Pool".
                if (!String.IsNullOrEmpty (_configPool.PoolData))
                {
                    System.IO.StringReader reader = new System.IO.StringReader (_configPool.PoolData);
                    Pool = Utilities.DeSerialize<CommonPool> (reader);

                }
                OnPropertyChanged ("ConfigPool");
            }
        }

        /// <summary>
        /// Closing delegates entirely to CloseButtonHandler.
        /// </summary>
        public override void CloseWorkspace ()
        {
            CloseButtonHandler ();
        }

        public override void AddBlock ()
        {
            switch (ConfigPool.PoolType)
            {
                case ConfigurationPoolType.GenericPool:
                    break;
                case ConfigurationPoolType.MacPool:
                    break;
                case ConfigurationPoolType.UuIdPool:
                    break;
                case ConfigurationPoolType.IpPool:
                    break;
                case ConfigurationPoolType.WwnPool:
                    break;
            }
        }

        /// <summary>
        /// The param argument is ignored; only SelectedBlock is removed, and removing it leaves
        /// SelectedBlock unchanged.
        /// </summary>
        public override void DeleteBlock (object param)
        {
            if (SelectedBlock != null)
            {
                BlockList.Remove (SelectedBlock);
            }
        }   

        public override bool CanDeleteBlock (object param)
        {
            // Deletion requires a selected block whose Size is non-empty and a non-empty list. For
            // example, a selected block with Size null or "" disables delete even though it is in
            // the list.
            return (SelectedBlock != null && !string.IsNullOrEmpty (SelectedBlock.Size) && BlockList.Count > 0);

        }

        /// <summary>
        /// Saving is never blocked by validation here.
        /// </summary>
        public override bool IsOkToSave ()
        {
            return true;

        }
        #endregion Methods
    }
}
