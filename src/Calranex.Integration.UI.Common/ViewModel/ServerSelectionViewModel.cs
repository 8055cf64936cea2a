/*
 * Wizard step for choosing servers from ServerList. Each server carries its own IsSelected flag.
 * SelectAll pushes one value to every server, and CheckBox_CheckedChanged recomputes SelectAll
 * from the servers when one of them changes. Moving forward needs at least one selected server,
 * and moving back clears all flags and drops the list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Calranex.Integration.Common;
using Calranex.Integration.Types;
using static Calranex.Imc.MgmtIf;
using Calranex.Integration.UI.Common.Command;
using System.Windows;
using Calranex.Integration.UI.Common.PoolData;
using System.ComponentModel;
using Calranex.Integration.UI.Common.View.ConfigurationPools;
using Calranex.Integration.UI.Common.Properties;

namespace Calranex.Integration.UI.Common.ViewModel
{
    public class ServerSelectionViewModel : WizardControlViewModelBase
    {
        bool _selectAll = false;
       
        public ObservableCollection<CalranexUCSServer> ServerList
        {
            get;
            set;
        }

        #region PROPERTIES

        public override string DisplayName
        {
            get
            {
                return "Select Servers";
            }
        }

        /// <summary>
        /// Returns null when there is no list and an empty list when nothing is selected.
        /// </summary>
        public List<CalranexUCSServer> SelectedServers
        {
            get
            {
                if (ServerList != null)
                {
                    return (from x in ServerList where x.IsSelected == true select x).ToList();
                }
                return null;
            }
        }

        public bool SelectAll
        {
            get
            {
                return _selectAll;
            }
            set
            {
                _selectAll = value;

                if (ServerList != null)
                {
                    foreach (CalranexUCSServer server in ServerList)
                    {
                        server.IsSelected = value;
                    }
                }
                OnPropertyChanged("SelectAll");
            }
        }
        #endregion

        #region PUBLIC FUNCTIONS

        /// <summary>
        /// Has the shape of a PropertyChangedEventHandler. It writes the field rather than
        /// SelectAll so that refreshing the select-all checkbox does not reset every server's flag.
        /// </summary>
        public void CheckBox_CheckedChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ServerList != null)
            {
                // True only when every server is selected; an empty list also counts as all
                // selected.
                if (ServerList.All(x=>x.IsSelected == true))
                {
                    _selectAll = true;
                }
                else
                {
                    _selectAll = false;
                }

                OnPropertyChanged("SelectAll");
            }
        }


        #endregion

        #region INTERFACE IMPLEMENTATIONS

        public override bool IsValidToMoveNext()
        {
            if (ServerList == null)
            {
                ErrorMessage = "Select a server to continue";
                return false;
            }
            if (ServerList.Any(x => x.IsSelected == true))
            {
                return true;
            }
            else
            {
                ErrorMessage = "Select a server to continue";
                return false;
            }
        }

        public override bool IsValidToMoveBack()
        {
            // Clearing SelectAll first unchecks every server before the list is dropped.
            SelectAll = false;
            ServerList = null;
            return true;
        }      

        #endregion
    }
}
