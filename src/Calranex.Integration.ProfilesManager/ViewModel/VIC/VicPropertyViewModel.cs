/*
 * Backs a WPF dialog that shows, clones or adds one Ethernet host interface (an adaptorHostEthIf
 * element) of a VIC adaptor inside a profile XmlDocument. The constructor finds the adaptor's
 * adaptorUnit node and builds NodeProperty, a detached deep copy of the interface being edited,
 * taken either from the stored element or from a sample XML resource. Every bound property reads
 * and writes attributes of that copy or of its named child profile elements, so the profile
 * document stays unchanged until SaveProperties splices the copy back in. Validation runs through
 * IDataErrorInfo against generated metadata restrictions and sibling-uniqueness checks, and the
 * save command is enabled only while the dialog's element tree reports no binding errors.
 * ResetProperties rebuilds the copy and re-raises change notifications so the bound controls read
 * it again.
 */
using Calranex.Imc;
using Calranex.Integration.Common;
using Calranex.Integration.ConfigurationManager;
using Calranex.Integration.ProfilesManager.Properties;
using Calranex.Integration.Types;
using Calranex.Integration.UI.Common.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;

namespace Calranex.Integration.ProfilesManager.ViewModel.VIC
{
    /// <summary>
    /// VicPropertyViewModel Class
    /// </summary>
    public class VicPropertyViewModel : NotifyPropertyChanged, IDataErrorInfo
    {
        private ConfigMgrWrapper wrapper = new ConfigMgrWrapper();
        /// <summary>
        /// Profile document being edited. It owns the adaptor node, and in add mode the template is
        /// imported into it so that the new node can later be appended to it.
        /// </summary>
        private XmlDocument _profilexml;
        /// <summary>
        /// The adaptorUnit element whose uniqueIndex matches the adaptor's UniqueID. All lookups
        /// for stored interfaces, duplicate checks and the save target are relative to it, so they
        /// only see its direct children.
        /// </summary>
        private XmlNode VicAdaptorNode;
        /// <summary>
        /// Name of the interface being shown or cloned, or eth0 when none was given. Save and reset
        /// use it to find the stored element again, so it keeps the constructor's value even if the
        /// Name property is edited later.
        /// </summary>
        private string VicName = string.Empty;
        /// <summary>
        /// Working copy that every property accessor edits. It is a clone that is not attached to
        /// the document, so edits are lost if the dialog closes without SaveProperties running.
        /// </summary>
        private XmlNode NodeProperty;
        /// <summary>
        /// Class-of-service choices, built once by CoSRange and returned by SrcCoS.
        /// </summary>
        private ObservableCollection<string> srcCos;
        /// <summary>
        /// Dialog mode: show, clone or add. It is compared with exact, case-sensitive equality
        /// everywhere except the Name duplicate check, which lowercases it first.
        /// </summary>
        private string ModelProperty;
        /// <summary>
        /// Used only in add mode. This imported template stays at its defaults so ResetProperties
        /// can clone it again; it is never inserted into the document itself.
        /// </summary>
        private XmlNode OrginalNode;
        private List<Object> validItems = new List<Object>();

        /// <summary>
        /// Validation Properties
        /// </summary>
        private readonly string[] ValidatedProperties = new string[]
        {
            "Name",
            "MTU",
            "PciOrder",
            "channelNumber",
            "vlan",
            "rateLimit", 
            "portProfile",
            "uplinkFailbackTimeout",
            "adaptorEthCompQueueProfile_Count",
            "adaptorEthRecvQueueProfile_Count",
            "adaptorEthRecvQueueProfile_Size",
            "adaptorEthWorkQueueProfile_count",
            "adaptorEthRecvQueueProfile_Size",
            "adaptorEthInterruptProfile_Count",
            "coalescingTime"
            };

        /// <summary>
        /// Initializes a new instance of the <see cref="VicPropertyViewModel"/> class.
        /// </summary>
        /// <param name="profileXML">XmlDocument - gets the ProfileXML</param>
        /// <param name="ModelProperty">string - gets the ModelProperty</param>
        /// <param name="vNicName">string - gets the vNicName</param>
        /// <param name="vicadaptor">VicAdaptorConfig - gets the vicadaptor</param>
        public VicPropertyViewModel(XmlDocument profileXML, string ModelProperty, string vNicName, VicAdaptorConfig vicadaptor)
        {
            // The document and mode are stored first because the adaptor lookup and the mode
            // branches below depend on them.
            _profilexml = profileXML;
            this.ModelProperty = ModelProperty;
            // Finds the adaptor anywhere in the document by its uniqueIndex attribute. Every later
            // step assumes a match exists; with no match VicAdaptorNode is null and the first
            // SelectSingleNode on it throws.
            VicAdaptorNode = profileXML.SelectSingleNode(string.Format("//adaptorUnit[@uniqueIndex='{0}']", vicadaptor.UniqueID));

            // Show mode edits a deep copy of the stored interface, so the stored node stays
            // untouched until SaveProperties replaces it.
            if (ModelProperty == "show")
            {
                NodeProperty = VicAdaptorNode.SelectSingleNode(string.Format("adaptorHostEthIf[@name='{0}']", vNicName)).CloneNode(true);
            }
            else if (ModelProperty == "clone")
            {
                // Clone mode starts from the same deep copy of the source interface, including its
                // name, channel number and PCI order.
                NodeProperty = VicAdaptorNode.SelectSingleNode(string.Format("adaptorHostEthIf[@name='{0}']", vNicName)).CloneNode(true);
                // The copy is marked status created instead of carrying over the source's status
                // value.
                NodeProperty.Attributes["status"].Value = "created";
            }
            else if (ModelProperty == "add")
            {
                // The adaptor-level vntagMode attribute on adaptorGenProfile decides which sample
                // template is loaded, so a new interface starts with the attribute set that
                // matches the adaptor's mode.
                bool isVntag = VicAdaptorNode.SelectSingleNode("adaptorGenProfile").Attributes["vntagMode"].Value.ToString().Equals("enabled") ? true : false;

                // The template is parsed into a separate throwaway document, so its nodes belong
                // to that document and cannot be appended to the profile directly.
                XmlDocument doc = new XmlDocument();
                if (isVntag)
                    doc.LoadXml(Resources.samplevNicXml_vntag);
                else
                    doc.LoadXml(Resources.samplevNicXml);

                // ImportNode makes a deep copy owned by the profile document, which AppendChild in
                // SaveProperties requires. Importing does not insert the node anywhere.
                OrginalNode = _profilexml.ImportNode(doc.SelectSingleNode("adaptorHostEthIf"), true);
                // The working copy is cloned from the imported node, so OrginalNode keeps the
                // template defaults for a later reset.
                NodeProperty = OrginalNode.CloneNode(true);     
            }
            // An empty or null name falls back to eth0. For show and clone this is the source
            // interface name that save and reset look up again.
            VicName = string.IsNullOrEmpty(vNicName) ? "eth0" : vNicName;


            // Runs before the commands are created so that SrcCoS is already filled when bindings
            // first read it.
            CoSRange();
            // The save command's parameter is expected to be the dialog Window: CanSaveProperties
            // walks that window's element tree for errors, and SaveProperties closes it.
            SaveCommand = new RelayCommand<Object>(SaveProperties, CanSaveProperties);
            ResetCommand = new CustomCommand(() => ResetProperties(), true);
        }

        /// <summary>
        /// Determines whether this instance can save properties.
        /// </summary>
        /// <param name="obj">object - gets the obj</param>
        /// <returns>Returns boolean</returns>
        private bool CanSaveProperties(object obj)
        {
            // The command parameter is cast with as, so a parameter that is not a DependencyObject
            // reaches IsValid as null.
            return IsValid(obj as DependencyObject);
        }

        /// <summary>
        /// Determines whether the specified obj is valid.
        /// </summary>
        /// <param name="obj">DependencyObject - gets the obj</param>
        /// <returns>
        ///   <c>true</c> if the specified obj is valid; otherwise, <c>false</c>.
        /// </returns>
        private bool IsValid(DependencyObject obj)
        {
            // Recursive check: an element counts as valid when WPF reports no validation error on
            // it and every logical child that is a DependencyObject is valid too. OfType skips
            // non-visual children such as plain strings. Errors returned by the IDataErrorInfo
            // indexer appear as binding validation errors on the bound controls, which is how
            // GetValidationErrorForProperty enables or disables the save button.
            return !Validation.GetHasError(obj) && LogicalTreeHelper.GetChildren(obj).OfType<DependencyObject>().All(IsValid);
        }

        /// <summary>
        /// Cos Ranges
        /// </summary>
        private void CoSRange()
        {
            // The class-of-service restriction pattern is expected in the form [a-b]. Substring
            // drops its first and last characters, so a pattern of [0-6] becomes the text 0-6.
            string CoS = AdaptorHostEthIf.ClassOfServiceMeta.Restriction.Pattern.Substring(1, AdaptorHostEthIf.ClassOfServiceMeta.Restriction.Pattern.Length - 2);
            srcCos = new ObservableCollection<string>();
            // Parses the lower bound from the text before the hyphen and counts up to the bound
            // after it, including that bound; 0-6 yields the seven strings 0 through 6. If the
            // lower bound is larger than the upper bound, the list stays empty.
            int startValue = Convert.ToInt32(CoS.Split('-')[0].Trim());
            while (startValue <= Convert.ToInt32(CoS.Split('-')[1].Trim()))
            {
                srcCos.Add(startValue.ToString());
                startValue++;
            }
        }

        /// <summary>
        /// Gets the profile XML.
        /// </summary>
        public XmlDocument ProfileXML
        {
            get
            {
                return _profilexml;
            }
            set
            {
                // Replacing the document does not update VicAdaptorNode, NodeProperty or
                // OrginalNode, which still belong to the document given to the constructor.
                _profilexml = value;
            }
        }

        /// <summary>
        /// Gets or sets the save command.
        /// </summary>
        public ICommand SaveCommand { get; set; }
        /// <summary>
        /// Gets or sets the reset command.
        /// </summary>
        public CustomCommand ResetCommand { get; set; }

        /// <summary>
        /// Method for saving the properties
        /// </summary>
        /// <param name="parameter">object - gets the window</param>
        public void SaveProperties(Object parameter)
        {
            // Writes the working copy into the profile document. The property accessors never
            // touch the document, so this is the only place where edits become part of the
            // profile.
            XmlNode vNICNode;
            // Clone and add both produce a new interface, so the copy is appended and no stored
            // node is removed.
            if (!ModelProperty.Equals("show"))
            {
                // The target parent is found through the stored interface named eth0, so these
                // modes assume the adaptor already holds an eth0 interface. The copy goes after
                // all existing children of that parent.
                vNICNode = VicAdaptorNode.SelectSingleNode(string.Format("adaptorHostEthIf[@name='{0}']", "eth0")).ParentNode;
                // From here on NodeProperty is part of the document, so any further edits through
                // this view model change the profile directly.
                vNICNode.AppendChild(NodeProperty);
            }
            else
            {
                // Show mode replaces the stored interface in place: it finds the stored node by
                // the original name, remembers its next sibling, removes it, and then inserts the
                // copy before that sibling.
                XmlNode RemoteNode = VicAdaptorNode.SelectSingleNode(string.Format("adaptorHostEthIf[@name='{0}']", VicName));
                // The sibling is read before RemoveChild because a removed node no longer has
                // siblings.
                XmlNode index = RemoteNode.NextSibling;
                if (RemoteNode != null)
                {
                    vNICNode = RemoteNode.ParentNode;
                    vNICNode.RemoveChild(RemoteNode);
                }
                else
                {
                    vNICNode = VicAdaptorNode.SelectSingleNode(string.Format("adaptorHostEthIf[@name='{0}']", "eth0")).ParentNode;
                }
                // Keeps the original position. For example, with children eth0, eth1 and fc0,
                // editing eth1 puts the copy back before fc0; when the edited node was last, it is
                // appended instead.
                if (index != null)
                {
                    vNICNode.InsertBefore(NodeProperty, index);
                }
                else
                {
                    vNICNode.AppendChild(NodeProperty);
                }
            }

            // Explicit cast: a null parameter stays null and skips closing, while any other
            // non-Window parameter throws InvalidCastException.
            Window win = (Window)parameter;

            if (win != null)
            {
                // Setting DialogResult to true tells the ShowDialog caller that the profile was
                // changed.
                win.DialogResult = true;
                win.Close();
            }
            
        }

        /// <summary>
        /// Method for resetting the properties
        /// </summary>
        public void ResetProperties()
        {
            // Asks for confirmation first; with YesNo buttons, only an explicit No cancels the
            // reset.
            MessageBoxResult result = MessageBox.Show(Resources.AreYouSureYouWantToResetTheSettingsToDefau,
                                                      Resources.CreateVICAdaptorConfigurationProfile, 
                                                      MessageBoxButton.YesNo,
                                                      MessageBoxImage.Question);
            if(result == MessageBoxResult.No)
            {
                return;
            }

            // Add mode restores a fresh clone of the untouched template. The other modes re-read
            // the stored interface by VicName, which discards every unsaved edit.
            if(ModelProperty.Equals("add"))
            {
                NodeProperty = OrginalNode.CloneNode(true); 
            }
            else
            {
                NodeProperty = VicAdaptorNode.SelectSingleNode(string.Format("adaptorHostEthIf[@name='{0}']", this.VicName)).CloneNode(true);
                if (ModelProperty.Equals("clone"))
                {
                    // The fresh clone carries the source's status again, so clone mode reapplies
                    // status created as the constructor does.
                    NodeProperty.Attributes["status"].Value = "created";
                }
            }

            // Bindings only read NodeProperty again when notified, so every bound property name is
            // raised here. A newly bound property needs its own line here, or it keeps showing its
            // value from before the reset.
            this.OnPropertyChanged("IsNameVisible");
            this.OnPropertyChanged("Name");
            this.OnPropertyChanged("MTU");
            this.OnPropertyChanged("IsMacAuto");
            this.OnPropertyChanged("MAC");
            this.OnPropertyChanged("IsPciOrderAny");
            this.OnPropertyChanged("PciOrder");
            this.OnPropertyChanged("PXEBoot");
            this.OnPropertyChanged("usnicCount");
            this.OnPropertyChanged("uplinkPort");
            this.OnPropertyChanged("channelNumber");
            this.OnPropertyChanged("portProfile");
            this.OnPropertyChanged("classOfService");
            this.OnPropertyChanged("IsVlanNone");
            this.OnPropertyChanged("vlan");
            this.OnPropertyChanged("vlanMode");
            this.OnPropertyChanged("IsratelimitOff");
            this.OnPropertyChanged("rateLimit");
            this.OnPropertyChanged("uplinkFailover");
            this.OnPropertyChanged("uplinkFailbackTimeout"); 
            this.OnPropertyChanged("trustedClassOfService");
            this.OnPropertyChanged("adaptorEthCompQueueProfile_Count");
            this.OnPropertyChanged("largeReceive");
            this.OnPropertyChanged("tcpRxChecksum");
            this.OnPropertyChanged("tcpSegment");
            this.OnPropertyChanged("tcpTxChecksum");
            this.OnPropertyChanged("adaptorEthRecvQueueProfile_Count");
            this.OnPropertyChanged("adaptorEthRecvQueueProfile_Size");
            this.OnPropertyChanged("adaptorIpV4RssHashProfile_ipHash");
            this.OnPropertyChanged("adaptorIpV4RssHashProfile_tcpHash");
            this.OnPropertyChanged("adaptorExtIpV6RssHashProfile_ipHash");
            this.OnPropertyChanged("adaptorExtIpV6RssHashProfile_tcpHash");
            this.OnPropertyChanged("adaptorEthWorkQueueProfile_count");
            this.OnPropertyChanged("adaptorEthWorkQueueProfile_ringSize");
            this.OnPropertyChanged("adaptorIpV6RssHashProfile_ipHash");
            this.OnPropertyChanged("adaptorIpV6RssHashProfile_tcpHash");
            this.OnPropertyChanged("receiveSideScaling");
            this.OnPropertyChanged("coalescingType");
            this.OnPropertyChanged("coalescingTime");
            this.OnPropertyChanged("mode");
            this.OnPropertyChanged("adaptorEthInterruptProfile_Count");
        }

        #region IDataErrorInfo Members

        /// <summary>
        /// Gets the error message.
        /// </summary>
        string IDataErrorInfo.Error
        {
            // No object-level error is ever reported; all validation goes through the indexer, one
            // property at a time.
            get { return null; }
        }

        /// <summary>
        /// Validates the value for a property.
        /// </summary>
        /// <param name="PropertyName">string - gets the PropertyName</param>
        string IDataErrorInfo.this[string PropertyName]
        {
            get
            {
                // WPF calls this with a bound property's name when a binding that validates on
                // data errors updates. A null return means the value is valid; any string is shown
                // as that control's error.
                string result = null;
                result = this.GetValidationErrorForProperty(PropertyName);
                return result;
            }
        }

        /// <summary>
        /// Gets the validated.
        /// </summary>
        public bool IsValidated
        {
            get
            {
                // Stops at the first listed property that has an error. Properties missing from
                // ValidatedProperties, such as MAC and adaptorEthWorkQueueProfile_ringSize, are
                // not checked here even though the indexer validates them.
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
        /// <returns>Returns string</returns>
        string GetValidationErrorForProperty(string PropertyName)
        {
            // Null means valid. Each case runs its checks in order and the first failure sets the
            // message; property names without a case return null.
            string Error = null;

            // Validate property.
            switch (PropertyName)
            {
                // Name checks run in this order: empty, already taken by one of the adaptor's
                // stored interfaces, containing a colon, and finally the generated name
                // restriction.
                case "Name":
                    if (string.IsNullOrEmpty(this.Name))
                    {
                        Error = string.Format("{0} Cannot be Empty", PropertyName);
                        break;
                    }
                    else if (GetAddedVics(this.Name) && !ModelProperty.ToLower().Equals("show"))
                    {
                        Error = string.Format("{0} Already Exists", PropertyName);
                        break;
                    }
                    else if (this.Name.IndexOf(':') > -1)
                    {
                        Error = "Must be an alphanumeric and can contain only underscore, hyphen and period";
                        break;
                    }
                    else if (!Utilities.ValidatePropertyValue(AdaptorHostEthIf.NameMeta.Restriction, this.Name, out Error))
                    {
                        Error = "Must be an alphanumeric and can contain only underscore, hyphen and period";
                        break;
                    }
                    break;

                case "MTU":
                    // On failure the helper's message is replaced with the generic NotvalidValue
                    // resource text, the same pattern most cases below follow.
                    if (!Utilities.ValidatePropertyValue(AdaptorHostEthIf.MtuMeta.Restriction, this.MTU, out Error))
                    {
                        Error = Resources.NotvalidValue;
                    }
                    break;

                case "MAC":
                    // Fails only when the value breaks the MAC restriction and the MAC is not
                    // AUTO. In AUTO mode the MAC getter returns empty, and the AUTO flag lets that
                    // empty value pass.
                    if (!Utilities.ValidatePropertyValue(AdaptorHostEthIf.MacMeta.Restriction, this.MAC, out Error) && !this.IsMacAuto)
                    {
                        Error = Resources.NotvalidValue;
                    }
                    break;

                case "PciOrder":
                    // The duplicate check runs before the ANY test. It compares the displayed
                    // order with the order attribute of every other stored interface; a numeric
                    // order must then also fit the range text 0-17 that is passed to the helper.
                    if (ValidatePciOrder(this.PciOrder, Name))
                    {
                        Error = "PCI Order already used.";
                    }
                    else if (!this.IsPciOrderAny)
                    {
                        if (!Utilities.ValidatePropertyValue("0-17", this.PciOrder, ref Error))
                        {
                            Error = Resources.NotvalidValue;
                        }
                    }
                    break;

                case "channelNumber":
                    // Channel numbers are checked only in VNTAG mode. The copy's number must
                    // differ from that of every other stored adaptorHostEthIf and adaptorHostFcIf,
                    // and it must match the generated restriction.
                    if (this.IsVntagMode)
                    {
                        if (ValidateChannelNumber(this.channelNumber, Name))
                        {
                            Error = "Channel Number already used.";
                        }
                        else if (!Utilities.ValidatePropertyValue(AdaptorHostEthIf.ChannelNumberMeta.Restriction, this.channelNumber, out Error))
                        {
                            Error = Resources.NotvalidValue;
                        }
                    }
                    break;

                case "vlan":
                    // VLAN is checked only outside VNTAG mode and only when it is not NONE,
                    // because the vlan getter returns empty for NONE.
                    if (!this.IsVntagMode)
                    {
                        if (!this.IsVlanNone)
                        {
                            if (!Utilities.ValidatePropertyValue(AdaptorEthGenProfile.VlanMeta.Restriction, this.vlan, out Error))
                            {
                                Error = Resources.NotvalidValue;
                            }
                        }
                    }
                    break;

                case "rateLimit":
                    // Rate limit follows the same rule as VLAN: it is checked only outside VNTAG
                    // mode and only when it is not OFF.
                    if (!this.IsVntagMode)
                    {
                        if (!this.IsratelimitOff)
                        {
                            if (!Utilities.ValidatePropertyValue(AdaptorEthGenProfile.RateLimitMeta.Restriction, this.rateLimit, out Error))
                            {
                                Error = Resources.NotvalidValue;
                            }
                        }
                    }
                    break;

                case "portProfile":
                    // In VNTAG mode a port profile is required. The empty test comes first, so
                    // Substring(0, 1) always has a character to read; a leading hyphen and a
                    // restriction failure share one message.
                    if (this.IsVntagMode)
                    {
                        if (string.IsNullOrEmpty(this.portProfile))
                        {
                            Error = string.Format("{0} Cannot be Empty", PropertyName);
                            break;
                        }
                        else if (this.portProfile.Substring(0, 1) == "-")
                        {
                            Error = "Must contain only letters, numbers, underscores and cannot start with hyphen.";
                            break;
                        }
                        else if (!Utilities.ValidatePropertyValue(AdaptorHostEthIf.PortProfileMeta.Restriction, this.portProfile, out Error))
                        {
                            Error = "Must contain only letters, numbers, underscores and cannot start with hyphen.";
                            break;
                        }
                    }
                    break;

                case "uplinkFailbackTimeout":
                    // The failback timeout is checked only in VNTAG mode, against the range text
                    // 0-600. The getter turns n/a or a missing value into empty, and that empty
                    // text is what gets validated.
                    if (this.IsVntagMode)
                    {
                        if (!Utilities.ValidatePropertyValue("0-600", this.uplinkFailbackTimeout, ref Error))
                        {
                            Error = Resources.NotvalidValue;
                        }
                    }
                    break;

                // The queue and interrupt sizing fields are checked against their generated
                // metadata restrictions in every mode, whatever the VNTAG setting.
                case "adaptorEthCompQueueProfile_Count":
                    if (!Utilities.ValidatePropertyValue(AdaptorEthCompQueueProfile.CountMeta.Restriction, this.adaptorEthCompQueueProfile_Count, out Error))
                    {
                        Error = Resources.NotvalidValue;
                    }
                    break;

                case "adaptorEthRecvQueueProfile_Count":
                    if (!Utilities.ValidatePropertyValue(AdaptorEthRecvQueueProfile.CountMeta.Restriction, this.adaptorEthRecvQueueProfile_Count, out Error))
                    {
                        Error = Resources.NotvalidValue;
                    }
                    break;

                case "adaptorEthRecvQueueProfile_Size":
                    if (!Utilities.ValidatePropertyValue(AdaptorEthRecvQueueProfile.RingSizeMeta.Restriction, this.adaptorEthRecvQueueProfile_Size, out Error))
                    {
                        Error = Resources.NotvalidValue;
                    }
                    break;

                case "adaptorEthWorkQueueProfile_count":
                    if (!Utilities.ValidatePropertyValue(AdaptorEthWorkQueueProfile.CountMeta.Restriction, this.adaptorEthWorkQueueProfile_count, out Error))
                    {
                        Error = Resources.NotvalidValue;
                    }
                    break;

                // This field is validated through the indexer when it is bound, although the
                // IsValidated list does not include it.
                case "adaptorEthWorkQueueProfile_ringSize":
                    if (!Utilities.ValidatePropertyValue(AdaptorEthWorkQueueProfile.RingSizeMeta.Restriction, this.adaptorEthWorkQueueProfile_ringSize, out Error))
                    {
                        Error = Resources.NotvalidValue;
                    }
                    break;

                case "adaptorEthInterruptProfile_Count":
                    if (!Utilities.ValidatePropertyValue(AdaptorEthInterruptProfile.CountMeta.Restriction, this.adaptorEthInterruptProfile_Count, out Error))
                    {
                        Error = Resources.NotvalidValue;
                    }
                    break;

                case "coalescingTime":
                    if (!Utilities.ValidatePropertyValue(AdaptorEthInterruptProfile.CoalescingTimeMeta.Restriction, this.coalescingTime, out Error))
                    {
                        Error = Resources.NotvalidValue;
                    }
                    break;
            }

            return Error;
        }

        /// <summary>
        /// Determines whether the value is already present or not
        /// </summary>
        /// <param name="name">string - gets the Name string</param>
        /// <returns>
        /// Return true if already present otherwise false
        /// </returns>
        private bool GetAddedVics(string name)
        {
            // Scans the stored interfaces under the adaptor, not the working copy, so in clone
            // mode the source name counts as taken. For example, cloning eth1 without renaming it
            // reports Name Already Exists. Matching is exact and case-sensitive; the loop
            // continues after a match, but the result stays true.
            bool result = false;
            XmlNodeList vics = VicAdaptorNode.SelectNodes("adaptorHostEthIf");
            for (int i = 0; i < vics.Count; i++)
            {
                if (vics[i].Attributes["name"].Value == name)
                {
                    result = true;
                }
            }
            return result;
        }

        #endregion IDataErrorInfo Members

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether this instance is VNTAG mode.
        /// </summary>
        public bool IsVntagMode
        {
            get
            {
                // Read from the adaptor's adaptorGenProfile on every call, with the value
                // lowercased, so ENABLED also counts. A missing vntagMode attribute counts as
                // disabled.
                XmlNode vicNode = VicAdaptorNode.SelectSingleNode(string.Format("{0}", "adaptorGenProfile"));
                XmlAttribute vntagModeAttr = vicNode.Attributes["vntagMode"];
                if (vntagModeAttr != null)
                {
                    if (vntagModeAttr.Value.ToString().ToLower() == "enabled")
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }

            set
            {
            }
        }


        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get
            {
                // Reads the name attribute on the interface element itself; a missing attribute
                // reads as empty.
                return GetVicPropertyAttributeValue("name");
            }

            set
            {
                // Stores the trimmed name and derives rn from it: for example, " eth2 " stores
                // name eth2 and rn host-eth-eth2. Both writes only change attributes that already
                // exist on the copy.
                SetVicPropertyAttributeValue("name", value.ToString().Trim());
                SetVicPropertyAttributeValue("rn", "host-eth-" + value.ToString().Trim());
                this.OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Gets or sets the name is visible.
        /// </summary>
        public bool IsNameVisible
        {
            get
            {
                if (ModelProperty == "show")
                {
                    return false;
                }   
                else
                {
                    SetVicPropertyAttributeValue("name", string.Empty);
                    this.OnPropertyChanged("Name");
                    return true;
                }
                    
            }

            set
            {
                this.OnPropertyChanged("IsNameVisible");
            }
        }

        /// <summary>
        /// Gets or sets the mtu.
        /// </summary>
        public string MTU
        {
            get
            {
                return GetVicPropertyAttributeValue("mtu");
            }

            set
            {
                // Stored trimmed, so validation and save both see the value without surrounding
                // spaces.
                SetVicPropertyAttributeValue("mtu", value.ToString().Trim());
                this.OnPropertyChanged("MTU");
            }
        }

        /// <summary>
        /// Gets the range mtu.
        /// </summary>
        public string RangeMtu
        {
            get
            {
                 return AdaptorHostEthIf.UplinkPortMeta.Restriction.Pattern;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is mac auto.
        /// </summary>
        public bool IsMacAuto
        {
            get
            {
                // AUTO in any letter case counts as automatic. A missing mac attribute reads as
                // empty and therefore as not automatic.
                if (GetVicPropertyAttributeValue("mac").ToLower().Equals("auto"))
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
                // Checking the flag writes AUTO. Unchecking it clears the value, so a MAC must be
                // typed in before the MAC check passes.
                if (value)
                {
                    this.SetVicPropertyAttributeValue("mac", "AUTO");
                }
                else
                {
                    this.SetVicPropertyAttributeValue("mac", "");
                }
                this.OnPropertyChanged("IsMacAuto");
            }
        }

        /// <summary>
        /// Gets or sets the MA c address.
        /// </summary>
        public string MAC
        {
            get
            {
                string value = string.Empty;
                // In AUTO mode the field shows empty instead of the word AUTO. Typing a MAC
                // replaces AUTO in the same attribute, which turns IsMacAuto off.
                if (!IsMacAuto)
                {
                    value = GetVicPropertyAttributeValue("mac");
                }
                else
                {
                    value = string.Empty;
                }
                return value;
            }

            set
            {
                this.SetVicPropertyAttributeValue("mac", value.Trim());
                this.OnPropertyChanged("MAC");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is PCI order any.
        /// </summary>
        public bool IsPciOrderAny
        {
            get
            {
                // order lives on the adaptorEthGenProfile child element. ANY in any letter case
                // sets this flag.
                if (GetVicPropertyAttributeValue("order","adaptorEthGenProfile").ToLower() == "any")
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
                // Checking stores ANY and unchecking clears the order, so a number must then be
                // entered. PciOrder is raised as well because its displayed value depends on this
                // flag.
                this.SetVicPropertyAttributeValue("order", "adaptorEthGenProfile", (value ? "ANY" : string.Empty));
                this.OnPropertyChanged("IsPciOrderAny");
                this.OnPropertyChanged("PciOrder");
            }
        }

        /// <summary>
        /// Gets or sets the PCI order.
        /// </summary>
        public string PciOrder
        {
            get 
            {
                string value = string.Empty;
                // Shows empty while ANY is set, because PciOrder shares the single order attribute
                // with IsPciOrderAny.
                if (!IsPciOrderAny)
                {
                    value = GetVicPropertyAttributeValue("order","adaptorEthGenProfile");
                }
                else
                {
                    value = string.Empty;
                }
                return value;
            }

            set
            {
                SetVicPropertyAttributeValue("order", "adaptorEthGenProfile", value.Trim());
                this.OnPropertyChanged("PciOrder");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [PXE boot].
        /// </summary>
        public bool PXEBoot
        {
            get
            {
                // Only enabled, in any letter case, reads as true. The setter always writes
                // lowercase enabled or disabled.
                if (GetVicPropertyAttributeValue("pxeBoot").ToLower() == "enabled")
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
                SetVicPropertyAttributeValue("pxeBoot", (value ? "enabled" : "disabled"));
                this.OnPropertyChanged("PXEBoot");
            }
        }

        /// <summary>
        /// Gets or sets the usnic count.
        /// </summary>
        public string usnicCount
        {
            get
            {
                return GetVicPropertyAttributeValue("usnicCount");
            }

            set
            {
                // Stored as given, untrimmed, unlike Name, MTU, MAC, PciOrder and channelNumber.
                SetVicPropertyAttributeValue("usnicCount", value);
                this.OnPropertyChanged("usnicCount");
            }
        }

        /// <summary>
        /// Gets or sets the uplink port.
        /// </summary>
        public string uplinkPort
        {
            get
            {
                 return GetVicPropertyAttributeValue("uplinkPort");
            }

            set
            {
                SetVicPropertyAttributeValue("uplinkPort", value);
                this.OnPropertyChanged("uplinkPort");
            }
        }

        /// <summary>
        /// Gets or sets the channel number.
        /// </summary>
        public string channelNumber
        {
            get
            {
                return GetVicPropertyAttributeValue("channelNumber");
            }

            set
            {
                // Stored trimmed, so the string comparison in ValidateChannelNumber sees no
                // surrounding spaces.
                SetVicPropertyAttributeValue("channelNumber", value.Trim());
                this.OnPropertyChanged("channelNumber");
            }
        }

        /// <summary>
        /// Gets or sets the port profile.
        /// </summary>
        public string portProfile
        {
            get
            {
                return GetVicPropertyAttributeValue("portProfile");
            }

            set
            {
                SetVicPropertyAttributeValue("portProfile", value);
                this.OnPropertyChanged("portProfile");
            }
        }

        /// <summary>
        /// Gets or sets the class of service.
        /// </summary>
        public string classOfService
        {
            get
            {
                 // The value normally comes from SrcCoS, the list of numeric strings built by
                 // CoSRange.
                 return GetVicPropertyAttributeValue("classOfService");
            }

            set
            {
                SetVicPropertyAttributeValue("classOfService", value);
                this.OnPropertyChanged("classOfService");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is vlan none.
        /// </summary>
        public bool IsVlanNone
        {
            get
            {
                // vlan lives on adaptorEthGenProfile; NONE in any letter case sets this flag.
                string value = GetVicPropertyAttributeValue("vlan", "adaptorEthGenProfile").ToLower();
                if (value == "none")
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
                // Checking stores NONE and unchecking clears the VLAN. vlan is raised as well
                // because its displayed value depends on this flag.
                this.SetVicPropertyAttributeValue("vlan", "adaptorEthGenProfile", (value ? "NONE" : string.Empty));
                this.OnPropertyChanged("IsVlanNone");
                this.OnPropertyChanged("vlan");
            }
        }

        /// <summary>
        /// Gets or sets the vlan.
        /// </summary>
        public string vlan
        {
            get
            {
                // Shows empty while NONE is set, because vlan shares one attribute with
                // IsVlanNone.
                if (!IsVlanNone)
                {
                 return GetVicPropertyAttributeValue("vlan","adaptorEthGenProfile");
                }
                return string.Empty;
            }

            set
            {
                SetVicPropertyAttributeValue("vlan", "adaptorEthGenProfile", value);
                this.OnPropertyChanged("vlan");
            }
        }

        /// <summary>
        /// Gets or sets the vlan mode.
        /// </summary>
        public string vlanMode
        {
            get
            {
                // An empty or N/A value is shown as TRUNK without being written back; the
                // attribute changes only when the user picks a value.
                string value = GetVicPropertyAttributeValue("vlanMode", "adaptorEthGenProfile");
                if (string.IsNullOrEmpty(value) || value == "N/A")
                {
                    value = "TRUNK";
                }
                return value;
            }

            set
            {
                SetVicPropertyAttributeValue("vlanMode", "adaptorEthGenProfile", value);
                this.OnPropertyChanged("vlanMode");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is rate limit off.
        /// </summary>
        public bool IsratelimitOff
        {
            get
            {
                // OFF in any letter case sets this flag.
                string value = GetVicPropertyAttributeValue("rateLimit","adaptorEthGenProfile").ToLower();
                if (value == "off")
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
                // Checking stores OFF and unchecking clears the limit; rateLimit is raised as well
                // so its field refreshes.
                this.SetVicPropertyAttributeValue("rateLimit", "adaptorEthGenProfile", (value ? "OFF" : string.Empty));
                this.OnPropertyChanged("IsratelimitOff");
                this.OnPropertyChanged("rateLimit");
            }
        }

        /// <summary>
        /// Gets or sets the rate limit.
        /// </summary>
        public string rateLimit
        {
            get
            {
                string value = GetVicPropertyAttributeValue("rateLimit", "adaptorEthGenProfile");
                // Hides the OFF marker. This test is exact after trimming, so only uppercase OFF
                // is hidden, which is what the IsratelimitOff setter writes.
                if (value.Trim() == "OFF")
                {
                        return string.Empty;
                }
                return value;

            }

            set
            {
                SetVicPropertyAttributeValue("rateLimit", "adaptorEthGenProfile", value);
                this.OnPropertyChanged("rateLimit");
            }
        }

        /// <summary>
        /// Gets a value indicating whether [uplink failover_ NO].
        /// </summary>
        public bool IsuplinkFailover_NO
        {
            get
            {
                // True when the failover attribute is n/a in any letter case, or missing. Together
                // with uplinkFailbackTimeout_NO, this read-only value exposes the stored state
                // without the conversions used for editing.
                string value = GetVicPropertyAttributeValue("uplinkFailover","adaptorEthGenProfile").ToLower();
                if(value.Equals("n/a") || string.IsNullOrEmpty(value))
                    return true;
                return false;
            }
        }
       
        /// <summary>
        /// Gets the uplink failback timeout_ NO.
        /// </summary>
        public string uplinkFailbackTimeout_NO
        {
            get
            { 
                // Returns the raw stored text, including n/a, unlike uplinkFailbackTimeout.
                return GetVicPropertyAttributeValue("uplinkFailbackTimeout", "adaptorEthGenProfile");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [uplink failover].
        /// </summary>
        public bool uplinkFailover
        {
            get
            {
                // Only enabled, in any letter case, reads as true; n/a or a missing value read as
                // false.
                if (GetVicPropertyAttributeValue("uplinkFailover", "adaptorEthGenProfile").ToLower().Equals("enabled"))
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
                // Also raises uplinkFailbackTimeout so that controls bound to it refresh when
                // failover changes.
                SetVicPropertyAttributeValue("uplinkFailover", "adaptorEthGenProfile", (value ? "enabled" : "disabled"));
                this.OnPropertyChanged("uplinkFailover");
                this.OnPropertyChanged("uplinkFailbackTimeout");
            }
        }

        /// <summary>
        /// Gets or sets the uplink failback timeout.
        /// </summary>
        public string uplinkFailbackTimeout
        {
            get
            {
                // The value is lowercased before it is returned; n/a and empty both display as
                // empty.
                string value = GetVicPropertyAttributeValue("uplinkFailbackTimeout", "adaptorEthGenProfile").ToLower();
                if (value.Equals("n/a") || string.IsNullOrEmpty(value))
                {
                    return string.Empty;
                }
                return value;
            }

            set
            {
                SetVicPropertyAttributeValue("uplinkFailbackTimeout", "adaptorEthGenProfile", value);
                this.OnPropertyChanged("uplinkFailbackTimeout");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [trusted class of service].
        /// </summary>
        public bool trustedClassOfService
        {
            get
            {
                // Uses OrdinalIgnoreCase instead of ToLower, with the same outcome for enabled.
                if (GetVicPropertyAttributeValue("trustedClassOfService", "adaptorEthGenProfile").Equals("enabled", StringComparison.OrdinalIgnoreCase))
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
                SetVicPropertyAttributeValue("trustedClassOfService", "adaptorEthGenProfile", (value ? "enabled" : "disabled"));
                this.OnPropertyChanged("trustedClassOfService");
            }
        }

        /// <summary>
        /// Gets or sets the adaptor eth comp queue profile_ count.
        /// </summary>
        public string adaptorEthCompQueueProfile_Count
        {
            get
            {
                 // Maps to the count attribute of the adaptorEthCompQueueProfile child element;
                 // the part of the property name before the underscore names the child and the
                 // part after it names the attribute.
                 return GetVicPropertyAttributeValue("count", "adaptorEthCompQueueProfile");
            }

            set
            {
                SetVicPropertyAttributeValue("count", "adaptorEthCompQueueProfile", value);
                this.OnPropertyChanged("adaptorEthCompQueueProfile_Count");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [large receive].
        /// </summary>
        public bool largeReceive
        {
            get
            {
                // The offload flags on adaptorEthOffloadProfile all follow one pattern: enabled
                // reads as true, any other value or a missing child reads as false, and the setter
                // writes enabled or disabled.
                if (GetVicPropertyAttributeValue("largeReceive", "adaptorEthOffloadProfile").ToLower() == "enabled")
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
                SetVicPropertyAttributeValue("largeReceive", "adaptorEthOffloadProfile", (value ? "enabled" : "disabled"));
                this.OnPropertyChanged("largeReceive");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [TCP Rx checksum].
        /// </summary>
        public bool tcpRxChecksum
        {
            get
            {
                if (GetVicPropertyAttributeValue("tcpRxChecksum", "adaptorEthOffloadProfile").ToLower() == "enabled")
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
                SetVicPropertyAttributeValue("tcpRxChecksum", "adaptorEthOffloadProfile", (value ? "enabled" : "disabled"));
                this.OnPropertyChanged("tcpRxChecksum");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [tcp segment].
        /// </summary>
        public bool tcpSegment
        {
            get
            {
                if (GetVicPropertyAttributeValue("tcpSegment", "adaptorEthOffloadProfile").ToLower() == "enabled")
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
                SetVicPropertyAttributeValue("tcpSegment", "adaptorEthOffloadProfile", (value ? "enabled" : "disabled"));
                this.OnPropertyChanged("tcpSegment");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [tcp tx checksum].
        /// </summary>
        public bool tcpTxChecksum
        {
            get
            {
                if (GetVicPropertyAttributeValue("tcpTxChecksum", "adaptorEthOffloadProfile").ToLower() == "enabled")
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
                SetVicPropertyAttributeValue("tcpTxChecksum", "adaptorEthOffloadProfile", (value ? "enabled" : "disabled"));
                this.OnPropertyChanged("tcpTxChecksum");
            }
        }

        /// <summary>
        /// Gets or sets the adaptor eth recv queue profile_ count.
        /// </summary>
        public string adaptorEthRecvQueueProfile_Count
        {
            get
            {
                 // count attribute of adaptorEthRecvQueueProfile, validated against CountMeta.
                 return GetVicPropertyAttributeValue("count", "adaptorEthRecvQueueProfile");
            }

            set
            {
                SetVicPropertyAttributeValue("count", "adaptorEthRecvQueueProfile", value);
                this.OnPropertyChanged("adaptorEthRecvQueueProfile_Count");
            }
        }

        /// <summary>
        /// Gets or sets the adaptor eth recv queue profile_ size.
        /// </summary>
        public string adaptorEthRecvQueueProfile_Size
        {
            get
            {
                // Despite the Size suffix, this maps to the ringSize attribute of
                // adaptorEthRecvQueueProfile and is validated against RingSizeMeta.
                return GetVicPropertyAttributeValue("ringSize", "adaptorEthRecvQueueProfile");
            }

            set
            {
                SetVicPropertyAttributeValue("ringSize", "adaptorEthRecvQueueProfile", value);
                this.OnPropertyChanged("adaptorEthRecvQueueProfile_Size");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [ip].
        /// </summary>
        public bool adaptorIpV4RssHashProfile_ipHash
        {
            get
            {
                // The ipHash and tcpHash flags for the IPv4, IPv6 and extended IPv6 profiles each
                // sit on their own hash profile child and follow the enabled/disabled pattern.
                if (GetVicPropertyAttributeValue("ipHash", "adaptorIpV4RssHashProfile").ToLower() == "enabled")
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
                SetVicPropertyAttributeValue("ipHash", "adaptorIpV4RssHashProfile", (value ? "enabled" : "disabled"));
                this.OnPropertyChanged("adaptorIpV4RssHashProfile_ipHash");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [TCP].
        /// </summary>
        public bool adaptorIpV4RssHashProfile_tcpHash
        {
            get
            {
                if (GetVicPropertyAttributeValue("tcpHash", "adaptorIpV4RssHashProfile").ToLower() == "enabled")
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
                SetVicPropertyAttributeValue("tcpHash", "adaptorIpV4RssHashProfile", (value ? "enabled" : "disabled"));
                this.OnPropertyChanged("adaptorIpV4RssHashProfile_tcpHash");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [ip].
        /// </summary>
        public bool adaptorExtIpV6RssHashProfile_ipHash
        {
            get
            {
                if (GetVicPropertyAttributeValue("ipHash", "adaptorExtIpV6RssHashProfile").ToLower() == "enabled")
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
                SetVicPropertyAttributeValue("ipHash", "adaptorExtIpV6RssHashProfile", (value ? "enabled" : "disabled"));
                this.OnPropertyChanged("adaptorExtIpV6RssHashProfile_ipHash");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [TCP].
        /// </summary>
        public bool adaptorExtIpV6RssHashProfile_tcpHash
        {
            get
            {
                if (GetVicPropertyAttributeValue("tcpHash", "adaptorExtIpV6RssHashProfile").ToLower() == "enabled")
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
                SetVicPropertyAttributeValue("tcpHash", "adaptorExtIpV6RssHashProfile", (value ? "enabled" : "disabled"));
                this.OnPropertyChanged("adaptorExtIpV6RssHashProfile_tcpHash");
            }
        }

        /// <summary>
        /// Gets or sets the adaptor eth work queue profile_count.
        /// </summary>
        public string adaptorEthWorkQueueProfile_count
        {
            get
            {
                 // count attribute of adaptorEthWorkQueueProfile, shown beside
                 // TransmitQueueCountRange.
                 return GetVicPropertyAttributeValue("count", "adaptorEthWorkQueueProfile");
            }

            set
            {
                SetVicPropertyAttributeValue("count", "adaptorEthWorkQueueProfile", value);
                this.OnPropertyChanged("adaptorEthWorkQueueProfile_count");
            }
        }

        /// <summary>
        /// Gets or sets the adaptor eth work queue profile_ ring size.
        /// </summary>
        public string adaptorEthWorkQueueProfile_ringSize
        {
            get
            {
                // ringSize attribute of adaptorEthWorkQueueProfile, shown beside
                // TransmitQueueRingSizeRange.
                return GetVicPropertyAttributeValue("ringSize", "adaptorEthWorkQueueProfile");
            }

            set
            {
                SetVicPropertyAttributeValue("ringSize", "adaptorEthWorkQueueProfile", value);
                this.OnPropertyChanged("adaptorEthWorkQueueProfile_ringSize");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [ip].
        /// </summary>
        public bool adaptorIpV6RssHashProfile_ipHash
        {
            get
            {
                if (GetVicPropertyAttributeValue("ipHash", "adaptorIpV6RssHashProfile").ToLower() == "enabled")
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
                SetVicPropertyAttributeValue("ipHash", "adaptorIpV6RssHashProfile", (value ? "enabled" : "disabled"));
                this.OnPropertyChanged("adaptorIpV6RssHashProfile_ipHash");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [TCP].
        /// </summary>
        public bool adaptorIpV6RssHashProfile_tcpHash
        {
            get
            {
                if (GetVicPropertyAttributeValue("tcpHash", "adaptorIpV6RssHashProfile").ToLower() == "enabled")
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
                SetVicPropertyAttributeValue("tcpHash", "adaptorIpV6RssHashProfile", (value ? "enabled" : "disabled"));
                this.OnPropertyChanged("adaptorIpV6RssHashProfile_tcpHash");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [receive side scaling].
        /// </summary>
        public bool receiveSideScaling
        {
            get
            {
                // Lives on the adaptorRssProfile child element, separate from the per-protocol
                // hash profiles.
                if (GetVicPropertyAttributeValue("receiveSideScaling","adaptorRssProfile").ToLower() == "enabled")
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
                SetVicPropertyAttributeValue("receiveSideScaling", "adaptorRssProfile", (value ? "enabled" : "disabled"));
                this.OnPropertyChanged("receiveSideScaling");
            }
        }

        /// <summary>
        /// Gets or sets the coalescing type.
        /// </summary>
        public string coalescingType
        {
            get
            {
                // coalescingType, coalescingTime, count and mode all live on
                // adaptorEthInterruptProfile; the type and mode values are picked from
                // SrcCoalescingType and SrcMode.
                return GetVicPropertyAttributeValue("coalescingType", "adaptorEthInterruptProfile");
            }

            set
            {
                SetVicPropertyAttributeValue("coalescingType", "adaptorEthInterruptProfile", value);
                this.OnPropertyChanged("coalescingType");
            }
        }

        /// <summary>
        /// Gets or sets the coalescing time.
        /// </summary>
        public string coalescingTime
        {
            get
            {
                return GetVicPropertyAttributeValue("coalescingTime", "adaptorEthInterruptProfile");
            }

            set
            {
                SetVicPropertyAttributeValue("coalescingTime", "adaptorEthInterruptProfile", value);
                this.OnPropertyChanged("coalescingTime");
            }
        }

        /// <summary>
        /// Gets or sets the adaptor eth interrupt profile_ count.
        /// </summary>
        public string adaptorEthInterruptProfile_Count
        {
            get
            {
                 return GetVicPropertyAttributeValue("count", "adaptorEthInterruptProfile");
            }

            set
            {
                SetVicPropertyAttributeValue("count", "adaptorEthInterruptProfile", value);
                this.OnPropertyChanged("adaptorEthInterruptProfile_Count");
            }
        }

        /// <summary>
        /// Gets or sets the mode.
        /// </summary>
        public string mode
        {
            get
            {
                return GetVicPropertyAttributeValue("mode", "adaptorEthInterruptProfile");
            }

            set
            {
                SetVicPropertyAttributeValue("mode", "adaptorEthInterruptProfile", value);
                this.OnPropertyChanged("mode");
            }
        }

        #endregion Public Properties

        /// <summary>
        /// Gets the VIC property attribute value.
        /// </summary>
        /// <param name="attributeName">string - gets the Attribute Name</param>
        /// <param name="MO">string - gets the child node name</param>
        /// <returns>Returns string</returns>
        private string GetVicPropertyAttributeValue(string attributeName,string MO)
        {
            // Returns empty when the attribute is missing. If the child element is missing,
            // SelectSingleNode returns null and the Attributes access throws; that exception is
            // logged and swallowed, so the caller also gets empty. The getters can therefore call
            // ToLower on the result without a null check.
            string value = string.Empty;
            try
            {
                // MO is used as a relative XPath from the working copy, so it selects a direct
                // child element with that name.
                XmlAttribute attribute = NodeProperty.SelectSingleNode(string.Format("{0}",MO)).Attributes[attributeName];
                if (attribute != null)
                {
                    value = attribute.Value;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError("Unable to get attribute value", e);
            }
            return value;
        }

        /// <summary>
        /// Gets the VIC property attribute value.
        /// </summary>
        /// <param name="attributeName">string - gets the Attribute Name</param>
        /// <returns>Returns string</returns>
        private string GetVicPropertyAttributeValue(string attributeName)
        {
            // Reads an attribute on the interface element itself; a missing attribute reads as
            // empty.
            string value = string.Empty;
            try
            {
                XmlAttribute attribute = NodeProperty.Attributes[attributeName];
                if (attribute != null)
                {
                    value = attribute.Value;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError("Unable to get attribute value", e);
            }
            return value;
        }

        /// <summary>
        /// Sets the VIC property attribute value.
        /// </summary>
        /// <param name="attributeName">string - gets the Attribute Name</param>
        /// <param name="attributeValue">string - gets the Attribute Value</param>
        private void SetVicPropertyAttributeValue(string attributeName, string attributeValue)
        {
            try
            {
                // Only updates an attribute that already exists; a missing one stays absent with
                // no error. The templates and stored nodes must therefore already carry every
                // attribute the dialog edits.
                XmlAttribute attribute = NodeProperty.Attributes[attributeName];
                if (attribute != null)
                {
                    attribute.Value = attributeValue;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError("Unable to set attribute value", e);
            }
        }


        /// <summary>
        /// Sets the VIC property attribute value.
        /// </summary>
        /// <param name="attributeName">string - gets the Attribute Name</param>
        /// <param name="MO">string - gets the child node name</param>
        /// <param name="attributeValue">string - gets the Attribute Value</param>
        private void SetVicPropertyAttributeValue(string attributeName,string MO,string attributeValue)
        {
            try
            {
                // Same rule for an attribute of a child element: a missing child makes the access
                // throw, the exception is logged, and the write is dropped.
                XmlAttribute attribute = NodeProperty.SelectSingleNode(string.Format("{0}",MO)).Attributes[attributeName];
                if (attribute != null)
                {
                    attribute.Value = attributeValue;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError("Unable to get attribute value", e);
            }
        }

        #region Restrictions

        /// <summary>
        /// Gets the src vlan mode.
        /// </summary>
        public ObservableCollection<string> SrcVlanMode
        {
            get
            {
                // Each of these lists is rebuilt from the metadata value set on every read, so a
                // binding gets a new collection each time. SrcCoS instead returns the single list
                // built in the constructor.
                return new ObservableCollection<string>(AdaptorEthGenProfile.VlanModeMeta.Restriction.ValueSet);
            }
        }

        /// <summary>
        /// Gets the src Cos.
        /// </summary>
        public ObservableCollection<string> SrcCoS
        {
            get
            {
                return srcCos;
            }
        }

        /// <summary>
        /// Gets the src uplink port.
        /// </summary>
        public ObservableCollection<string> SrcUplinkPort
        {
            get
            {
                return new ObservableCollection<string>(AdaptorHostEthIf.UplinkPortMeta.Restriction.ValueSet);
            }
        }

        /// <summary>
        /// Gets the src mode.
        /// </summary>
        public ObservableCollection<string> SrcMode
        {
            get
            {
                return new ObservableCollection<string>(AdaptorEthInterruptProfile.ModeMeta.Restriction.ValueSet);
            }
        }

        /// <summary>
        /// Gets the src coalescing type.
        /// </summary>
        public ObservableCollection<string> SrcCoalescingType
        {
            get
            {
                return new ObservableCollection<string>(AdaptorEthInterruptProfile.CoalescingTypeMeta.Restriction.ValueSet);
            }
        }


        #endregion

        #region Validation Methods
       
        /// <summary>
        /// Validate the ChannelNumber is used by another VNic or VHba
        /// </summary>
        /// <param name="channelNumber">string - gets the channelNumber</param>
        /// <param name="vNICName">string - gets the vNICName</param>
        /// <returns>
        /// Returns boolean
        /// </returns>
        public bool ValidateChannelNumber(string channelNumber, string vNICName)
        {
            // Returns true when another interface already uses the number: any adaptorHostEthIf or
            // adaptorHostFcIf under the adaptor with the same channelNumber text and a different
            // name. The comparison is exact text, so 5 and 05 differ. Excluding the edited name
            // lets a shown interface match its own stored copy without a conflict. Every element
            // is expected to carry channelNumber and name attributes, since both are read without
            // a null check.
            bool result = false;
            XmlNodeList vnicList = VicAdaptorNode.SelectNodes("adaptorHostEthIf");
            int i;
            for(i=0; i<vnicList.Count; i++)
            {
                if(vnicList[i].Attributes["channelNumber"].Value == channelNumber && vnicList[i].Attributes["name"].Value != vNICName)
                {
                    result = true;
                }
            }

            XmlNodeList vhbaList = VicAdaptorNode.SelectNodes("adaptorHostFcIf");
            for (i = 0; i < vhbaList.Count; i++)
            {
                if (vhbaList[i].Attributes["channelNumber"].Value == channelNumber && vhbaList[i].Attributes["name"].Value != vNICName)
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Validates the PCI order.
        /// </summary>
        /// <param name="pciOrder">string - gets the pciOrder</param>
        /// <param name="vNICName">string - gets the vNICName</param>
        /// <returns>
        /// Returns boolean
        /// </returns>
        private bool ValidatePciOrder(string pciOrder, string vNICName)
        {
            // Same pattern as the channel check, but it reads order from each interface's
            // adaptorEthGenProfile or adaptorFcGenProfile child. Because the caller passes the
            // displayed PCI order, an ANY setting arrives here as empty text.
            bool result = false;
            XmlNodeList vnicList = VicAdaptorNode.SelectNodes("adaptorHostEthIf");
            int i;
            for (i = 0; i < vnicList.Count; i++)
            {
                if (vnicList[i].SelectSingleNode("adaptorEthGenProfile").Attributes["order"].Value == pciOrder && vnicList[i].Attributes["name"].Value != vNICName)
                {
                    result = true;
                }
            }

            XmlNodeList vhbaList = VicAdaptorNode.SelectNodes("adaptorHostFcIf");
            for (i = 0; i < vhbaList.Count; i++)
            {
                if (vhbaList[i].SelectSingleNode("adaptorFcGenProfile").Attributes["order"].Value == pciOrder && vhbaList[i].Attributes["name"].Value != vNICName)
                {
                    result = true;
                }
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Gets the MTU range
        /// </summary>
        public string MtuRange
        {
            get
            {
                // Puts the first range of the metadata restriction inside parentheses for display
                // next to the input, giving ( a-b ) for a range whose text is a-b. Only Range[0]
                // is shown, so any further ranges never appear.
                return "( " + AdaptorHostEthIf.MtuMeta.Restriction.Range[0].ToString() + " )";
            }
        }

        /// <summary>
        /// Gets the channel number range
        /// </summary>
        public string ChannelNumberRange
        {
            get
            {
                // Same parenthesised format, using the channel number restriction that validation
                // also applies in VNTAG mode.
                return "( " + AdaptorHostEthIf.ChannelNumberMeta.Restriction.Range[0].ToString() + " )";
            }
        }
       
        /// <summary>
        /// Gets the VLAN range
        /// </summary>
        public string VlanRange
        {
            get
            {
                return "( " + AdaptorEthGenProfile.VlanMeta.Restriction.Range[0].ToString() + " )";
            }
        }

        /// <summary>
        /// Gets the Rate limit range.
        /// </summary>
        public string RateLimitRange
        {
            get
            {
                // Adds the unit inside the parentheses, giving ( r Mbps) where r is the range
                // text.
                return string.Format("( {0} Mbps)",AdaptorEthGenProfile.RateLimitMeta.Restriction.Range[0].ToString());
            }
        }

        /// <summary>
        /// Gets the Interrupt count range.
        /// </summary>
        public string InterruptCountRange
        {
            get
            {
                return "( " + AdaptorEthInterruptProfile.CountMeta.Restriction.Range[0].ToString() + " )";
            }
        }

        /// <summary>
        /// Gets the coalescing time range.
        /// </summary>
        public string CoalescingTimeRange
        {
            get
            {
                // Adds the microsecond unit, giving ( r us) where r is the range text.
                return string.Format("( {0} us)",AdaptorEthInterruptProfile.CoalescingTimeMeta.Restriction.Range[0].ToString());
            }
        }

        /// <summary>
        /// Gets the receive queue count range.
        /// </summary>
        public string ReceiveQueueCountRange
        {
            get
            {
                // Shows the same CountMeta range that validation applies to
                // adaptorEthRecvQueueProfile_Count.
                return "( " + AdaptorEthRecvQueueProfile.CountMeta.Restriction.Range[0].ToString() + " )";
            }
        }

        /// <summary>
        /// Gets the receive queue ring size range.
        /// </summary>
        public string ReceiveQueueRingSizeRange
        {
            get
            {
                return "( " + AdaptorEthRecvQueueProfile.RingSizeMeta.Restriction.Range[0].ToString() + " )";
            }
        }

        /// <summary>
        /// Gets the transmit queue count range.
        /// </summary>
        public string TransmitQueueCountRange
        {
            get
            {
                return "( " + AdaptorEthWorkQueueProfile.CountMeta.Restriction.Range[0].ToString() + " )";
            }
        }

        /// <summary>
        /// Gets the transmit queue ring size range.
        /// </summary>
        public string TransmitQueueRingSizeRange
        {
            get
            {
                return "( " + AdaptorEthWorkQueueProfile.RingSizeMeta.Restriction.Range[0].ToString() + " )";
            }
        }

        /// <summary>
        /// Gets the completion queue count range.
        /// </summary>
        public string CompletionQueueCountRange
        {
            get
            {
                // Shows the same CountMeta range that validation applies to
                // adaptorEthCompQueueProfile_Count.
                return "( " + AdaptorEthCompQueueProfile.CountMeta.Restriction.Range[0].ToString() + " )";
            }
        }
    }
}
