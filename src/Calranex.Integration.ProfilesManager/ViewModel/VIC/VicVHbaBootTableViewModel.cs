/*
 * Manages the list of Fibre Channel boot table entries for one named host FC interface of a VIC
 * adaptor in a profile XML document. The constructor finds the adaptorUnit by unique index and
 * then the interface by name. Every read of entries uses one XPath query, so positions in the BT
 * list match positions in the node list that Edit and Delete index into. Add, Edit and Delete each
 * open or confirm through a dialog, change the XML, then clear the cached list and raise change
 * notifications so the view rebuilds it. The selected position and a focus flag are saved before
 * each operation and restored after it.
 */
using Calranex.Imc;
using Calranex.Integration.ProfilesManager.View.VIC;
using Calranex.Integration.Types;
using Calranex.Integration.UI.Common.Command;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml;

namespace Calranex.Integration.ProfilesManager.ViewModel.VIC
{
    class VicVHbaBootTableViewModel : NotifyPropertyChanged
    {
        /// <summary> 
        /// Declare empty and private variable for VicName 
        /// </summary>
        private string _vicName = string.Empty;
        private XmlNode _nodeProperty;
        private XmlNode _selectedVicAdaptorNode;
        private XmlDocument ProfileXml;
        private int _vBtIdx;
        private VicVHbaBootTableEntryView vHbaBootTableEntryView;

        #region CUSTOM BOOT TABLE

        /// <summary>
        /// Constructor for VicVHbaBootTableViewModel Class.
        /// </summary>
        public VicVHbaBootTableViewModel(ref XmlDocument profileXml, string name, VicAdaptorConfig vicAdaptor)
        {
            _vicName = name;
            ProfileXml = profileXml;
            // Find the selected VicAdaptor node in profileXml 
            _selectedVicAdaptorNode = profileXml.SelectSingleNode(string.Format("//adaptorUnit[@uniqueIndex='{0}']", vicAdaptor.UniqueID));
            // From _selectedVicAdaptorNode find the particular node corresponding to the port selected <adaptorHostFCIf> 
            _nodeProperty = _selectedVicAdaptorNode.SelectSingleNode(string.Format("adaptorHostFcIf[@name='{0}']", name));
            AddCommand = new CustomCommand(() => { AddBootTableEntry(); }, true);
            EditCommand = new CustomCommand(() => { EditBootTableEntry(); }, true);
            DeleteCommand = new CustomCommand(() => { DeleteBootTableEntry(); }, true);
            CloseCommand = new CustomCommand(new System.Action<object>(CloseBootTableWindow), true);

            IsUserNameFocusedBT = true;
            OnPropertyChanged("IsUserNameFocusedBT");
        }

        /// <summary>
        /// Gets or sets the event handler for the Add Boot Entry command.
        /// </summary>
        public CustomCommand AddCommand { get; set; }
        /// <summary>
        /// Gets or sets the event handler for the Edit Boot Entry command.
        /// </summary>
        public CustomCommand EditCommand { get; set; }

        /// <summary> 
        /// Validation for config limit
        /// </summary>
        public bool HasMaximumBT
        {
            // True while there are fewer than four entries, so a binding can allow adding up to
            // four.
            get
            {
                return BT.Count < 4 ? true : false;
            }
        }

        /// <summary> Gets or sets the Vic BootTable Selected IDX. </summary>
        public int SelectedvBtIDX
        {
            // A stored -1 is reported as 0, so the first entry is used when nothing is selected or
            // after the last entry is deleted.
            get { return _vBtIdx == -1 ? 0 : _vBtIdx; }
            set
            {
                _vBtIdx = value;
                OnPropertyChanged("SelectedvBtIDX");
                OnPropertyChanged("vBtCanDelete");
                OnPropertyChanged("vBtCanEdit");
            }
        }

        /// <summary>
        /// Gets or sets whether boot table entries can be deleted.
        /// </summary>
        public bool vBtCanDelete
        {
            get
            {
                if (BT.Count() > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            set
            {
                OnPropertyChanged("vBtCanDelete");
            }
        }

        /// <summary>
        /// Gets or sets whether boot table entries can be edited.
        /// </summary>
        public bool vBtCanEdit
        {
            get
            {
                if (BT.Count() > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                OnPropertyChanged("vBtCanEdit");
            }
        }

        /// <summary>
        /// Adds new Boot Entry
        /// </summary>
        public void AddBootTableEntry()
        {
            // The new node is built outside the tree and joins the document only if the dialog
            // returns true, so a cancelled add leaves the XML unchanged.
            XmlNode newbtNode = ProfileXml.CreateNode(XmlNodeType.Element, "adaptorFcBootTable", null);
            newbtNode.Attributes.Append(ProfileXml.CreateAttribute("index"));
            newbtNode.Attributes.Append(ProfileXml.CreateAttribute("targetWwpn"));
            newbtNode.Attributes.Append(ProfileXml.CreateAttribute("bootLun"));
            newbtNode.Attributes.Append(ProfileXml.CreateAttribute("rn"));
            XmlNodeList tempNodes = _selectedVicAdaptorNode.SelectNodes(string.Format("adaptorHostFcIf[@name='{0}']//adaptorFcBootTable", _vicName));
            int newIndex = 0;
            // Finds the lowest unused index: with existing indexes 0, 1 and 3, newIndex becomes 2.
            while (tempNodes.Cast<XmlNode>().Any(n => n.Attributes["index"] != null && n.Attributes["index"].Value == System.Convert.ToString(newIndex)))
            {
                newIndex++;
            }
            newbtNode.Attributes["index"].Value = System.Convert.ToString(newIndex);
            VicVHbaBootTableEntryViewModel customWindowVM = new VicVHbaBootTableEntryViewModel(ref newbtNode, "Add");
            VicVHbaBootTableEntryView entryDialog = new VicVHbaBootTableEntryView();
            entryDialog.DataContext = customWindowVM;


            IsUserNameFocusedBT = false;
            int storedIndex = SelectedvBtIDX;
            OnPropertyChanged("IsUserNameFocusedBT");

            if (entryDialog.ShowDialog() == true)
            {
                XmlNode vHBHostEthIfNode = _selectedVicAdaptorNode.SelectSingleNode(string.Format("adaptorHostFcIf[@name='{0}']", _vicName));
                vHBHostEthIfNode.AppendChild(newbtNode);
                // Clearing the cache makes the next BT read rebuild the list from the XML,
                // including the new node.
                _bT = null;
                OnPropertyChanged("BT");

                SelectedvBtIDX = storedIndex;
                OnPropertyChanged("SelectedvBTIDX");
                IsUserNameFocusedBT = true;
                OnPropertyChanged("IsUserNameFocusedBT");

                OnPropertyChanged("HasMaximumBT");

            }

        }


        /// <summary>
        /// Edit Boot Entry
        /// </summary>
        public void EditBootTableEntry()
        {
            // Uses the list position, not the index attribute, to pick the node; both come from
            // the same query, so they line up.
            _nodeProperty = _selectedVicAdaptorNode.SelectNodes(string.Format("adaptorHostFcIf[@name='{0}']//adaptorFcBootTable", _vicName))[SelectedvBtIDX];
            VicVHbaBootTableEntryViewModel customWindowVM = new VicVHbaBootTableEntryViewModel(ref _nodeProperty, "Edit");
            VicVHbaBootTableEntryView entryDialog = new VicVHbaBootTableEntryView();
            entryDialog.DataContext = customWindowVM;

            IsUserNameFocusedBT = false;
            int storedIndex = SelectedvBtIDX;
            OnPropertyChanged("IsUserNameFocusedBT");

            // The result is not checked: the entry dialog changes the node only when saved, so
            // rebuilding the list either way shows the current XML.
            entryDialog.ShowDialog();
            _bT = null;
            OnPropertyChanged("BT");

            // Restore the selected index after the edit operation
            SelectedvBtIDX = storedIndex;
            OnPropertyChanged("SelectedvBTIDX");

            IsUserNameFocusedBT = true;
            OnPropertyChanged("IsUserNameFocusedBT");
        }

        /// <summary>
        /// Gets or sets the event handler for the Delete Boot Entry command.
        /// </summary>
        public CustomCommand DeleteCommand { get; set; }

        public void DeleteBootTableEntry()
        {
            // Message box for confirm delete
            if (MessageBox.Show("Delete selected boot entries?", "", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.Cancel)
            {
                return;
            }
            // Only the single entry at the selected position is removed.
            XmlNode deleteNode = _selectedVicAdaptorNode.SelectNodes(string.Format("adaptorHostFcIf[@name='{0}']//adaptorFcBootTable", _vicName))[SelectedvBtIDX];

            IsUserNameFocusedBT = false;
            int storedIndex = SelectedvBtIDX;
            OnPropertyChanged("IsUserNameFocusedBT");

            deleteNode.ParentNode.RemoveChild(deleteNode);

            _bT = null;
            OnPropertyChanged("BT");
            OnPropertyChanged("vBTCanDelete");
            OnPropertyChanged("vBTCanDEdit");

            // Correct index
            if (storedIndex < BT.Count)
            {
                SelectedvBtIDX = storedIndex;
            }
            else
            {
                SelectedvBtIDX = storedIndex - 1;
            }
            OnPropertyChanged("SelectedvBTIDX");

            IsUserNameFocusedBT = true;
            OnPropertyChanged("IsUserNameFocusedBT");

            OnPropertyChanged("HasMaximumBT");
        }

        /// <summary>
        /// Gets or sets the event handler for the Close command.
        /// </summary>
        public CustomCommand CloseCommand { get; set; }

        public void CloseBootTableWindow(object parameter)
        {
            Window win = parameter as Window;
            if (win != null)
            {
                win.Close();
            }
        }

        #endregion Boot Table Code Port

        #region BootTable

        /// <summary>
        /// Cache for BT; null means it must be rebuilt from the XML.
        /// </summary>
        List<BootTableConfig> _bT;

        public List<BootTableConfig> BT
        {
            get
            {
                if (_bT == null)
                {
                    // The Index shown is the entry's position in the list, not its index
                    // attribute, so the two can differ.
                    _bT = new System.Collections.Generic.List<BootTableConfig>();
                    XmlNodeList tempNodes = _selectedVicAdaptorNode.SelectNodes(string.Format("adaptorHostFcIf[@name='{0}']//adaptorFcBootTable", _vicName));
                    for (int i = 0; i < tempNodes.Count; i++)
                    {
                        var node = tempNodes[i];
                        _bT.Add(new BootTableConfig
                        {
                            Index = System.Convert.ToString(i),
                            Wwpn = node.Attributes["targetWwpn"].Value,
                            LUN = node.Attributes["bootLun"].Value
                        });
                    }

                }
                return _bT;
            }
            // The setter ignores the value and only raises a change notification.
            set
            {
                OnPropertyChanged("BT");
            }
        }
        #endregion BootTable
        /// <summary>
        /// Gets or sets isUserNameFocusedUserList.
        /// </summary>
        public bool IsUserNameFocusedBT { get; set; }

    }
}
