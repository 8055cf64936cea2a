/*
 * Abstract base for the pool editor view models, generic over the block type T shown in the
 * editor's list. Derived classes supply the pool's name, description, blocks and serialized
 * ConfigPool, plus the add, delete, validate and close operations, and this class wires those into
 * lazily created ICommand properties for the view to bind. Saving runs IsOkToSave, reads
 * ConfigPool once, removes every used item from the free list, writes the pool through a
 * ConfigMgrWrapper built from the stored WQL connection, and then invokes CloseButtonHandler. The
 * view must assign CloseButtonHandler before any command that closes the window runs, because it
 * is invoked without a null check.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

using Calranex.Integration.Common;
using Calranex.Integration.ConfigurationManager;
using Calranex.Integration.Types;

using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Calranex.Integration.UI.Common.Command;
using System.ComponentModel;

namespace Calranex.Integration.UI.Common.ViewModel.ConfigurationPools
{
    public abstract class BasePoolViewModel<T> : NotifyPropertyChanged
    {
        public delegate void CloseButtonHandlerDelegate ();
        /// <summary>
        /// Set by the owner of the window, typically to the window's Close method, and invoked
        /// after a successful save or from the derived CloseWorkspace.
        /// </summary>
        public CloseButtonHandlerDelegate CloseButtonHandler;

        /// <summary>
        /// Only set by the connection constructor; SaveWorkspace passes it to ConfigMgrWrapper, so
        /// view models built with the parameterless constructor hand it a null connection.
        /// </summary>
        WqlConnectionManager connectionManager;

        #region Constructor

        public BasePoolViewModel ()
        {
            // The abstract ConfigPool setter is a virtual call, so the derived override runs here
            // before the derived constructor body and before its field initialisers have been
            // completed by its own constructor code.
            ConfigPool = new CalranexConfigurationPool ();
        }

        public BasePoolViewModel (WqlConnectionManager wqlConnection)
        {
            connectionManager = wqlConnection;
        }

        #endregion Constructor

        #region Properties

        #region Abstract Properties

        public abstract string DisplayName
        {
            get;
        }

        public abstract string Name
        {
            get;
            set;
        }

        public abstract string Description
        {
            get;
            set;
        }

        public abstract CalranexConfigurationPool ConfigPool
        {
            get;
            set;
        }

        public abstract T SelectedBlock
        {
            get;
            set;
        }

        public abstract ObservableCollection<T> BlockList
        {
            get;
            set;
        }

        #endregion

        #endregion Properties

        #region Abstract Methods

        public abstract bool IsOkToSave ();

        public abstract void CloseWorkspace ();

        public abstract void AddBlock ();

        public abstract void DeleteBlock (object param);

        public abstract bool CanDeleteBlock (object param);

        #endregion Abstract Methods

        #region Command Properties

        private ICommand _saveCommand;
        /// <summary>
        /// The save pool command contains the reference to method which will save a Pool
        /// </summary>
        public virtual ICommand SaveCommand
        {
            get
            {
                // The command is built on first read and cached, so every binding shares one
                // instance.
                if (_saveCommand == null)
                {
                    _saveCommand = new CustomCommand (SaveWorkspace, true);
                }
                return _saveCommand;
            }
        }

        private ICommand _cancelCommand;
        /// <summary>
        /// The cancel command contains the reference to method which will close the pool window
        /// </summary>
        public virtual ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    _cancelCommand = new CustomCommand (CloseWorkspace, true);
                }
                return _cancelCommand;
            }
        }

        private ICommand _addBlockCommand;
        /// <summary>
        /// The add block command contains the reference to method which will add a block
        /// </summary>
        public virtual ICommand AddBlockCommand
        {
            get
            {
                if (_addBlockCommand == null)
                {
                    _addBlockCommand = new CustomCommand (AddBlock, true);
                }
                return _addBlockCommand;
            }
        }

        private ICommand _deleteBlockCommand;
        /// <summary>
        /// The delete block command contains the reference to method which will delete a block based on predicate.
        /// </summary>
        public virtual ICommand DeleteBlockCommand
        {
            get
            {
                if (_deleteBlockCommand == null)
                {
                    // Built from DeleteBlock together with CanDeleteBlock, so the delete button's
                    // enabled state follows the derived class's predicate, while the other
                    // commands are created with a fixed true flag.
                    _deleteBlockCommand = new RelayCommand<object> (DeleteBlock, CanDeleteBlock);
                }
                return _deleteBlockCommand;
            }
        }

        #endregion Command Properties

        #region Methods

        public void SaveWorkspace ()
        {
            // When validation fails, nothing is written and the window stays open; only the error
            // message box is shown.
            if (IsOkToSave ())
            {
                ConfigMgrWrapper wrapper = new ConfigMgrWrapper (connectionManager);
                // Reading ConfigPool can run derived logic that re-serializes the blocks and
                // rebuilds FreeItems, so it is read once and the same object is then pruned and
                // saved.
                CalranexConfigurationPool pool = ConfigPool;
                if (pool.UsedItems != null)
                {
                    // List.Remove drops only the first match, so an item is fully pruned only if
                    // FreeItems holds it once; the MAC editor's getter adds each item a single
                    // time.
                    pool.UsedItems.ForEach (x => pool.FreeItems.Remove (x));
                }
                wrapper.SaveCalranexConfigurationPool (pool);
                // Closing happens only after SaveCalranexConfigurationPool returns, so an
                // exception from the save leaves the window open.
                CloseButtonHandler ();
            }
            else
            {
                MessageBox.Show (Properties.Resources.InvalidValuesEntered,
                                 Properties.Resources.IMCConfigurationPoolManager,
                                 MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Shallow copy of eight fields from inPool onto outPool: FreeItems and UsedItems are
        /// assigned by reference, so both pools share the same list objects afterwards and later
        /// edits to one list show in the other.
        /// </summary>
        public void CloneObject (CalranexConfigurationPool inPool, CalranexConfigurationPool outPool)
        {
            outPool.Name = inPool.Name;
            outPool.Description = inPool.Description;
            outPool.ExtraData = inPool.ExtraData;
            outPool.FreeItems = inPool.FreeItems;
            outPool.UsedItems = inPool.UsedItems;
            outPool.ID = inPool.ID;
            outPool.PoolData = inPool.PoolData;
            outPool.PoolType = inPool.PoolType;
        }

        #endregion Methods
    }
}
