using Calranex.Imc;
using Calranex.Integration.Common;
using Calranex.Integration.ProfilesManager.Properties;
using Calranex.Integration.Types;
using Calranex.Integration.UI.Common.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using System.Xml;

namespace Calranex.Integration.ProfilesManager.ViewModel.VIC
{
    /// <summary>
    /// VicVHbaPropertyViewModel Class: adds, clones or shows a vHBA (adaptorHostFcIf) of a VIC adapter in the profile.
    /// </summary>
    public class VicVHbaPropertyViewModel : NotifyPropertyChanged, IDataErrorInfo
    {
        private XmlDocument _profileXml;
        private XmlNode VicAdaptorNode;
        private XmlNode NodeProperty;
        private XmlNode OrginalNode;
        private string ModelProperty;
        private string VHbaName;
        private List<string> UsedChannelNumbers;

        /// <summary>
        /// Validation Properties
        /// </summary>
        private readonly string[] ValidatedProperties = new string[]
        {
            "Name",
            "PciOrder",
            "channelNumber",
            "portProfile"
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="VicVHbaPropertyViewModel"/> class.
        /// </summary>
        /// <param name="profileXml">XmlDocument - the VIC profile, changed in place on save</param>
        /// <param name="task">string - "add", "clone" or "show"</param>
        /// <param name="vHbaName">string - the vHBA to clone or show</param>
        /// <param name="usedChannelNumbers">List - channel numbers used by the other vNICs and vHBAs</param>
        /// <param name="adaptor">VicAdaptorConfig - the adapter of the vHBA</param>
        public VicVHbaPropertyViewModel(ref XmlDocument profileXml, string task, string vHbaName, List<string> usedChannelNumbers, VicAdaptorConfig adaptor)
        {
            _profileXml = profileXml;
            ModelProperty = task;
            VHbaName = vHbaName;
            UsedChannelNumbers = usedChannelNumbers ?? new List<string>();
            VicAdaptorNode = profileXml.SelectSingleNode(string.Format("//adaptorUnit[@uniqueIndex='{0}']", adaptor.UniqueID));

            if (task == "add")
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(IsVntagMode ? Resources.VIC_Config_vntg : Resources.VIC_Config);
                OrginalNode = _profileXml.ImportNode(doc.SelectSingleNode("//adaptorHostFcIf"), true);
                foreach (XmlNode bootEntry in OrginalNode.SelectNodes("adaptorFcBootTable"))
                {
                    OrginalNode.RemoveChild(bootEntry);
                }
                OrginalNode.SelectSingleNode("adaptorFcGenProfile").Attributes["order"].Value = "ANY";
            }
            else
            {
                OrginalNode = VicAdaptorNode.SelectSingleNode(string.Format("adaptorHostFcIf[@name='{0}']", vHbaName)).CloneNode(true);
            }
            NodeProperty = OrginalNode.CloneNode(true);
            if (task != "show")
            {
                // A new vHBA needs its own name.
                NodeProperty.Attributes["status"].Value = "created";
                SetVHbaAttributeValue("name", string.Empty);
                SetVHbaAttributeValue("rn", string.Empty);
            }

            SaveCommand = new RelayCommand<object>(p => { if (SaveProperties()) { CloseWindow(p); } }, p => IsValidated);
            ResetCommand = new CustomCommand(() => ResetProperties(), true);
        }

        #region Commands

        /// <summary>
        /// Gets or sets the save command (the parameter is the dialog, closed after saving).
        /// </summary>
        public ICommand SaveCommand { get; set; }

        /// <summary>
        /// Gets or sets the reset command.
        /// </summary>
        public CustomCommand ResetCommand { get; set; }

        /// <summary>
        /// Writes the vHBA into its adapter: in place of the shown vHBA, or after the last vHBA for add and clone.
        /// </summary>
        /// <returns>True when the values were valid and written.</returns>
        public bool SaveProperties()
        {
            if (!IsValidated)
            {
                return false;
            }
            if (ModelProperty == "show")
            {
                XmlNode shownNode = VicAdaptorNode.SelectSingleNode(string.Format("adaptorHostFcIf[@name='{0}']", VHbaName));
                VicAdaptorNode.ReplaceChild(NodeProperty, shownNode);
            }
            else
            {
                XmlNodeList vHbaNodes = VicAdaptorNode.SelectNodes("adaptorHostFcIf");
                VicAdaptorNode.InsertAfter(NodeProperty, vHbaNodes[vHbaNodes.Count - 1]);
            }
            return true;
        }

        private void CloseWindow(object parameter)
        {
            System.Windows.Window window = parameter as System.Windows.Window;
            if (window != null)
            {
                window.DialogResult = true;
                window.Close();
            }
        }

        /// <summary>
        /// Method for resetting the properties
        /// </summary>
        public void ResetProperties()
        {
            if (System.Windows.MessageBox.Show(Resources.AreYouSureYouWantToResetTheSettingsToDefau, Resources.CreateVICAdaptorConfigurationProfile,
                System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.No)
            {
                return;
            }
            string name = Name;
            NodeProperty = OrginalNode.CloneNode(true);
            if (ModelProperty != "show")
            {
                NodeProperty.Attributes["status"].Value = "created";
                Name = name;
            }
            foreach (string property in new string[] { "Name", "IsPciOrderAny", "PciOrder", "uplinkPort", "SanBoot", "channelNumber", "portProfile" })
            {
                this.OnPropertyChanged(property);
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the profile XML.
        /// </summary>
        public XmlDocument ProfileXml
        {
            get { return _profileXml; }
        }

        /// <summary>
        /// Gets whether the adapter is in VNTAG mode (channel number and port profile apply).
        /// </summary>
        public bool IsVntagMode
        {
            get
            {
                XmlNode genProfile = VicAdaptorNode.SelectSingleNode("adaptorGenProfile");
                return genProfile != null && genProfile.Attributes["vntagMode"] != null
                    && genProfile.Attributes["vntagMode"].Value.ToLower() == "enabled";
            }
        }

        /// <summary>
        /// Gets whether the name can be edited (not for a shown vHBA).
        /// </summary>
        public bool IsNameEnabled
        {
            get { return ModelProperty != "show"; }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get { return GetVHbaAttributeValue("name"); }
            set
            {
                SetVHbaAttributeValue("name", value.Trim());
                SetVHbaAttributeValue("rn", "host-fc-" + value.Trim());
                this.OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Gets the WWNN (assigned from the profile's WWNN pool or AUTO when applied).
        /// </summary>
        public string Wwnn
        {
            get { return GetVHbaAttributeValue("wwnn"); }
        }

        /// <summary>
        /// Gets the WWPN (assigned from the profile's WWPN pool or AUTO when applied).
        /// </summary>
        public string Wwpn
        {
            get { return GetVHbaAttributeValue("wwpn"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the PCI order is ANY.
        /// </summary>
        public bool IsPciOrderAny
        {
            get { return GetVHbaAttributeValue("order", "adaptorFcGenProfile").ToLower() == "any"; }
            set
            {
                SetVHbaAttributeValue("order", "adaptorFcGenProfile", value ? "ANY" : string.Empty);
                this.OnPropertyChanged("IsPciOrderAny");
                this.OnPropertyChanged("PciOrder");
            }
        }

        /// <summary>
        /// Gets or sets the PCI order.
        /// </summary>
        public string PciOrder
        {
            get { return IsPciOrderAny ? string.Empty : GetVHbaAttributeValue("order", "adaptorFcGenProfile"); }
            set
            {
                SetVHbaAttributeValue("order", "adaptorFcGenProfile", value.Trim());
                this.OnPropertyChanged("PciOrder");
            }
        }

        /// <summary>
        /// Gets or sets the uplink port.
        /// </summary>
        public string uplinkPort
        {
            get { return GetVHbaAttributeValue("uplinkPort"); }
            set
            {
                SetVHbaAttributeValue("uplinkPort", value);
                this.OnPropertyChanged("uplinkPort");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the vHBA boots from SAN.
        /// </summary>
        public bool SanBoot
        {
            get { return GetVHbaAttributeValue("sanBoot").ToLower() == "enabled"; }
            set
            {
                SetVHbaAttributeValue("sanBoot", value ? "enabled" : "disabled");
                this.OnPropertyChanged("SanBoot");
            }
        }

        /// <summary>
        /// Gets or sets the channel number (VNTAG mode).
        /// </summary>
        public string channelNumber
        {
            get { return GetVHbaAttributeValue("channelNumber"); }
            set
            {
                SetVHbaAttributeValue("channelNumber", value.Trim());
                this.OnPropertyChanged("channelNumber");
            }
        }

        /// <summary>
        /// Gets or sets the port profile (VNTAG mode).
        /// </summary>
        public string portProfile
        {
            get { return GetVHbaAttributeValue("portProfile"); }
            set
            {
                SetVHbaAttributeValue("portProfile", value);
                this.OnPropertyChanged("portProfile");
            }
        }

        /// <summary>
        /// Gets the uplink ports.
        /// </summary>
        public ObservableCollection<string> SrcUplinkPort
        {
            get { return new ObservableCollection<string>(AdaptorHostEthIf.UplinkPortMeta.Restriction.ValueSet); }
        }

        /// <summary>
        /// Gets the channel number range
        /// </summary>
        public string ChannelNumberRange
        {
            get { return "( " + AdaptorHostEthIf.ChannelNumberMeta.Restriction.Range[0].ToString() + " )"; }
        }

        #endregion Public Properties

        #region IDataErrorInfo Members

        string IDataErrorInfo.Error
        {
            get { return null; }
        }

        string IDataErrorInfo.this[string PropertyName]
        {
            get { return GetValidationErrorForProperty(PropertyName); }
        }

        /// <summary>
        /// Gets whether every validated property is valid.
        /// </summary>
        public bool IsValidated
        {
            get
            {
                foreach (string property in ValidatedProperties)
                {
                    if (GetValidationErrorForProperty(property) != null)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Gets the validation error for property.
        /// </summary>
        /// <param name="PropertyName">string - gets the PropertyName</param>
        /// <returns>Returns the error, or null</returns>
        string GetValidationErrorForProperty(string PropertyName)
        {
            string Error = null;
            switch (PropertyName)
            {
                case "Name":
                    if (string.IsNullOrEmpty(this.Name))
                    {
                        Error = string.Format(Resources.CannotBeEmpty, PropertyName);
                    }
                    else if (ModelProperty != "show" && IsNameUsed(this.Name))
                    {
                        Error = string.Format("{0} Already Exists", PropertyName);
                    }
                    else if (!Utilities.ValidatePropertyValue(AdaptorHostEthIf.NameMeta.Restriction, this.Name, out Error))
                    {
                        Error = "Must be an alphanumeric and can contain only underscore, hyphen and period";
                    }
                    else
                    {
                        Error = null;
                    }
                    break;

                case "PciOrder":
                    if (!this.IsPciOrderAny)
                    {
                        string rangeError = null;
                        if (!Utilities.ValidatePropertyValue("0-17", this.PciOrder, ref rangeError))
                        {
                            Error = Resources.NotvalidValue;
                        }
                        else if (IsPciOrderUsed(this.PciOrder))
                        {
                            Error = "PCI Order already used.";
                        }
                    }
                    break;

                case "channelNumber":
                    if (this.IsVntagMode)
                    {
                        if (UsedChannelNumbers.Contains(this.channelNumber))
                        {
                            Error = "Channel Number already used.";
                        }
                        else if (!Utilities.ValidatePropertyValue(AdaptorHostEthIf.ChannelNumberMeta.Restriction, this.channelNumber, out Error))
                        {
                            Error = Resources.NotvalidValue;
                        }
                        else
                        {
                            Error = null;
                        }
                    }
                    break;

                case "portProfile":
                    if (this.IsVntagMode && string.IsNullOrEmpty(this.portProfile))
                    {
                        Error = string.Format(Resources.CannotBeEmpty, PropertyName);
                    }
                    break;
            }
            return Error;
        }

        /// <summary>
        /// Tells whether another vNIC or vHBA of the adapter has this PCI order.
        /// </summary>
        private bool IsPciOrderUsed(string pciOrder)
        {
            foreach (XmlNode order in VicAdaptorNode.SelectNodes("adaptorHostEthIf/adaptorEthGenProfile/@order | adaptorHostFcIf/adaptorFcGenProfile/@order"))
            {
                string owner = ((XmlAttribute)order).OwnerElement.ParentNode.Attributes["name"].Value;
                if (order.Value == pciOrder && !(ModelProperty == "show" && owner == VHbaName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tells whether a vNIC or vHBA of the adapter has this name.
        /// </summary>
        private bool IsNameUsed(string name)
        {
            foreach (XmlNode node in VicAdaptorNode.SelectNodes("adaptorHostFcIf | adaptorHostEthIf"))
            {
                if (node.Attributes["name"] != null && node.Attributes["name"].Value == name)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion IDataErrorInfo Members

        #region Xml access

        private string GetVHbaAttributeValue(string attributeName)
        {
            XmlAttribute attribute = NodeProperty.Attributes[attributeName];
            return attribute != null ? attribute.Value : string.Empty;
        }

        private string GetVHbaAttributeValue(string attributeName, string MO)
        {
            XmlNode child = NodeProperty.SelectSingleNode(MO);
            XmlAttribute attribute = child != null ? child.Attributes[attributeName] : null;
            return attribute != null ? attribute.Value : string.Empty;
        }

        private void SetVHbaAttributeValue(string attributeName, string attributeValue)
        {
            XmlAttribute attribute = NodeProperty.Attributes[attributeName];
            if (attribute != null)
            {
                attribute.Value = attributeValue;
            }
        }

        private void SetVHbaAttributeValue(string attributeName, string MO, string attributeValue)
        {
            XmlNode child = NodeProperty.SelectSingleNode(MO);
            if (child != null && child.Attributes[attributeName] != null)
            {
                child.Attributes[attributeName].Value = attributeValue;
            }
        }

        #endregion
    }
}
