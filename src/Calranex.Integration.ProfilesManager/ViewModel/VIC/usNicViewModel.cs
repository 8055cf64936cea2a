/*
 * Edits the usNIC settings of one named vNIC on one VIC adapter in a profile XML document. The
 * constructor finds the adaptorUnit by uniqueIndex and then its adaptorHostEthIf by vNIC name. If
 * that interface has a usnicCount of "0", editing starts from a sample template in a separate
 * document; otherwise it works directly on the interface's existing adaptorEthUSNICProfile child.
 * Each bound property reads or writes one attribute of that working node, and four flags map to
 * the text "enabled" or "disabled". Apply validates against restriction metadata, then replaces
 * the interface's profile child with an imported copy, updates usnicCount and closes the window;
 * Reset reloads the template.
 */
using Calranex.Integration.ProfilesManager.Properties;
using Calranex.Integration.Types;
using Calranex.Integration.UI.Common.Command;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Xml;
using Calranex.Integration.UI.Common.Framework.Validation;
using Calranex.Integration.UI.Common.Framework;
using Calranex.Imc;
using Calranex.Integration.Common;


namespace Calranex.Integration.ProfilesManager.ViewModel.VIC
{
    public class usNicViewModel : NotifyPropertyChanged, IDataErrorInfo
    {
        #region Private Declarations

        /// <summary>
        /// The adaptorHostEthIf element in ProfileXml that receives the usNIC profile and its count
        /// on apply.
        /// </summary>
        private XmlNode _adaptorHostEthIFNode;
        /// <summary>
        /// The working node the properties edit: either the live child inside ProfileXml or a
        /// template node outside it.
        /// </summary>
        private XmlNode _usNicNode; 
        private String _vnicName;
        private XmlNode _vicAdaptorNode;
        /// <summary>
        /// The property names IsValidated walks; only names with a case in
        /// GetValidationErrorForProperty can produce an error.
        /// </summary>
        private readonly string[] ValidatedProperties = 
        { 
            "usnicCount", "transmitQueueCount", "receiveQueueCount", "completionQueueCount",
            "transmitQueueRingSize", "receiveQueueRingSize", "interruptCount","coalescingType",
            "coalescingTime","classOfService","tcpSegment","largeReceive", "tcpTxChecksum", "tcpRxChecksum"
        };

        #endregion

        #region Constructor

        public usNicViewModel(string vNICname, XmlDocument profileXML, VicAdaptorConfig vicAdaptor)
        {
            _vnicName  = vNICname;

            //Profile XML
            ProfileXml = profileXML;

            // Both lookups expect the adapter and the interface to exist; the adapter's UniqueID
            // and the vNIC name are placed into the XPath text as given.
            _vicAdaptorNode = profileXML.SelectSingleNode(string.Format("//adaptorUnit[@uniqueIndex='{0}']", vicAdaptor.UniqueID));
            _adaptorHostEthIFNode = _vicAdaptorNode.SelectSingleNode(string.Format("adaptorHostEthIf[@name='{0}']", vNICname));

            // A count of "0" is treated as having no usNIC profile to edit yet, so the template
            // values are used.
            if (_adaptorHostEthIFNode.Attributes["usnicCount"].Value == "0")
            {
                LoadXml();
            }
            else
            {
                // This node belongs to ProfileXml, so edits made through the properties change the
                // document right away, before Apply.
                _usNicNode = _adaptorHostEthIFNode.SelectSingleNode("adaptorEthUSNICProfile");
            }

            //Apply and Reset Command
            applyCommand = new CustomCommand(ApplyChanges);
            resetCommand = new CustomCommand(ResetChanges);

        }

        #endregion

        #region Command

        /// <summary> 
        /// ApplyChanges
        /// CustomCommand to apply the usNIC changes to the vNIC
        /// </summary>
        public CustomCommand applyCommand
        {
            get;
            set;
       }

        /// <summary>
        /// ResetChanges
        /// CustomCommand to Reset the changes to default on confirmation
        /// </summary>
        public CustomCommand resetCommand
        {
            get;
            set;
        }

        #endregion

        #region Properties

        /// <summary>
        /// A plain property that raises no change notice.
        /// </summary>
        public XmlDocument ProfileXml
        {
            get;
            set;
        }

        public String Name
        {
            get
            {
                return _vnicName;
            }
            // Assignments are ignored; Name always returns the vNIC name given to the constructor.
            set
            {
                //Nothing. Not used, but binding is there in View.
            }
        }

        #region Validated Properties

        /// <summary>
        /// Numeric settings are stored as the text that was set, and validation parses them later.
        /// </summary>
        public string usnicCount
        {
            get
            {
                return GetUsNicAtributeValue("usnicCount");
            }

            set
            {
                SetUsNicAtributeValue("usnicCount", value);
                OnPropertyChanged("usnicCount");
            }
        }

        public string transmitQueueCount
        {
            get
            {
                return GetUsNicAtributeValue("transmitQueueCount");
            }

            set
            {
                SetUsNicAtributeValue("transmitQueueCount", value);
                OnPropertyChanged("transmitQueueCount");
            }
        }

        public string receiveQueueCount
        {
            get
            {
                return GetUsNicAtributeValue("receiveQueueCount");
            }

            set
            {
                SetUsNicAtributeValue("receiveQueueCount", value);
                OnPropertyChanged("receiveQueueCount");
            }
        }

        public string completionQueueCount
        {
            get
            {
                return GetUsNicAtributeValue("completionQueueCount");
            }

            set
            {
                SetUsNicAtributeValue("completionQueueCount", value);
                OnPropertyChanged("completionQueueCount");
            }
        }

        public string transmitQueueRingSize
        {
            get
            {
                return GetUsNicAtributeValue("transmitQueueRingSize");
            }

            set
            {
                SetUsNicAtributeValue("transmitQueueRingSize", value);
                OnPropertyChanged("transmitQueueRingSize");
            }
        }

        public string receiveQueueRingSize
        {
            get
            {
                return GetUsNicAtributeValue("receiveQueueRingSize");
            }

            set
            {
                SetUsNicAtributeValue("receiveQueueRingSize", value);
                OnPropertyChanged("receiveQueueRingSize");
            }
        }

        public string interruptCount
        {
            get
            {
                return GetUsNicAtributeValue("interruptCount");
            }

            set
            {
                SetUsNicAtributeValue("interruptCount", value);
                OnPropertyChanged("interruptCount");
            }
        }

        public string coalescingType
        {
            get
            {
                return GetUsNicAtributeValue("coalescingType");
            }

            set
            {
                SetUsNicAtributeValue("coalescingType", value);
                OnPropertyChanged("coalescingType");
            }
        }

        public string coalescingTime
        {
            get
            {
                return GetUsNicAtributeValue("coalescingTime");
            }

            set
            {
                SetUsNicAtributeValue("coalescingTime", value);
                OnPropertyChanged("coalescingTime");
            }
        }

        public string classOfService
        {
            get
            {
                return GetUsNicAtributeValue("classOfService");
            }

            set
            {
                SetUsNicAtributeValue("classOfService", value);
                OnPropertyChanged("classOfService");
            }
        }

        /// <summary>
        /// True only for the exact text "enabled"; any other value reads as false. Setting writes
        /// "enabled" or "disabled".
        /// </summary>
        public bool tcpSegment
        {
            get
            {
                if (!GetUsNicAtributeValue("tcpSegment").Equals("enabled"))
                    return false;
                return true;
            }
            set
            {
                SetUsNicAtributeValue("tcpSegment", value ? "enabled" : "disabled");
                OnPropertyChanged("tcpSegment");
            }
        }

        public bool largeReceive
        {
            get
            {
                if (!GetUsNicAtributeValue("largeReceive").Equals("enabled"))
                    return false;
                return true;
            }
            set
            {
                SetUsNicAtributeValue("largeReceive", value ? "enabled" : "disabled");
                OnPropertyChanged("largeReceive");
            }
        }

        public bool tcpTxChecksum
        {
            get
            {
                if (!GetUsNicAtributeValue("tcpTxChecksum").Equals("enabled"))
                    return false;
                return true;
            }
            set
            {
                SetUsNicAtributeValue("tcpTxChecksum", value ? "enabled" : "disabled");
                OnPropertyChanged("tcpTxChecksum");
            }
        }

        public bool tcpRxChecksum
        {
            get
            {
                if (!GetUsNicAtributeValue("tcpRxChecksum").Equals("enabled"))
                    return false;
                return true;
            }
            set
            {
                SetUsNicAtributeValue("tcpRxChecksum", value ? "enabled" : "disabled");
                OnPropertyChanged("tcpRxChecksum");
            }
        }

        #endregion

        #region Combo Contents

        public ObservableCollection<string> srcCoalescingType
        {
            get
            {
                // Builds a new collection from the restriction's allowed values on each read.
                return new ObservableCollection<string>(AdaptorEthUSNICProfile.CoalescingTypeMeta.Restriction.ValueSet);
            }
        }

        #endregion

        #region Valid Range Strings

        public string usnicCountRange
        {
            get
            {
                // Each range string shows only the first range entry of its restriction, wrapped
                // in parentheses.
                return "( " + AdaptorEthUSNICProfile.UsnicCountMeta.Restriction.Range[0].ToString() + " )";
            }
        }

        public string transmitQueueCountRange
        {
            get
            {
                return "( " + AdaptorEthUSNICProfile.TransmitQueueCountMeta.Restriction.Range[0].ToString() + " )";
            }
        }

        public string receiveQueueCountRange
        {
            get
            {
                return "( " + AdaptorEthUSNICProfile.ReceiveQueueCountMeta.Restriction.Range[0].ToString() + " )";
            }
        }

        public string completionQueueCountRange
        {
            get
            {
                return "( " + AdaptorEthUSNICProfile.CompletionQueueCountMeta.Restriction.Range[0].ToString() + " )";
            }
        }

        public string transmitQueueRingSizeRange
        {
            get
            {
                return "( " + AdaptorEthUSNICProfile.TransmitQueueRingSizeMeta.Restriction.Range[0].ToString() + " )";
            }
        }

        public string receiveQueueRingSizeRange
        {
            get
            {
                return "( " + AdaptorEthUSNICProfile.ReceiveQueueRingSizeMeta.Restriction.Range[0].ToString() + " )";
            }
        }

        public string interruptCountRange
        {
            get
            {
                return "( " + AdaptorEthUSNICProfile.InterruptCountMeta.Restriction.Range[0].ToString() + " )";
            }
        }

        public string coalescingTimeRange
        {
            get
            {
                // Same form, with the unit "us" added before the closing parenthesis.
                return "( " + AdaptorEthUSNICProfile.CoalescingTimeMeta.Restriction.Range[0].ToString() + "us )";
            }
        }

        public string classOfServiceRange
        {
            get
            {
                // Class of service is limited by a pattern rather than a range, so the pattern
                // text itself is shown.
                return AdaptorEthUSNICProfile.ClassOfServiceMeta.Restriction.Pattern;
            }
        }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Replaces the working node with the root of a freshly parsed template; that node lives in
        /// its own document, so ProfileXml is unchanged until Apply.
        /// </summary>
        private void LoadXml()
        {
            //Load XML
            XmlDocument profileXml = new XmlDocument();
            profileXml.LoadXml(Resources.SampleUsNicXML);
            // The path is evaluated from the document, so it matches only when
            // adaptorEthUSNICProfile is the template's root element.
            _usNicNode = profileXml.SelectSingleNode("adaptorEthUSNICProfile");
        }

        /// <summary>
        /// Returns null when the attribute is missing, and the getters then pass null on to the
        /// view and to validation.
        /// </summary>
        private string GetUsNicAtributeValue(string attributeName)
        {
            string value = null;
            XmlAttribute attribute = _usNicNode.Attributes[attributeName];

            if (attribute != null)
            {
                value = attribute.Value;
            }

            return value;
        }

        /// <summary>
        /// Writing an attribute the working node does not have is ignored; no attribute is added.
        /// </summary>
        private void SetUsNicAtributeValue(string attributeName, string attributeValue)
        {
            XmlAttribute attribute = _usNicNode.Attributes[attributeName];

            if (attribute != null)
            {
                attribute.Value = attributeValue;
            }
        }

        #region Apply Changes and Validate

        private void ApplyChanges(object parameter)
        {
            // All validated properties must pass before the document is changed; otherwise only a
            // message is shown and the window stays open.
            if (IsValidated)
            {
                //Import Xml Part
                XmlNode importedNode = ProfileXml.ImportNode(_usNicNode, true);
                // The imported copy already exists at this point, which matters because the
                // working node may be the very child removed next. The interface's usnicCount is
                // set to match, so a non-zero value makes the next dialog edit the stored child
                // instead of the template.
                _adaptorHostEthIFNode.Attributes["usnicCount"].Value = usnicCount;
                // Any earlier profile child is removed, so the interface ends up with exactly one.
                XmlNode existingNode = _adaptorHostEthIFNode.SelectSingleNode("adaptorEthUSNICProfile");
                if (existingNode != null)
                    _adaptorHostEthIFNode.RemoveChild(existingNode);
                _adaptorHostEthIFNode.AppendChild(importedNode);

                //Close if no errors
                Window window = (Window)parameter;
                // The command parameter is expected to be the hosting Window; a null parameter
                // saves without closing anything.
                if (window != null)
                {
                    window.DialogResult = true;
                    window.Close();
                }
            }
            else
            {
                //Collection of Errors
                MessageBox.Show(Resources.Enterallvalues);
            }

        }

        /// <summary>
        /// Recomputed on each read from the current attribute values.
        /// </summary>
        public bool IsValidated
        {
            get
            {
                // Walks the names in order and stops at the first check that returns a non-null
                // message.
                foreach (string validationPropertyName in ValidatedProperties)
                {
                    // Only a null result counts as passing; names without a validation case always
                    // return null.
                    if (GetValidationErrorForProperty(validationPropertyName) != null)
                        return false;
                }
                return true;
            }
        }

        #endregion


        private void ResetChanges()
        {
            // Only an explicit No cancels the reset.
            if (MessageBox.Show("Are you sure you want to Reset changes?", "usNIC", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;

            // The template becomes the working node; if the old working node was the live child in
            // ProfileXml, that child keeps its values until Apply replaces it.
            LoadXml();

            // Each bound property is announced, so the view reloads the template values and runs
            // validation again.
            OnPropertyChanged("usnicCount");
            OnPropertyChanged("transmitQueueCount");
            OnPropertyChanged("receiveQueueCount");
            OnPropertyChanged("completionQueueCount");
            OnPropertyChanged("transmitQueueRingSize");
            OnPropertyChanged("receiveQueueRingSize");
            OnPropertyChanged("interruptCount");
            OnPropertyChanged("coalescingType");
            OnPropertyChanged("coalescingTime");
            OnPropertyChanged("classOfService");
            OnPropertyChanged("tcpSegment");
            OnPropertyChanged("largeReceive");
            OnPropertyChanged("tcpTxChecksum");
            OnPropertyChanged("tcpRxChecksum");
        }

        
        string IDataErrorInfo.Error
        {
            get
            {
                // Null means there is no object-level error; the view asks the indexer about each
                // property instead.
                return null;
            }
        }

        string IDataErrorInfo.this[string PropertyName]
        {
            get
            {
                string validationResult = null;

                validationResult = GetValidationErrorForProperty(PropertyName);
                return validationResult;
            }
        }

        /// <summary>
        /// Each numeric or pattern property is checked against its restriction metadata;
        /// coalescingType and the four flags have no case and always return null.
        /// </summary>
        private string GetValidationErrorForProperty(string propertyName)
        {
            string Error = null;
            switch (propertyName)
            {
                case "usnicCount":
                    // Error receives whatever message the validator writes; its boolean result is
                    // not used.
                    Utilities.ValidatePropertyValue(AdaptorEthUSNICProfile.UsnicCountMeta.Restriction, usnicCount, out Error);
                    break;

                case "transmitQueueCount":
                    Utilities.ValidatePropertyValue(AdaptorEthUSNICProfile.TransmitQueueCountMeta.Restriction, transmitQueueCount, out Error);
                    break;

                case "receiveQueueCount":
                    Utilities.ValidatePropertyValue(AdaptorEthUSNICProfile.ReceiveQueueCountMeta.Restriction, receiveQueueCount, out Error);
                    break;

                case "completionQueueCount":
                    Utilities.ValidatePropertyValue(AdaptorEthUSNICProfile.CompletionQueueCountMeta.Restriction, completionQueueCount, out Error);
                    break;

                case "transmitQueueRingSize":
                    Utilities.ValidatePropertyValue(AdaptorEthUSNICProfile.TransmitQueueRingSizeMeta.Restriction, transmitQueueRingSize, out Error);
                    break;

                case "receiveQueueRingSize":
                    Utilities.ValidatePropertyValue(AdaptorEthUSNICProfile.ReceiveQueueRingSizeMeta.Restriction, receiveQueueRingSize, out Error);
                    break;

                case "interruptCount":
                    Utilities.ValidatePropertyValue(AdaptorEthUSNICProfile.InterruptCountMeta.Restriction, interruptCount, out Error);
                    break;

                case "coalescingTime":
                    Utilities.ValidatePropertyValue(AdaptorEthUSNICProfile.CoalescingTimeMeta.Restriction, coalescingTime, out Error);
                    break;

                case "classOfService":
                    Utilities.ValidatePropertyValue(AdaptorEthUSNICProfile.ClassOfServiceMeta.Restriction, classOfService, out Error);
                    break;
            }
            return Error;
        }
        #endregion
    }
}
