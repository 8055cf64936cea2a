/*
 * Edits one VIC adapter configuration profile held as an XmlDocument. The constructor loads the
 * document from the given profile text or, when that is empty, from a built-in template resource.
 * Choosing an adaptor in VicAdaptors sets selectedVicAdaptor, which finds the matching adaptorUnit
 * node and its PoolInfo child; most other properties then read or write attributes under those two
 * nodes. Setting the adaptor node drops the cached vNIC, vHBA and VMFex lists so their getters
 * rebuild them from that node. The edit dialogs receive the document and hand one back, which is
 * stored through the ProfileXml setter so the caches reset again. IDataErrorInfo and IsValidated
 * check the name, the description, the VMFex count, the pool choices and the default vNIC and vHBA
 * counts.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Xml;

using Calranex.Imc;
using Calranex.Integration.UI.Common.Command;
using Calranex.Integration.Common;
using Calranex.Integration.Types;
using Calranex.Integration.ProfilesManager.View.VIC;
using Calranex.Integration.ProfilesManager.Properties;
using Calranex.Integration.ProfileManager.Model;
using Calranex.Integration.UI.Common.View.ConfigurationPools;
using Calranex.Integration.UI.Common.ViewModel.ConfigurationPools;
using System.ComponentModel;

namespace Calranex.Integration.ProfilesManager.ViewModel.VIC
{
    /// <summary>
    /// Raises property-change notifications by name through the NotifyPropertyChanged base. Many
    /// setters also notify related properties, so a bound view re-reads values that come straight
    /// from the XML.
    /// </summary>
    public class VicConfigurationViewModel : NotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Profiles of the VicAdapter type, fetched through CMWrapper when VicProfileNameList is
        /// first read. While the fetch keeps returning null, it is tried again on each read.
        /// </summary>
        List<CalranexConfigurationProfile> _vicProfileList = null;
        private string _profileName = string.Empty;

        /// <summary>
        /// Profiledata is the profile XML text; null or empty starts from the template. The
        /// commands are built after the document is loaded, so each of them runs against a loaded
        /// document.
        /// </summary>
        public VicConfigurationViewModel(string Profiledata)
        {
            ProfileData = Profiledata;
            RetrieveXmlFile(false);
            cmdAddVicAdaptor = new CustomCommand(() => AddVicAdaptor());
            cmdDeleteVicAdaptor = new CustomCommand(() => DeleteVicAdaptor());
            cmdModifyVicAdaptor = new CustomCommand(() => ModifyVicAdaptor());
            DeleteCommand = new CustomCommand(() => DeletevNIC());
            ResetToDefaultsCmd = new CustomCommand(() => ResetToDefaults());
            // vNICAddCloneShow and AddCloneShow receive the command parameter, which must be a
            // string naming the task, such as "add" or "show".
            vNicAddCloneShowCmd = new CustomCommand(vNICAddCloneShow);
            VHbasDeleteCommand = new CustomCommand(() => DeletevHBA());
            VHbasBootTable = new CustomCommand(() => BootTable());
            vHbasAddCloneShow = new CustomCommand(AddCloneShow);
            ApplyusNICSettingsCmd = new CustomCommand(ApplyusNICSettings);
        }

        /// <summary>
        /// Opens the usNIC dialog for the selected vNIC on the current document and adaptor, and
        /// does nothing when no vNIC is selected. ShowDialog blocks until the window closes. The
        /// dialog's document is then stored through the ProfileXml setter, so the vNIC and vHBA
        /// lists are rebuilt on the next read.
        /// </summary>
        private void ApplyusNICSettings()
        {
            if (SelectedvNIC != null)
            {
                usNicConfigurationView usNICConfigurationWindow = new usNicConfigurationView();

                usNicViewModel vm = new usNicViewModel(SelectedvNIC.Name, ProfileXml, selectedVicAdaptor);

                usNICConfigurationWindow.DataContext = vm;
                usNICConfigurationWindow.ShowDialog();
                ProfileXml = vm.ProfileXml;
            }
        }

        #region Xml

        /// <summary>
        /// gets profile name
        /// </summary>
        public string ProfileName
        {
            get
            {
                return _profileName;
            }
            set
            {
                // The value must not be null because it is trimmed. Trimming means validation
                // compares the trimmed text, so " abc " clashes with an existing "abc".
                _profileName = value.Trim();
                OnPropertyChanged("ProfileName");
            }
        }

        /// <summary>
        /// List of Vic profile names
        /// </summary>
        public ObservableCollection<string> VicProfileNameList
        {
            // Builds a fresh collection on each read from the cached profile list. With ProfileId
            // set, the profile whose ProfileID equals it is left out, so the profile being edited
            // never counts as a duplicate of itself. With ProfileId null, every name is returned.
            // Example: profiles A (id 1) and B (id 2) with ProfileId "1" give [B].
            get
            {
                if (_vicProfileList == null)
                { _vicProfileList = ExecutionContextData.Instance.CMWrapper.GetConfigurationProfileListByProfileType(ConfigurationProfileType.VicAdapter); }
                // No profiles of this type, or a fetch that returned null, yields an empty list,
                // so the duplicate-name rule cannot fire.
                if (_vicProfileList == null || _vicProfileList.Count == 0)
                { return new ObservableCollection<string>();}

                List<string> strvicProfileNameList = new List<string>();

                if (ProfileId != null)
                {
                    //Exclude current Profile Name from profile name list
                    strvicProfileNameList = _vicProfileList.Where(i => !i.ProfileID.Equals(ProfileId)).Select(x => x.ProfileName).ToList();
                }
                else
                {
                    strvicProfileNameList = _vicProfileList.Select(x => x.ProfileName).ToList();
                }
                return new ObservableCollection<string>(strvicProfileNameList);
            }
        }
        public CustomCommand vNicAddCloneShowCmd { get; set; }

        public CustomCommand DeleteCommand { get; set; }

        public CustomCommand ResetToDefaultsCmd { get; set; }

        /// <summary>
        /// Compared with each ProfileID in VicProfileNameList; null leaves no profile out.
        /// </summary>
        public string ProfileId
        {
            get;
            set;
        }

        public CustomCommand cmdAddVicAdaptor { get; set; }
        public CustomCommand VHbasDeleteCommand { get; set; }
        public CustomCommand VHbasBootTable { get; set; }
        public CustomCommand vHbasAddCloneShow { get; set; }

        public CustomCommand cmdDeleteVicAdaptor { get; set; }

        public CustomCommand cmdModifyVicAdaptor { get; set; }

        public CustomCommand ApplyusNICSettingsCmd { get; set; }

        /// <summary>
        /// Read only by RetrieveXmlFile; ResetToDefaults sets it to null so the template is used.
        /// </summary>
        public string ProfileData { get; set; }

        /// <summary>
        /// The document that every edit goes into. Its setter is where the vNIC and vHBA caches are
        /// dropped, so code that replaces the document, including the documents the dialogs return,
        /// has to go through it rather than through _profileXml.
        /// </summary>
        public XmlDocument ProfileXml
        {
            get
            {
                return _profileXml;
            }
            set
            {
                _profileXml = value;
                // Clearing the cache before raising vNICs makes that getter rebuild from scratch
                // instead of refreshing old entries by name.
                _vnics = null;
                OnPropertyChanged("vNICs");
                OnPropertyChanged("CanDelete");
                OnPropertyChanged("SelectedvNIC");

                _vhbas = null;
                OnPropertyChanged("vHBAs");
                OnPropertyChanged("SelectedvHbaIDX");
                OnPropertyChanged("vHbasCanDelete");
            }
        }

        /// <summary>
        /// ModifyVicAdaptor
        /// </summary>
        void ModifyVicAdaptor()
        {
            // Opens the adaptor dialog on the selected adaptorUnit node and stores the returned
            // document. Raising VicAdaptors then makes its getter rebuild the adaptor list and
            // either keep or re-pick the selection.
            AddVicAdaptorView adaptorview = new AddVicAdaptorView();
            AddVicAdaptorViewModel adaptorvm = new AddVicAdaptorViewModel(ProfileXml, SelectedVicAdaptorNode);
            adaptorview.DataContext = adaptorvm;
            adaptorview.ShowDialog();
            this.ProfileXml = adaptorvm.ProfileXml;
            OnPropertyChanged("VicAdaptors");
            OnPropertyChanged("canDeleteVicAdaptor");
        }

        /// <summary>
        /// DeleteVicAdaptor
        /// </summary>
        void DeleteVicAdaptor()
        {
            // Removes the node from the live document. On the following VicAdaptors notification
            // the getter rebuilds the list, finds no entry with the deleted uniqueIndex, and
            // selects the first remaining adaptor.
            SelectedVicAdaptorNode.ParentNode.RemoveChild(SelectedVicAdaptorNode);
            OnPropertyChanged("VicAdaptors");
            OnPropertyChanged("canDeleteVicAdaptor");
        }

        public bool canDeleteVicAdaptor
        {
            get
            {
                // Reading VicAdaptors first rebuilds _lstvicadaptors from the document, so the
                // count checked next is current. Example: two adaptorUnit nodes give true and one
                // gives false. The setter ignores its value and only raises the notification.
                if (this.VicAdaptors == null) return false;
                if (_lstvicadaptors.Count <= 1) return false;
                return true;
            }
            set
            {
                OnPropertyChanged("canDeleteVicAdaptor");
            }
        }

        /// <summary>
        /// Setting xml file
        /// </summary>
        void RetrieveXmlFile(bool vntagMode)
        {
            // Writes the _profileXml field directly and bypasses the ProfileXml setter, so the
            // vNIC and vHBA caches are not cleared here; ResetToDefaults assigns ProfileXml
            // afterwards for that reason. Both callers in this class pass false. Malformed profile
            // text makes LoadXml throw an XmlException.
            if (!string.IsNullOrEmpty(ProfileData))
            {
                _profileXml = new XmlDocument();
                _profileXml.LoadXml(ProfileData);
            }
            else
            {
                string strVicXml;
                if (vntagMode)
                    strVicXml = Resources.VIC_Config_vntg;
                else
                    strVicXml = Resources.VIC_Config;

                _profileXml = new XmlDocument();
                _profileXml.LoadXml(strVicXml);
            }
            // Lets a bound list read the adaptors from the new document, which selects an adaptor
            // and sets its nodes.
            OnPropertyChanged("VicAdaptors");
        }

        /// <summary>
        /// Replaces the child elements of the selected adaptorUnit with those of the first
        /// adaptorUnit in the chosen template. The adaptorUnit element and its own attributes, such
        /// as uniqueIndex and pciSlot, are kept. The vNIC, vHBA and pool settings under the adaptor
        /// are replaced by the template's.
        /// </summary>
        void changeXmlBasedonVntag(bool vntagMode)
        {
            string strVicXml;
            if (vntagMode)
                strVicXml = Resources.VIC_Config_vntg;
            else
                strVicXml = Resources.VIC_Config;

            XmlDocument _xmlNewData = new XmlDocument();
            _xmlNewData.LoadXml(strVicXml);
            int count = SelectedVicAdaptorNode.ChildNodes.Count;
            // ChildNodes is live, so removing the first child shifts the rest down. Removing index
            // 0 count times empties the node. Example: three children give three passes, each
            // removing whichever child is first at that moment.
            for(int i=count; i>0 ; --i )
            {
                XmlNode nn =SelectedVicAdaptorNode.ChildNodes[0];
                nn.ParentNode.RemoveChild(nn);
            }

            XmlNode node = _xmlNewData.SelectSingleNode("//adaptorUnit");
            foreach (XmlNode n in node.ChildNodes)
            {
                // Template nodes belong to another document. ImportNode makes deep copies owned by
                // ProfileXml; AppendChild would throw on a node from a different document.
                XmlNode _x=ProfileXml.ImportNode(n, true);
                SelectedVicAdaptorNode.AppendChild(_x);
            }
            // The adaptor node object is unchanged, so its setter does not run. The notifications
            // and cache clearing are therefore done by hand, and PoolInfo is looked up again
            // because the old element was removed.
            ResetAdaptorProperties();

            SelectedpoolNode = SelectedVicAdaptorNode.SelectSingleNode("PoolInfo");
            ResetPoolsforVicAdapter();

        }

        /// <summary>
        /// Nulling ProfileData makes RetrieveXmlFile load the plain template. Assigning the same
        /// document through ProfileXml runs the setter, which clears the vNIC and vHBA caches;
        /// without that step they would still describe the old document.
        /// </summary>
        void ResetToDefaults()
        {
            ProfileData = null;
            RetrieveXmlFile(false);
            ProfileXml = _profileXml;
        }

        /// <summary>
        /// AddVicAdaptor
        /// </summary>
        void AddVicAdaptor()
        {
            AddVicAdaptorView adaptorview = new AddVicAdaptorView();
            // Passes null where ModifyVicAdaptor passes the selected node; otherwise the flow is
            // the same.
            AddVicAdaptorViewModel adaptorvm = new AddVicAdaptorViewModel(ProfileXml, null);
            adaptorview.DataContext = adaptorvm;
            adaptorview.ShowDialog();
            this.ProfileXml = adaptorvm.ProfileXml;
            OnPropertyChanged("VicAdaptors");
            OnPropertyChanged("canDeleteVicAdaptor");
        }

        /// <summary>
        /// Dummy Method to Dump xml for Debug
        /// </summary>
        /// <param name="xmlstring">String of xml</param>
        private void DumpXml(string xmlstring)
        {

        }

        /// <summary>
        /// Backing store for ProfileXml; only RetrieveXmlFile writes it directly.
        /// </summary>
        XmlDocument _profileXml;
        /// <summary>
        /// Rebuilt on every VicAdaptors read. fipMode reads this field rather than the property, so
        /// it sees the list from the last VicAdaptors read.
        /// </summary>
        public ObservableCollection<VicAdaptorConfig> _lstvicadaptors;

        /// <summary>
        /// Gets or sets list of Vic adaptors
        /// </summary>
        public ObservableCollection<VicAdaptorConfig> VicAdaptors
        {
            get
            {
                // Rebuilds the adaptor list from every adaptorUnit in the document on each read,
                // then fixes up the selection. Each adaptorUnit must carry pciSlot, model and
                // uniqueIndex attributes, because a missing one throws. With no document, the list
                // from the previous read is returned unchanged.
                if (ProfileXml != null)
                {
                    _lstvicadaptors = new ObservableCollection<VicAdaptorConfig>();
                    foreach (XmlNode node in ProfileXml.SelectNodes("//adaptorUnit"))
                    {
                        // FipMode comes from the fipMode attribute of adaptorGenProfile, or is
                        // "disabled" when the adaptor has no adaptorGenProfile element.
                        _lstvicadaptors.Add(new VicAdaptorConfig()
                        {
                            PciSlot = node.Attributes["pciSlot"].Value.ToString(),
                            ProductName = node.Attributes["model"].Value.ToString(),
                            UniqueID = node.Attributes["uniqueIndex"].Value.ToString(),
                            FipMode = node.SelectSingleNode("adaptorGenProfile") == null ? "disabled" : node.SelectSingleNode("adaptorGenProfile").Attributes["fipMode"].Value.ToString()
                        });
                    }
                    // Looks up the previously selected adaptor by uniqueIndex, because the rebuilt
                    // list holds new objects that never equal the old ones by reference.
                    VicAdaptorConfig keep = _selectedvic == null ? null : _lstvicadaptors.FirstOrDefault(x => x.UniqueID == _selectedvic.UniqueID);
                    // If that adaptor still exists and the stored node is still the one for its
                    // uniqueIndex, only the field is swapped to the new object, skipping the
                    // setter so the vNIC, vHBA and VMFex caches survive. Otherwise, for example
                    // after a delete or when the document was replaced by another object, the
                    // setter runs with the matching entry or with the first adaptor. That fallback
                    // assumes at least one adaptorUnit exists.
                    if (keep != null && SelectedVicAdaptorNode == ProfileXml.SelectSingleNode(string.Format("//adaptorUnit[@uniqueIndex='{0}']", keep.UniqueID)))
                    {
                        _selectedvic = keep;
                        OnPropertyChanged("selectedVicAdaptor");
                    }
                    else
                        selectedVicAdaptor = keep ?? _lstvicadaptors[0];
                    // IndexOf finds the selection because both come from the same rebuilt list.
                    selectedVicAdaptorIdx = _lstvicadaptors.IndexOf(_selectedvic);
                }

                return _lstvicadaptors;
            }
            set
            {
                OnPropertyChanged("VicAdaptors");
            }
        }

        /// <summary>
        /// selectedVicAdaptor's setter uses the UniqueID of this entry to locate the adaptor node.
        /// </summary>
        VicAdaptorConfig _selectedvic;
        /// <summary>
        /// gets or sets selected VIC Adaptor
        /// </summary>
        public VicAdaptorConfig selectedVicAdaptor
        {
            get
            {
                return _selectedvic;
            }
            set
            {
                _selectedvic = value;
                OnPropertyChanged("selectedVicAdaptor");
                // The value must not be null because its UniqueID is read; for example,
                // uniqueIndex "2" selects //adaptorUnit[@uniqueIndex='2']. Setting the node runs
                // ResetAdaptorProperties, and setting the pool node afterwards refreshes the four
                // pool auto flags for this adaptor.
                this.SelectedVicAdaptorNode = this.ProfileXml.SelectSingleNode(string.Format("//adaptorUnit[@uniqueIndex='{0}']", _selectedvic.UniqueID));
                SelectedpoolNode = SelectedVicAdaptorNode.SelectSingleNode("PoolInfo");
            }
        }

        /// <summary>
        /// gets or sets the index of selected adaptor
        /// </summary>
        public int selectedVicAdaptorIdx
        {
            get;
            set;
        }

        /// <summary>
        /// The adaptorUnit element that the vNIC, vHBA, general and VMFex properties read and
        /// write. While it is null, those reads throw or, for vNICs, show a message.
        /// </summary>
        XmlNode _selectedvicadaptornode;
        /// <summary>
        /// gets or sets selected Vic Adaptor Node
        /// </summary>
        XmlNode SelectedVicAdaptorNode
        {
            get
            {               
                return _selectedvicadaptornode;
            }
            set
            {
                _selectedvicadaptornode = value;
                OnPropertyChanged("SelectedVicAdaptorNode");
                ResetAdaptorProperties();
            }
        }

        /// <summary>
        /// Tells the view that every per-adaptor value changed and drops the VMFex, vNIC and vHBA
        /// caches so the next reads come from the current node. Both selected indices return to 0,
        /// so a newly chosen adaptor opens on its first vNIC and vHBA.
        /// </summary>
        private void ResetAdaptorProperties()
        {
            OnPropertyChanged("Text");
            OnPropertyChanged("vntagMode");
            OnPropertyChanged("fipMode");
            _vmfex = null;
            OnPropertyChanged("numOfVMFexIfs");
            OnPropertyChanged("VmFex");
            OnPropertyChanged("VmfexProperties");
            _vnics = null;
            OnPropertyChanged("vNICs");
            SelectedvNicIDX = 0;
            OnPropertyChanged("CanDelete");

            _vhbas = null;
            OnPropertyChanged("vHBAs");
            SelectedvHbaIDX =0;
            OnPropertyChanged("vHbasCanDelete");
        }

        //************Adaptor General
        /// <summary>
        /// gets or sets the description for VIC Adaptor 
        /// </summary>
        public string Text
        {
            get
            {
                // Stored as the description attribute on the adaptorUnit itself, which the empty
                // MO selects. The setter changes nothing when that attribute is absent.
                return GetVicAttributeValue("description", string.Empty);
            }
            set
            {
                SetVicPropertyAttributeValue("description", string.Empty, value);
            }
        }

        /// <summary>
        /// Last value computed by the vntagMode getter. VmFex reads this field, so VMFex entries
        /// appear only after vntagMode has been read as enabled.
        /// </summary>
        public bool _vntagmode = false;
        /// <summary>
        /// gets or sets the VNTag Mode
        /// </summary>
        public bool vntagMode
        {
            get
            {
                // Matches "enabled" case-insensitively; a missing attribute or element reads as
                // empty and so as false.
                _vntagmode = GetVicAttributeValue("vntagMode", "adaptorGenProfile").ToLower().Equals("enabled") ? true : false;
                return _vntagmode;
            }
            set
            {
                // The template swap must come first because it replaces adaptorGenProfile; an
                // attribute written before it would be lost with the old element. The template's
                // own value is then overwritten with the chosen one.
                changeXmlBasedonVntag(value);
                SetVicPropertyAttributeValue("vntagMode", "adaptorGenProfile", value == true ? "enabled" : "disabled");
                OnPropertyChanged("vntagMode");
            }
        }

        bool _fipmode = true;
        /// <summary>
        /// gets or sets the FIP Mode
        /// </summary>
        public bool fipMode
        {
            get
            {
                // Read from the cached adaptor list, not the document, so the selected adaptor's
                // entry must be in _lstvicadaptors. The setter updates both that entry and the
                // fipMode attribute so the two agree.
                if (_lstvicadaptors.Where(x => x.UniqueID == selectedVicAdaptor.UniqueID).FirstOrDefault().FipMode.Equals("enabled"))
                    return true;
                else
                    return false;           
            }
            set
            {
                _fipmode = value;
                _lstvicadaptors.Where(x => x.UniqueID == selectedVicAdaptor.UniqueID).FirstOrDefault().FipMode = value == true ? "enabled" : "disabled";
                SetVicPropertyAttributeValue("fipMode", "adaptorGenProfile", value == true ? "enabled" : "disabled");
                OnPropertyChanged("fipMode");
            }
        }

        /// <summary>
        /// gets or sets the number of VMFex interfaces
        /// </summary>
        public string numOfVMFexIfs
        {
            get
            {
                // Kept as text. VmFex parses it, and text that is not a whole number produces no
                // VMFex entries.
                string temp = GetVicAttributeValue("numOfVMFexIfs", "adaptorGenProfile");
                return temp;
            }
            set
            {
                SetVicPropertyAttributeValue("numOfVMFexIfs", "adaptorGenProfile", value);
                OnPropertyChanged("numOfVMFexIfs");
                // Clearing the list and raising VmFex makes the bound list regenerate with the new
                // count.
                _vmfex = null;
                OnPropertyChanged("VmFex");
                OnPropertyChanged("VmfexProperties");
            }
        }
        /// <summary>
        /// gets Show Add Clone Show vNIC Properties
        /// </summary>
        void vNICAddCloneShow(object parameter)
        {
            AddCloneShow_Properties((string)parameter);
        }

        /// <summary>
        /// Task "add" works without a selected vNIC; any other task needs one. When both checks
        /// fail, the vNIC message overwrites the adaptor message. Task is compared with Equals, so
        /// it must not be null when no vNIC is selected.
        /// </summary>
        void AddCloneShow_Properties(string Task)
        {
            bool Dialogcalling = true;
            string ErrorMesheg = string.Empty;
            if (selectedVicAdaptor == null)
            {
                Dialogcalling = false;
                ErrorMesheg = "Select a VIC Adapter First";
            }
            if (SelectedvNIC == null || SelectedvNicIDX == -1)
            {
                if (!Task.Equals("add"))
                {
                    Dialogcalling = false;
                    ErrorMesheg = "Select a vNIC first.";
                }
            }
            if (Dialogcalling)
            {
                // For an add with nothing selected, an empty vNIC name is passed. The dialog's
                // ProfileXML comes back through the ProfileXml setter, which clears the caches so
                // new or cloned vNICs appear.
                VicPropertyViewModel vvm = new VicPropertyViewModel(ProfileXml, Task, SelectedvNIC == null ? string.Empty : SelectedvNIC.Name, selectedVicAdaptor);
                VicPropertiesView vpv = new VicPropertiesView();
                vpv.DataContext = vvm;
                vpv.ShowDialog();
                ProfileXml = vvm.ProfileXML;
            }
            else
                MessageBox.Show(ErrorMesheg, "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// Cached vNIC entries for the selected adaptor; null means the next read rebuilds them
        /// from scratch.
        /// </summary>
        ObservableCollection<vNICsConfig> _vnics = null;

        /// <summary>
        /// gets or sets list of vNICs
        /// </summary>
        public ObservableCollection<vNICsConfig> vNICs
        {
            get
            {
                // With no adaptor node, this shows a message box and returns a new empty
                // collection that is not cached, so each read in that state shows the box again.
                if (SelectedVicAdaptorNode != null)
                {
                    // The first read after a reset builds one entry per adaptorHostEthIf element,
                    // in document order.
                    if (_vnics == null)
                    {                       
                        _vnics = new ObservableCollection<vNICsConfig>();
                        XmlNodeList vNICNodes = SelectedVicAdaptorNode.SelectNodes("adaptorHostEthIf");
                        for (int i = 0; i < vNICNodes.Count; i++)
                        {
                            XmlNode node = vNICNodes[i];
                            string vNicName = node.Attributes["name"].Value;
                            AddvNICstoList(vNicName);
                        }
                        
                    }
                    
                    else
                    {
                        // Later reads refresh the existing entries in place, matched by name, and
                        // append entries for names not yet listed. Keeping the same objects lets
                        // SelectedvNIC stay a member of the collection, so the selection survives
                        // the refresh.
                        XmlNodeList vNICNodes = SelectedVicAdaptorNode.SelectNodes("adaptorHostEthIf");
                        for (int i = 0; i < vNICNodes.Count; i++)
                        {
                            XmlNode node = vNICNodes[i];
                            string vNicName = node.Attributes["name"].Value;
                            vNICsConfig vc = _vnics.Where(vnic => vnic.Name == vNicName).FirstOrDefault();
                            if (vc == null)
                            {
                                AddvNICstoList(vNicName);
                                continue;
                            }
                            vc.Name = vNicName;
                            vc.MTU = GetVicAttributeValue("mtu", "adaptorHostEthIf", vNicName);
                            vc.usNIC = GetVicAttributeValue("usnicCount", "adaptorHostEthIf", vNicName);
                            vc.UplinkPort = GetVicAttributeValue("uplinkPort", "adaptorHostEthIf", vNicName);
                            vc.CoS = string.IsNullOrEmpty(GetVicAttributeValue("classOfService", "adaptorHostEthIf", vNicName)) ? "N/A" : GetVicAttributeValue("classOfService", "adaptorHostEthIf", vNicName);
                            vc.VLAN = string.IsNullOrEmpty(GetVicAttributeValue("vlan", "adaptorHostEthIf/adaptorEthGenProfile", vNicName)) ? "N/A" : GetVicAttributeValue("vlan", "adaptorHostEthIf/adaptorEthGenProfile", vNicName);
                            vc.VlanMode = string.IsNullOrEmpty(GetVicAttributeValue("vlanMode", "adaptorHostEthIf/adaptorEthGenProfile", vNicName)) ? "N/A" : GetVicAttributeValue("vlanMode", "adaptorHostEthIf/adaptorEthGenProfile", vNicName);
                            vc.PXEBoot = GetVicAttributeValue("pxeBoot", "adaptorHostEthIf", vNicName);
                            vc.ChannelNumber = string.IsNullOrEmpty(GetVicAttributeValue("channelNumber", "adaptorHostEthIf", vNicName)) ? "N/A" : GetVicAttributeValue("channelNumber", "adaptorHostEthIf", vNicName);
                            vc.PortProfile = GetVicAttributeValue("portProfile", "adaptorHostEthIf", vNicName);
                            vc.UplinkFailover = string.IsNullOrEmpty(GetVicAttributeValue("uplinkFailover", "adaptorHostEthIf/adaptorEthGenProfile", vNicName)) ? "N/A" : GetVicAttributeValue("uplinkFailover", "adaptorHostEthIf/adaptorEthGenProfile", vNicName);
                        }
                    }
                    // Falls back to the first vNIC when nothing is selected or the selection
                    // belongs to an older list. This assumes the adaptor has at least one
                    // adaptorHostEthIf element, because indexing an empty collection throws.
                    if (SelectedvNIC == null || !_vnics.Contains(SelectedvNIC))
                        SelectedvNIC = _vnics[0];//first eth0
                }
                else
                {
                    MessageBox.Show("Select a VIC Adapter First.");
                    return new ObservableCollection<vNICsConfig>();
                }
                return _vnics;
            }
            set
            {
                OnPropertyChanged("vNICs");
                OnPropertyChanged("CanDelete");
                OnPropertyChanged("SelectedvNIC");
            }
        }

        /// <summary>
        /// Each value is looked up again by vNIC name. The vlan, vlanMode and uplinkFailover
        /// attributes live on the adaptorEthGenProfile child. CoS, VLAN, VlanMode, ChannelNumber
        /// and UplinkFailover show "N/A" when empty, while MTU, usNIC, UplinkPort, PXEBoot and
        /// PortProfile stay empty. Example: an eth1 with no classOfService attribute gets CoS
        /// "N/A".
        /// </summary>
        private void AddvNICstoList(string vNicName)
        {
           
                _vnics.Add(new vNICsConfig()
                {
                    Name = vNicName,
                    MTU = GetVicAttributeValue("mtu", "adaptorHostEthIf", vNicName),
                    usNIC = GetVicAttributeValue("usnicCount", "adaptorHostEthIf", vNicName),
                    UplinkPort = GetVicAttributeValue("uplinkPort", "adaptorHostEthIf", vNicName),
                    CoS = string.IsNullOrEmpty(GetVicAttributeValue("classOfService", "adaptorHostEthIf", vNicName)) ? "N/A" : GetVicAttributeValue("classOfService", "adaptorHostEthIf", vNicName),
                    VLAN = string.IsNullOrEmpty(GetVicAttributeValue("vlan", "adaptorHostEthIf/adaptorEthGenProfile", vNicName)) ? "N/A" : GetVicAttributeValue("vlan", "adaptorHostEthIf/adaptorEthGenProfile", vNicName),
                    VlanMode = string.IsNullOrEmpty(GetVicAttributeValue("vlanMode", "adaptorHostEthIf/adaptorEthGenProfile", vNicName)) ? "N/A" : GetVicAttributeValue("vlanMode", "adaptorHostEthIf/adaptorEthGenProfile", vNicName),
                    PXEBoot = GetVicAttributeValue("pxeBoot", "adaptorHostEthIf", vNicName),
                    ChannelNumber = string.IsNullOrEmpty(GetVicAttributeValue("channelNumber", "adaptorHostEthIf", vNicName)) ? "N/A" : GetVicAttributeValue("channelNumber", "adaptorHostEthIf", vNicName),
                    PortProfile = GetVicAttributeValue("portProfile", "adaptorHostEthIf", vNicName),
                    UplinkFailover = string.IsNullOrEmpty(GetVicAttributeValue("uplinkFailover", "adaptorHostEthIf/adaptorEthGenProfile", vNicName)) ? "N/A" : GetVicAttributeValue("uplinkFailover", "adaptorHostEthIf/adaptorEthGenProfile", vNicName),
                });
            
        }

        int _vNicIdx = 0;
        /// <summary>
        /// gets or sets the index of selected vNIC
        /// </summary>
        public int SelectedvNicIDX
        {
            get
            {
                return _vNicIdx;
            }
            set
            {
                // An index of -1, meaning no selection, is ignored and the last index is kept. The
                // notification still fires, so a bound control re-reads the kept index.
                if (value != -1)
                {
                    _vNicIdx = value;
                }
                OnPropertyChanged("SelectedvNicIDX");
            }
        }

        vNICsConfig _selectedvnic = null;

        /// <summary>
        /// gets or sets selected vNIC
        /// </summary>
        public vNICsConfig SelectedvNIC
        {
            get
            {
                return _selectedvnic;
            }
            set
            {
                _selectedvnic = value;
                OnPropertyChanged("SelectedvNIC");
                OnPropertyChanged("CanDelete");
            }
        }

        /// <summary>
        /// gets property whether can delete selected vNIC or not
        /// </summary>
        public bool CanDelete
        {
            get
            {
                if (SelectedvNIC == null) return false;
                // eth0 and eth1 always report false. Validation also rejects a profile with fewer
                // than two vNICs.
                if (SelectedvNIC.Name == "eth0" || SelectedvNIC.Name == "eth1") return false;
                return true;
            }
            set
            {
                OnPropertyChanged("CanDelete");
            }
        }

        /// <summary>
        /// gets attribute value from xml
        /// </summary>
        /// <param name="attributeName"></param>
        /// <param name="MO"></param>
        /// <param name="vNICName"></param>
        /// <returns></returns>
        private string GetVicAttributeValue(string attributeName, string MO, string vNICName)
        {
            // MO names either an element under the adaptor, matched by its name attribute, or an
            // element and its child as element/child. Example: ("vlan",
            // "adaptorHostEthIf/adaptorEthGenProfile", "eth0") selects
            // adaptorHostEthIf[@name='eth0'], then its adaptorEthGenProfile child, and returns
            // that child's vlan attribute.
            string strValue = string.Empty;
            try
            {
                if (MO.IndexOf("/") > -1)
                {
                    XmlNode node = SelectedVicAdaptorNode.SelectSingleNode(string.Format("{0}[@name='{1}']", MO.Split('/')[0], vNICName));
                    // Only the second path segment is used for the child lookup.
                    XmlAttribute attNode = node.SelectSingleNode(string.Format("{0}", MO.Split('/')[1])).Attributes[attributeName];
                    if (attNode != null)
                    {
                        strValue = attNode.Value;
                    }
                }
                else
                {
                    // Without a slash, MO names the element itself and its attribute is read
                    // directly.
                    XmlNode node = SelectedVicAdaptorNode.SelectSingleNode(string.Format("{0}[@name='{1}']", MO.Split('/')[0], vNICName));
                    XmlAttribute attNode = node.Attributes[attributeName];
                    if (attNode != null)
                    {
                        strValue = attNode.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as one from a missing element, is logged rather than thrown,
                // and the caller gets an empty string; the vNIC list turns some of these empty
                // values into "N/A".
                GARVILIAApplicationLogger.Instance.LogError("Unable to get attribute value", ex);
            }
            return strValue;
        }

        /// <summary>
        /// gets attribute value from xml
        /// </summary>
        /// <param name="attributeName"></param>
        /// <param name="MO"></param>
        /// <returns></returns>
        private string GetVicAttributeValue(string attributeName, string MO)
        {
            // With an empty MO, reads from the adaptor element itself; otherwise reads from the
            // first element matching MO as a relative XPath. A missing element or attribute gives
            // an empty string. This overload has no catch, and SelectedVicAdaptorNode must be set.
            string strValue = string.Empty;
            if (string.IsNullOrEmpty(MO))
            {
                XmlAttribute attNode = SelectedVicAdaptorNode.Attributes[attributeName];
                if (attNode != null)
                {
                    strValue = attNode.Value;
                }
            }
            else
            {
                XmlNode node = SelectedVicAdaptorNode.SelectSingleNode(string.Format("{0}", MO));
                if (node != null)
                {
                    XmlAttribute attNode = node.Attributes[attributeName];
                    if (attNode != null)
                    {
                        strValue = attNode.Value;
                    }
                }
            }
            return strValue;
        }
        /// <summary>
        /// Only updates attributes that already exist; a missing attribute is skipped and never
        /// created. With a non-empty MO the child element must exist, because its Attributes are
        /// read without a null check.
        /// </summary>
        private void SetVicPropertyAttributeValue(string attributeName, string MO, string attributeValue)
        {
            if (string.IsNullOrEmpty(MO))
            {
                XmlAttribute attNode = SelectedVicAdaptorNode.Attributes[attributeName];
                if (attNode != null)
                {
                    attNode.Value = attributeValue;
                }
            }
            else
            {
                XmlNode node = SelectedVicAdaptorNode.SelectSingleNode(string.Format("{0}", MO));
                XmlAttribute attNode = node.Attributes[attributeName];
                if (attNode != null)
                {
                    attNode.Value = attributeValue;
                }
            }

        }
        /// <summary>
        /// Delete Selected vNIC
        /// </summary>
        public void DeletevNIC()
        {
            // Needs SelectedvNIC to be set and its adaptorHostEthIf element to be present. On Yes
            // the element is removed and the cache cleared. The rebuilt list no longer has that
            // vNIC, so the selection falls back to the first one.
            MessageBoxResult mreult = MessageBox.Show("Do you want to delete vNIC from profile?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (mreult == MessageBoxResult.Yes)
            {
                XmlNode node;
                node = SelectedVicAdaptorNode.SelectSingleNode(string.Format("{0}[@name='{1}']", "adaptorHostEthIf", SelectedvNIC.Name));
                node.ParentNode.RemoveChild(node);
                _vnics = null;
                OnPropertyChanged("vNICs");
                SelectedvNicIDX = 0;
                OnPropertyChanged("CanDelete");
            }
        }

        /// <summary>
        /// Last list built by VmFex; null after a reset, which VmfexProperties reads as false.
        /// </summary>
        ObservableCollection<VmFexConfig> _vmfex = null;
        /// <summary>
        /// gets or sets list of vm Fex
        /// </summary>
        public ObservableCollection<VmFexConfig> VmFex
        {
            get
            {
                // Builds a new list on every read from a sample template resource, not from the
                // profile document, and writes nothing to ProfileXml. Entries appear only when
                // _vntagmode is true.
                _vmfex = new ObservableCollection<VmFexConfig>();
                if (_vntagmode == true)
                {
                    XmlDocument xd = new XmlDocument();
                    xd.LoadXml(Resources.SampleVmFexXML);
                    XmlNode node = xd.SelectSingleNode("//adaptorVMFexEthIf");
                    string vNicName = node.Attributes["name"].Value;
                    int vmVicNumber = 0;
                    // A count that does not parse, such as an empty attribute, leaves vmVicNumber
                    // at 0 and the list empty.
                    if (int.TryParse(numOfVMFexIfs, out vmVicNumber))
                    {
                        for (int i = 0; i < vmVicNumber; i++)
                        {
                            XmlNode n = node.CloneNode(true);
                            // Each name replaces the last character of the template name with the
                            // index. Example: a template name "abc0" with a count of 3 gives abc0,
                            // abc1 and abc2; index 10 gives abc10.
                            string strName = vNicName.Substring(0, vNicName.Length - 1) + i.ToString();
                            _vmfex.Add(new VmFexConfig()
                            {
                                Name = strName,
                                MTU = n.Attributes["mtu"].Value,
                                CoS = n.Attributes["classOfService"].Value,
                                VLAN = n.Attributes["vlan"].Value,
                                VlanMode = n.Attributes["vlanMode"].Value,
                                UplinkFailover = "Enabled",
                            });
                            // Each clone is inserted after the template node in the local sample
                            // document, which is dropped when the getter returns.
                            node.ParentNode.InsertAfter(n, node);
                        }
                    }
                    // Selects the first entry when there is one; with an empty list the previous
                    // selection stays.
                    if(_vmfex.Count>0)
                        selectedvmfex = _vmfex[0];
                }
                OnPropertyChanged("VmfexProperties");
                return _vmfex;
            }
            set
            {
                OnPropertyChanged("VmFex");
                OnPropertyChanged("VmfexProperties");
            }
        }



        /// <summary>
        /// get VmfexProperties
        /// </summary>
        public bool VmfexProperties
        {
            // True only when the last list built by VmFex has at least one entry. It reads the
            // field, so it reflects the most recent build.
            get
            {
                if (_vmfex != null)
                {
                    if (_vmfex.Count <= 0)
                    {
                        return false;
                    }
                    return true;
                }
                return false;
            }
            set
            {
                OnPropertyChanged("VmfexProperties");
            }
        }

        VmFexConfig _selectedvmfex;

        /// <summary>
        /// gets or sets selected Vm Fex
        /// </summary>
        public VmFexConfig selectedvmfex
        {
            get
            {
                return _selectedvmfex;
            }
            set
            {
                _selectedvmfex = value;
                OnPropertyChanged("selectedvmfex");
            }
        }

        /// <summary>
        /// A second vHBA index with its own field. AddCloneShow, BootTable and DeletevHBA save and
        /// restore SelectedvHbaIDX instead.
        /// </summary>
        int _vHbasIdx = 0;

        /// <summary>
        /// gets or sets the index of selected vHba
        /// </summary>
        public int SelectedvHbasIDX
        {
            get
            {
                return _vHbasIdx;
            }
            set
            {
                _vHbasIdx = value;
                OnPropertyChanged("SelectedvHbasIDX");
                OnPropertyChanged("vHbasCanDelete");
            }
        }

        vHBAsConfig _selectedvHBA = null;
        /// <summary>
        /// gets or sets selected vHBA
        /// </summary>
        public vHBAsConfig SelectedvHBA
        {
            get
            {
                return _selectedvHBA;
            }
            set
            {
                // Raises only vHbasCanDelete, not a change notification for SelectedvHBA itself.
                _selectedvHBA = value;
                OnPropertyChanged("vHbasCanDelete");
            }
        }

        /// <summary>
        /// Command to add or clone vHBA
        /// </summary>
        public void AddCloneShow(object parameter)
        {
            // Gathers the channel numbers already in use across the vHBAs and vNICs and passes
            // them to the vHBA dialog. SelectedvHBA must be set even for "add", because its name
            // is read first. For "show", the shown vHBA's own number is left out so it is not
            // counted against itself.
            List<string> channelnumbers = null;
            string Task = (string)parameter;
            channelnumbers = new List<string>();
            string vHBAName = SelectedvHBA.Name;
            foreach (vHBAsConfig vhba in vHBAs)
            {
                if (!string.IsNullOrEmpty(vhba.ChannelNumber))
                {
                    if (Task == "show")
                    {
                        if (vHBAName == vhba.Name)
                            continue;
                    }
                    channelnumbers.Add(vhba.ChannelNumber);
                }
            }

            // Placeholders such as "N/A", which both lists use for an empty channel number or when
            // vntag mode is off, are non-empty and are collected as well.
            ObservableCollection<vNICsConfig> vnics = vNICs == null ? _vnics : vNICs;
            foreach (vNICsConfig vnic in vnics)
            {
                if (!string.IsNullOrEmpty(vnic.ChannelNumber))
                {
                    channelnumbers.Add(vnic.ChannelNumber);
                }
            }

            // Uses default string ordering, not numeric ordering: "10" sorts before "2".
            channelnumbers.Sort();

            // The focus flag is cleared before the dialog and set again after it, each time with a
            // notification, so a bound focus trigger fires again when the dialog closes.
            IsUserNameFocused = false;

            int idx = SelectedvHbaIDX;
            OnPropertyChanged("IsUserNameFocused");

            // The dialog receives this variable by ref and may replace the document. Whatever the
            // variable holds afterwards is stored through ProfileXml, which clears the cached
            // lists.
            XmlDocument ProfileXmlcloned = ProfileXml;

            VicVHbaPropertyViewModel vicVHbaPropertyViewModel = new VicVHbaPropertyViewModel(ref ProfileXmlcloned, Task, vHBAName, channelnumbers, selectedVicAdaptor);
            VicVHbaPropertiesView vicVHbaPropertiesView = new VicVHbaPropertiesView();
            vicVHbaPropertiesView.DataContext = vicVHbaPropertyViewModel;
            vicVHbaPropertiesView.ShowDialog();
            ProfileXml = ProfileXmlcloned;

            // The index saved before the dialog is written back and raised, so the view selects
            // the same row position.
            SelectedvHbaIDX = idx;
            OnPropertyChanged("SelectedvHbaIDX");

            IsUserNameFocused = true;
            OnPropertyChanged("IsUserNameFocused");
        }

        /// <summary>
        /// Launch Boot Table which gets displayed on clicking Boot Table button
        /// </summary>
        public void BootTable()
        {
            // Same flow as AddCloneShow, for the boot table dialog and without channel numbers.
            // Any exception, including one from a missing SelectedvHBA, is logged and the
            // remaining steps are skipped.
            try
            {
                string vHBAName = SelectedvHBA.Name;

                XmlDocument ProfileXmlcloned = ProfileXml;

                IsUserNameFocused = false;

                int idx = SelectedvHbaIDX;
                VicVHbaBootTableViewModel controller = new VicVHbaBootTableViewModel(ref ProfileXmlcloned, vHBAName,selectedVicAdaptor);

                VicVHbaBootTableView tableView = new VicVHbaBootTableView();
                tableView.DataContext = controller;
                tableView.ShowDialog();
                ProfileXml = ProfileXmlcloned;

                SelectedvHbaIDX = idx;
                OnPropertyChanged("SelectedvHbaIDX");

                IsUserNameFocused = true;
                OnPropertyChanged("IsUserNameFocused");
            }
            catch (Exception exception)
            {
                GARVILIAApplicationLogger.Instance.LogError("Failed to connect locally - Error ", exception);
            }
        }

        /// <summary>
        /// Delete selected vHBA
        /// </summary>
        public void DeletevHBA()
        {
            // Cancel returns at once. OK removes the adaptorHostFcIf element named by
            // SelectedvHBA, which must be set.
            if (MessageBox.Show("Delete selected vHBA(s)?", string.Empty, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.Cancel)
            {
                return;
            }
            IsUserNameFocused = false;

            int idx = SelectedvHbaIDX;

            XmlNode node = null;
            string vHBAName = SelectedvHBA.Name;
            node = SelectedVicAdaptorNode.SelectSingleNode(string.Format("{0}[@name='{1}']", "adaptorHostFcIf", vHBAName));
            node.ParentNode.RemoveChild(node);
            _vhbas = null;
            OnPropertyChanged("vHBAs");
            // Keeps the same row position if it still exists; otherwise steps back one. Example:
            // with four vHBAs, deleting the last one (index 3) leaves three, so 3 < 3 fails and
            // the index becomes 2.
            if (idx < vHBAs.Count)
            {
                SelectedvHbaIDX = idx;
            }
            else
            {
                SelectedvHbaIDX = idx - 1;
            }


            OnPropertyChanged("SelectedvHbaIDX");
            OnPropertyChanged("vHbasCanDelete");

            IsUserNameFocused = true;
            OnPropertyChanged("IsUserNameFocused");

        }


        /// <summary>
        /// Holds the list from the last vHBAs read; that getter rebuilds it every time.
        /// </summary>
        ObservableCollection<vHBAsConfig> _vhbas = null;

        /// <summary>
        /// gets or sets list of vHBAs
        /// </summary>
        public ObservableCollection<vHBAsConfig> vHBAs
        {
            // Returns null rather than an empty list when no adaptor is selected, so callers that
            // read Count need an adaptor node.
            get
            {
                if (SelectedVicAdaptorNode != null)
                {
                    _vhbas = new ObservableCollection<vHBAsConfig>();
                    XmlNodeList nodes = SelectedVicAdaptorNode.SelectNodes("adaptorHostFcIf");
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        XmlNode node = nodes[i];
                        string vHBAName = node.Attributes["name"].Value;
                        // fc0 and fc1 always show uplink 0 and 1 regardless of their uplinkPort
                        // attribute; other vHBAs read the attribute. ChannelNumber is "N/A" unless
                        // vntag mode is enabled, and checking vntagMode for each item also
                        // refreshes _vntagmode.
                        _vhbas.Add(new vHBAsConfig()
                        {
                            Name = vHBAName,
                            Wwpn = GetVicAttributeValue("wwpn", "adaptorHostFcIf", vHBAName),
                            Wwnn = GetVicAttributeValue("wwnn", "adaptorHostFcIf", vHBAName),
                            Uplink = vHBAName == "fc0" ? "0" : vHBAName == "fc1" ? "1" : GetVicAttributeValue("uplinkPort", "adaptorHostFcIf", vHBAName),
                            Boot = GetVicAttributeValue("sanBoot", "adaptorHostFcIf", vHBAName),
                            ChannelNumber = vntagMode == false ? "N/A" : GetVicAttributeValue("channelNumber", "adaptorHostFcIf", vHBAName),
                            PortProfile = GetVicAttributeValue("portProfile", "adaptorHostFcIf", vHBAName),
                        });
                    }
                    return _vhbas;
                }
                return null;
            }
            set
            {
                OnPropertyChanged("vHBAs");
            }
        }

        int _vHbaIdx = 0;

        /// <summary>
        /// gets or sets index of selected vHba
        /// </summary>
        public int SelectedvHbaIDX
        {
            get
            {
                return _vHbaIdx;
            }
            set
            {
                _vHbaIdx = value;
                OnPropertyChanged("SelectedvHbaIDX");
                OnPropertyChanged("vHbasCanDelete");
            }
        }

        /// <summary>
        /// gets whether can delete selected vHba
        /// </summary>
        public bool vHbasCanDelete
        {
            get
            {
                if (SelectedvHBA == null) return false;
                // fc0 and fc1 always report false, in line with the validation rule that a profile
                // needs at least two vHBAs.
                if (SelectedvHBA.Name == "fc0" || SelectedvHBA.Name == "fc1") return false;
                return true;
            }
            set
            {
                OnPropertyChanged("vHbasCanDelete");
            }
        }

        /// <summary>
        /// gets or sets the textbox focus property
        /// </summary>
        public bool IsUserNameFocused { get; set; }
        #endregion

        #region IDataErrorInfo Members

        /// <summary>
        /// Always null, so only per-property messages are reported.
        /// </summary>
        string IDataErrorInfo.Error
        {
            get { return null; }
        }

        /// <summary>
        /// Bindings that check data errors call this once per property name; the answer comes from
        /// GetValidationErrorForProperty.
        /// </summary>
        string IDataErrorInfo.this[string PropertyName]
        {
            get
            {
                string validationMessage = GetValidationErrorForProperty(PropertyName);
                return validationMessage;
            }
        }

        //This property will be used by the VM to check the overall validation status.
        public bool IsValidated
        {
            // Runs the rule for every name in ValidatedProperties and fails on the first non-empty
            // message. Reading vNICs and vHBAs here rebuilds them, and the vNICs read shows its
            // message box when no adaptor is selected.
            get
            {

                foreach (string propertyName in ValidatedProperties)
                {
                    if (!string.IsNullOrEmpty(GetValidationErrorForProperty(propertyName)))
                    {
                        return false;
                    }
                }

                return true;
            }
        }
        #endregion

        /// <summary>
        /// Shared result of the last validation call. It is reset to null at the start of each
        /// call, so a property with no rule or no problem returns null.
        /// </summary>
        public string ErrorMessage = string.Empty;

        #region ValidationMethod
        /// <summary>
        /// This method gets called by implementation of IDataError interface whenever a Control 
        /// which has been data bound to a View via a View Model has been changed.
        /// </summary>
        /// <param name="propertyName">Name of the property in the Model which has been changed.</param>
        /// <returns>All possible formatting errors.</returns>
        /// 

        private readonly string[] ValidatedProperties = 
        {
                "ProfileName", "Text","numOfVMFexIfs", "SelectedvNicMacPool", "SelectedvHbaMacPool", "SelectedWwnnPool", "SelectedWwpnPool",
            "vNICs","vHBAs"
        };
        string GetValidationErrorForProperty(string PropertyName)
        {
            // The pool rules set string.Empty, rather than leaving null, when a pool is chosen;
            // IsValidated treats null and empty as valid alike.
            ErrorMessage = null;
            switch (PropertyName)
            {
                // The trimmed name is checked against VicProfileNameList, which leaves out the
                // profile matching ProfileId. Example: editing profile X keeps the name X valid,
                // while a new profile named X is rejected.
                case "ProfileName":
                    if (string.IsNullOrWhiteSpace(this.ProfileName))
                        ErrorMessage = "Enter a valid VIC Adapter Configuration profile name";
                    else if (VicProfileNameList.Contains(this.ProfileName))
                        ErrorMessage = string.Format(Resources.ProfileAlreadyExists, this.ProfileName);
                    break;
                case "Text":
                    // The limit comes from the metadata restriction for the adaptor description;
                    // an empty description passes this rule.
                    if (this.Text.Length > AdaptorUnit.DescriptionMeta.Restriction.MaxLength)
                    {
                        ErrorMessage = "Length of Description should be between 1 and 63.";
                    }
                    break;
                case "numOfVMFexIfs":
                    // Checked only in vntag mode; otherwise the count is not validated.
                    if(vntagMode)
                    Utilities.ValidatePropertyValue(AdaptorGenProfile.NumOfVMFexIfsMeta.Restriction, numOfVMFexIfs, out ErrorMessage);
                    break;
                case "SelectedvNicMacPool":
                    // The pool rules apply only when automatic assignment is off, because auto
                    // mode needs no chosen pool.
                    if (IsvNicMacAuto) break;
                    this.ErrorMessage = this.SelectedvNicMacPool == null ? "Select a Pool." : string.Empty;
                    break;
                case "SelectedvHbaMacPool":
                    if (IsvHbaMacAuto) break;
                    this.ErrorMessage = this.SelectedvHbaMacPool == null ? "Select a Pool." : string.Empty;
                    break;
                case "SelectedWwnnPool":
                    if (IsWwnnAuto) break;
                    this.ErrorMessage = this.SelectedWwnnPool == null ? "Select a Pool." : string.Empty;
                    break;
                case "SelectedWwpnPool":
                    if (IsWwpnAuto) break;
                    this.ErrorMessage = this.SelectedWwpnPool == null ? "Select a Pool." : string.Empty;
                    break;
                // The message treats fewer than two vNICs, like fewer than two vHBAs below, as
                // default entries missing from the XML.
                case "vNICs":
                    if (vNICs.Count < 2)
                    {
                        this.ErrorMessage = "Profile cannot be saved. Default vNICs not found in Profile.";
                    }
                    break;
                case "vHBAs":
                    if (vHBAs.Count < 2)
                    {
                        this.ErrorMessage = "Profile cannot be saved. Default vHBAs not found in Profile.";
                    }
                    break;
                default:
                    break;
            }
            return this.ErrorMessage;
        }
        #endregion

        #region Pool
        /// <summary>
        /// Each Is*Auto getter overwrites its field from the XML before returning it.
        /// </summary>
        private bool _isvnicmacauto = true;
        private bool _isvhbamacauto = true;
        private bool _iswwnnauto = true;
        private bool _iswwpnauto = true;

        /// <summary>
        /// PoolInfo element of the selected adaptor. The pool getters and setters read its
        /// vNICPool, vHBAPool, WWNPool and WWPPool children.
        /// </summary>
        XmlNode _selectedpoolNode;
        XmlNode SelectedpoolNode
        {
            get
            {
                return _selectedpoolNode;
            }
            // Raises all four auto flags so the view shows this adaptor's pool modes.
            set
            {
                _selectedpoolNode = value;
                OnPropertyChanged("SelectedpoolNode");
                ResetPoolsforVicAdapter();

            }

        }

        private void ResetPoolsforVicAdapter()
        {
            OnPropertyChanged("IsvNicMacAuto");
            OnPropertyChanged("IsvHbaMacAuto");
            OnPropertyChanged("IsWwnnAuto");
            OnPropertyChanged("IsWwpnAuto");
        }

        /// <summary>
        /// A missing child element yields an empty string, which the auto getters read as false. An
        /// element that is present must carry the attribute, because its Value is read without a
        /// check. SelectedpoolNode must be set.
        /// </summary>
        private string GetPoolValue(string attribute, string Node)
        {
            string strValue = string.Empty;
            XmlNode node = SelectedpoolNode.SelectSingleNode(Node);
            if (node != null)
            {
                strValue = node.Attributes[attribute].Value;
            }
            return strValue;

        }

        /// <summary>
        /// Writes only when the child element exists, and the attribute on it must already exist.
        /// </summary>
        private void SetPoolValue(string attribute, string Value, string Node)
        {
            XmlNode node = SelectedpoolNode.SelectSingleNode(Node);
            if (node != null)
            {
                node.Attributes[attribute].Value = Value;
            }
        }
        #endregion

        #region MacPools
        /// <summary>
        /// A single MAC pool list serves both the vNIC and the vHBA selections.
        /// </summary>
        private ObservableCollection<CalranexConfigurationPool> _macPools;
        public ObservableCollection<CalranexConfigurationPool> MacPoolsList
        {
            get
            {
                // Loaded once through CMWrapper. An empty or failed fetch caches an empty
                // collection, so later reads do not fetch again.
                if (_macPools == null)
                {
                    List<CalranexConfigurationPool> PoolList = ExecutionContextData.Instance.CMWrapper.GetConfigurationPoolByPoolType(ConfigurationPoolType.MacPool);
                    if (PoolList != null && PoolList.Count > 0)
                    {
                        _macPools = new ObservableCollection<CalranexConfigurationPool>(PoolList);
                        // Prefers the pool whose ID is stored in the XML, else the first pool.
                        // Because this runs inside the getter, the first read of the list also
                        // writes the choice into poolID when that pool kind is in manual mode.
                        SelectedvNicMacPool = _macPools.Where(pool => pool.ID == GetPoolValue("poolID", "vNICPool")).FirstOrDefault();
                        if (SelectedvNicMacPool == null)
                        {
                            SelectedvNicMacPool = _macPools[0];
                        }
                        SelectedvHbaMacPool = _macPools.Where(pool => pool.ID == GetPoolValue("poolID", "vHBAPool")).FirstOrDefault();
                        if (SelectedvHbaMacPool == null)
                        {
                            SelectedvHbaMacPool = _macPools[0];
                        }
                    }
                    else
                    {
                        _macPools = new ObservableCollection<CalranexConfigurationPool>();
                    }
                }

                return _macPools;

            }
            // Assignments are ignored; the list changes only through Add.
            set
            {

            }

        }

        /// <summary>
        /// Reads isAuto from the vNICPool element; only the exact text "true" counts as auto.
        /// </summary>
        public bool IsvNicMacAuto
        {
            get
            {
                _isvnicmacauto = GetPoolValue("isAuto", "vNICPool").Equals("true") ? true : false;
                return _isvnicmacauto;
            }
            set
            {
                _isvnicmacauto = value;
                SetPoolValue("isAuto", value == true ? "true" : "false", "vNICPool");

                // Switching to manual with no pool chosen is undone: the ID is cleared, the user
                // is told, the add-pool flag is raised, and the property sets itself back to true.
                // That nested call takes the auto branch, clears poolID again and notifies, and
                // this outer call then notifies once more. Example: with no MAC pools, clearing
                // the auto box leaves isAuto "true".
                if (SelectedvNicMacPool == null && !_isvnicmacauto)
                {
                    SetPoolValue("poolID", string.Empty, "vNICPool");
                    MessageBox.Show(Resources.NoPoolavailable, "Pools", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    AllowAddingVnicMacPool = true;
                    IsvNicMacAuto = true;
                }
                else if (SelectedvNicMacPool != null && !_isvnicmacauto)
                { SetPoolValue("poolID", SelectedvNicMacPool.ID, "vNICPool"); }
                else if (_isvnicmacauto)
                {
                    SetPoolValue("poolID", string.Empty, "vNICPool");
                }

                OnPropertyChanged("IsvNicMacAuto");
            }
        }
        /// <summary>
        /// Set true when a switch to manual fails for lack of a pool; this class only ever sets it
        /// to true.
        /// </summary>
        private bool _allowAddingVnicMacPool;
        public bool AllowAddingVnicMacPool
        {
            get
            {
                return _allowAddingVnicMacPool;
            }
            set
            {
                _allowAddingVnicMacPool = value;
                OnPropertyChanged("AllowAddingVnicMacPool");
            }
        }
        private bool _allowAddingVhbaMacPool;
        public bool AllowAddingVhbaMacPool
        {
            get
            {
                return _allowAddingVhbaMacPool;
            }
            set
            {
                _allowAddingVhbaMacPool = value;
                OnPropertyChanged("AllowAddingVhbaMacPool");
            }
        }
        private bool _allowAddingWwnnPool;
        public bool AllowAddingWwnnPool
        {
            get
            {
                return _allowAddingWwnnPool;
            }
            set
            {
                _allowAddingWwnnPool = value;
                OnPropertyChanged("AllowAddingWwnnPool");
            }
        }
        private bool _allowAddingWwpnPool;
        public bool AllowAddingWwpnPool
        {
            get
            {
                return _allowAddingWwpnPool;
            }
            set
            {
                _allowAddingWwpnPool = value;
                OnPropertyChanged("AllowAddingWwpnPool");
            }
        }


        /// <summary>
        /// The ID is written only while auto is off, which IsvNicMacAuto reads fresh from the XML.
        /// In auto mode the choice is kept in memory and written when auto is switched off.
        /// </summary>
        private CalranexConfigurationPool _selectedvNicMacPool;
        public CalranexConfigurationPool SelectedvNicMacPool
        {
            get
            {

                return _selectedvNicMacPool;
            }
            set
            {
                _selectedvNicMacPool = value;
                if (_selectedvNicMacPool != null && !IsvNicMacAuto)
                    SetPoolValue("poolID", _selectedvNicMacPool.ID, "vNICPool");
                OnPropertyChanged("SelectedvNicMacPool");
            }

        }

        /// <summary>
        /// Same rules as IsvNicMacAuto, applied to the vHBAPool element and the vHBA selection.
        /// </summary>
        public bool IsvHbaMacAuto
        {
            get
            {
                _isvhbamacauto = GetPoolValue("isAuto", "vHBAPool").Equals("true") ? true : false;
                return _isvhbamacauto;
            }
            set
            {
                _isvhbamacauto = value;
                SetPoolValue("isAuto", value == true ? "true" : "false", "vHBAPool");

                if (SelectedvHbaMacPool == null && !_isvhbamacauto)
                {
                    SetPoolValue("poolID", string.Empty, "vHBAPool");
                    MessageBox.Show(Resources.NoPoolavailable, "Pools", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    AllowAddingVhbaMacPool = true;
                    IsvHbaMacAuto = true;
                }
                else if (SelectedvHbaMacPool != null && !_isvhbamacauto)
                { SetPoolValue("poolID", SelectedvHbaMacPool.ID, "vHBAPool"); }
                else if (_isvhbamacauto)
                {
                    SetPoolValue("poolID", string.Empty, "vHBAPool");
                }

                OnPropertyChanged("IsvHbaMacAuto");
            }
        }

        private CalranexConfigurationPool _selectedvHbaMacPool;
        public CalranexConfigurationPool SelectedvHbaMacPool
        {
            get
            {
                return _selectedvHbaMacPool;
            }
            set
            {
                _selectedvHbaMacPool = value;
                if (_selectedvHbaMacPool != null && !IsvHbaMacAuto)
                    SetPoolValue("poolID", _selectedvHbaMacPool.ID, "vHBAPool");
                OnPropertyChanged("SelectedvHbaMacPool");
            }

        }

        #endregion

        #region WwnnPool
        /// <summary>
        /// Same rules as IsvNicMacAuto, applied to the WWNPool element and SelectedWwnnPool.
        /// </summary>
        public bool IsWwnnAuto
        {
            get
            {
                _iswwnnauto = GetPoolValue("isAuto", "WWNPool").Equals("true") ? true : false;
                return _iswwnnauto;
            }
            set
            {
                _iswwnnauto = value;

                SetPoolValue("isAuto", value == true ? "true" : "false", "WWNPool");

                if (SelectedWwnnPool == null && !_iswwnnauto)
                {
                    SetPoolValue("poolID", string.Empty, "WWNPool");
                    MessageBox.Show(Resources.NoPoolavailable, "Pools", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    AllowAddingWwnnPool = true;
                    IsWwnnAuto = true;
                }
                else if (SelectedWwnnPool != null && !_iswwnnauto)
                { SetPoolValue("poolID", SelectedWwnnPool.ID, "WWNPool"); }
                else if (_iswwnnauto)
                {
                    SetPoolValue("poolID", string.Empty, "WWNPool");
                }

                OnPropertyChanged("IsWwnnAuto");
            }
        }

        private CalranexConfigurationPool _selectedWwnnPool;
        public CalranexConfigurationPool SelectedWwnnPool
        {
            get
            {
                return _selectedWwnnPool;
            }
            set
            {
                _selectedWwnnPool = value;
                if (_selectedWwnnPool != null && !IsWwnnAuto)
                    SetPoolValue("poolID", _selectedWwnnPool.ID, "WWNPool");
                OnPropertyChanged("SelectedWwnnPool");
            }

        }



        #endregion

        #region WwpnPool


        /// <summary>
        /// WWNN pools, loaded and defaulted like MacPoolsList, with the choice stored under
        /// WWNPool.
        /// </summary>
        private ObservableCollection<CalranexConfigurationPool> _wwnpools;
        public ObservableCollection<CalranexConfigurationPool> WwnPoolsList
        {
            get
            {
                if (_wwnpools == null)
                {
                    List<CalranexConfigurationPool> PoolList = ExecutionContextData.Instance.CMWrapper.GetConfigurationPoolByPoolType(ConfigurationPoolType.WwnnPool);
                    if (PoolList != null && PoolList.Count > 0)
                    {
                        _wwnpools = new ObservableCollection<CalranexConfigurationPool>(PoolList);
                        SelectedWwnnPool = _wwnpools.Where(pool => pool.ID == GetPoolValue("poolID", "WWNPool")).FirstOrDefault();
                        if (SelectedWwnnPool == null)
                        {
                            SelectedWwnnPool = _wwnpools[0];
                        }
                    }
                    else
                    {
                        _wwnpools = new ObservableCollection<CalranexConfigurationPool>();
                    }
                }

                return _wwnpools;

            }
            set
            {

            }

        }

        /// <summary>
        /// Same rules as IsvNicMacAuto, applied to the WWPPool element and SelectedWwpnPool.
        /// </summary>
        public bool IsWwpnAuto
        {
            get
            {
                _iswwpnauto = GetPoolValue("isAuto", "WWPPool").Equals("true") ? true : false;
                return _iswwpnauto;
            }
            set
            {
                _iswwpnauto = value;
                SetPoolValue("isAuto", value == true ? "true" : "false", "WWPPool");

                if (SelectedWwpnPool == null && !_iswwpnauto)
                {
                    SetPoolValue("poolID", string.Empty, "WWPPool");
                    MessageBox.Show(Resources.NoPoolavailable, "Pools", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    AllowAddingWwpnPool = true;
                    IsWwpnAuto = true;
                }
                else if (SelectedWwpnPool != null && !_iswwpnauto)
                { SetPoolValue("poolID", SelectedWwpnPool.ID, "WWPPool"); }
                else if (_iswwpnauto)
                {
                    SetPoolValue("poolID", string.Empty, "WWPPool");
                }
                OnPropertyChanged("IsWwpnAuto");
            }
        }

        private CalranexConfigurationPool _selectedWwpnPool;
        public CalranexConfigurationPool SelectedWwpnPool
        {
            get
            {
                return _selectedWwpnPool;
            }
            set
            {
                _selectedWwpnPool = value;
                if (_selectedWwpnPool != null && !IsWwpnAuto)
                    SetPoolValue("poolID", _selectedWwpnPool.ID, "WWPPool");
                OnPropertyChanged("SelectedWwpnPool");
            }
        }



        /// <summary>
        /// WWPN pools, handled like WwnPoolsList but for the WWPPool element.
        /// </summary>
        private ObservableCollection<CalranexConfigurationPool> _wwpnpools;
        public ObservableCollection<CalranexConfigurationPool> WwpPoolsList
        {
            get
            {
                if (_wwpnpools == null)
                {
                    List<CalranexConfigurationPool> PoolList = ExecutionContextData.Instance.CMWrapper.GetConfigurationPoolByPoolType(ConfigurationPoolType.WwpnPool);
                    if (PoolList != null && PoolList.Count > 0)
                    {
                        _wwpnpools = new ObservableCollection<CalranexConfigurationPool>(PoolList);
                        SelectedWwpnPool = _wwpnpools.Where(pool => pool.ID == GetPoolValue("poolID", "WWPPool")).FirstOrDefault();
                        if (SelectedWwpnPool == null)
                        {
                            SelectedWwpnPool = _wwpnpools[0];
                        }
                    }
                    else
                    {
                        _wwpnpools = new ObservableCollection<CalranexConfigurationPool>();
                    }
                }

                return _wwpnpools;

            }
            set
            {

            }

        }
        #endregion

        #region Pool Creation

        #region CreateMACPool

        /// <summary>
        /// Each pool-creation command is created on first read and reused afterwards.
        /// </summary>
        private ICommand _createVnicMacPoolCommand;

        public ICommand CreateVnicMacPoolCommand
        {
            get
            {
                if (_createVnicMacPoolCommand == null)
                {
                    _createVnicMacPoolCommand = new CustomCommand(new Action<object>(CreateVnicMacPool));
                }
                return _createVnicMacPoolCommand;
            }
        }
        private ICommand _createVhbaMacPoolCommand;

        public ICommand CreateVhbaMacPoolCommand
        {
            get
            {
                if (_createVhbaMacPoolCommand == null)
                {
                    _createVhbaMacPoolCommand = new CustomCommand(new Action<object>(CreateVhbaMacPool));
                }
                return _createVhbaMacPoolCommand;
            }
        }

        private ICommand _createWwnnPoolCommand;

        public ICommand CreateWwnnPoolCommand
        {
            get
            {
                if (_createWwnnPoolCommand == null)
                {
                    _createWwnnPoolCommand = new CustomCommand(new Action<object>(CreateWwnnPool));
                }
                return _createWwnnPoolCommand;
            }
        }
        private ICommand _createWwpnPoolCommand;

        public ICommand CreateWwpnPoolCommand
        {
            get
            {
                if (_createWwpnPoolCommand == null)
                {
                    _createWwpnPoolCommand = new CustomCommand(new Action<object>(CreateWwpnPool));
                }
                return _createWwpnPoolCommand;
            }
        }
        /// <summary>
        /// Opens the pool creation dialog with the names of the existing MAC pools and hooks its
        /// close button to the window. A pool is taken only when the dialog leaves a non-empty ID
        /// on ConfigPool.
        /// </summary>
        void CreateVnicMacPool(object Parameter)
        {
            CommonPoolView view = new CommonPoolView();
            // Reading MacPoolsList here loads the list before the dialog opens if it was not
            // loaded yet.
            MacPoolViewModel vm = new MacPoolViewModel(new ObservableCollection<string>(MacPoolsList.Select(d => d.Name)),ExecutionContextData.Instance.ConnectionManager);
            view.DataContext = vm;
            vm.CloseButtonHandler += view.Close;
            if (view.ShowDialog().HasValue && !string.IsNullOrEmpty(vm.ConfigPool.ID))
            {
                MacPoolsList.Add(vm.ConfigPool);
                SelectedvNicMacPool = vm.ConfigPool;
                // After the Add, a count of one means the new pool is the only MAC pool, so it is
                // chosen for vHBAs as well.
                if (MacPoolsList.Count <=1)
                {
                    SelectedvHbaMacPool = vm.ConfigPool;
                }
                // The pool is chosen first, possibly while still in auto mode. Turning auto off
                // afterwards then finds a pool and writes its ID instead of showing the no-pool
                // message.
                IsvNicMacAuto = false;
            }
        }

        /// <summary>
        /// Same as CreateVnicMacPool with the vHBA and vNIC roles swapped.
        /// </summary>
        void CreateVhbaMacPool(object Parameter)
        {
            CommonPoolView view = new CommonPoolView();
            MacPoolViewModel vm = new MacPoolViewModel(new ObservableCollection<string>(MacPoolsList.Select(d => d.Name)), ExecutionContextData.Instance.ConnectionManager);
            view.DataContext = vm;
            vm.CloseButtonHandler += view.Close;
            if (view.ShowDialog().HasValue && !string.IsNullOrEmpty(vm.ConfigPool.ID))
            {
                MacPoolsList.Add(vm.ConfigPool);
                SelectedvHbaMacPool = vm.ConfigPool;
                if (MacPoolsList.Count <= 1)
                {
                    SelectedvNicMacPool = vm.ConfigPool;
                }
                IsvHbaMacAuto = false;
            }
        }

        /// <summary>
        /// Creates a WWNN pool through the shared pool dialog, selects it, then switches WWNN
        /// assignment to manual, in that order for the same reason as in CreateVnicMacPool.
        /// </summary>
        void CreateWwnnPool(object Parameter)
        {
            CommonPoolView view = new CommonPoolView();
            WwnWwpViewModel vm = new WwnWwpViewModel(ConfigurationPoolType.WwnnPool, new ObservableCollection<string>(WwnPoolsList.Select(d => d.Name)), ExecutionContextData.Instance.ConnectionManager);
            view.DataContext = vm;
            vm.CloseButtonHandler += view.Close;
            if (view.ShowDialog().HasValue && !string.IsNullOrEmpty(vm.ConfigPool.ID))
            {
                WwnPoolsList.Add(vm.ConfigPool);
                SelectedWwnnPool = vm.ConfigPool;
                IsWwnnAuto = false;
            }
        }

        /// <summary>
        /// Same as CreateWwnnPool, for the WWPN pool type and list.
        /// </summary>
        void CreateWwpnPool(object Parameter)
        {
            CommonPoolView view = new CommonPoolView();
            WwnWwpViewModel vm = new WwnWwpViewModel(ConfigurationPoolType.WwpnPool, new ObservableCollection<string>(WwpPoolsList.Select(d => d.Name)),ExecutionContextData.Instance.ConnectionManager);
            view.DataContext = vm;
            vm.CloseButtonHandler += view.Close;
            if (view.ShowDialog().HasValue && !string.IsNullOrEmpty(vm.ConfigPool.ID))
            {
                WwpPoolsList.Add(vm.ConfigPool);
                SelectedWwpnPool = vm.ConfigPool;
                IsWwpnAuto = false;
            }
        }
        #endregion
        #endregion
    }
}
