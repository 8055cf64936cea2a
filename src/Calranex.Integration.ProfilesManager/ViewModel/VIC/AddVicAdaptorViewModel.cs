/*
 * Adds or modifies one VIC adapter unit in a profile XML document by working on a detached node.
 * The constructor takes that node from a template resource when adding, or clones the selected
 * adaptorUnit when modifying, and every bound property reads or writes that node's attributes. The
 * PCI slot is checked against a numeric restriction and against the slots of the other adaptorUnit
 * elements in ProfileXml, and the add command runs only while that check passes. Saving first
 * removes the original node in modify mode, then writes a new GUID into uniqueIndex and imports
 * the working node under the document's first child.
 */
using System;
using System.Collections.Generic;
using Calranex.Integration.UI.Common.Command;
using System.Xml;
using Calranex.Imc;
using System.Windows.Controls;
using Calranex.Integration.UI.Common.ViewModel;
using System.ComponentModel;
using Calranex.Integration.UI.Common.Framework.Validation;
using Calranex.Integration.UI.Common.Framework;
using System.Windows.Input;
using Calranex.Integration.Types;
using Calranex.Integration.ProfilesManager.Properties;
using Calranex.Integration.Common;

namespace Calranex.Integration.ProfilesManager.ViewModel.VIC
{
    public class AddVicAdaptorViewModel : NotifyPropertyChanged, IDataErrorInfo
    {
        #region Declaration
        /// <summary>
        /// The working copy that the bound properties edit; it becomes part of ProfileXml only when
        /// the add command imports it.
        /// </summary>
        XmlNode VicNode;
        /// <summary>
        /// The adaptorUnit being modified. It stays null in add mode, and then the duplicate check
        /// compares against every adapter.
        /// </summary>
        XmlNode SelectedNode;

        private XmlDocument _profilexml;
        #endregion

        #region Constructor
        public AddVicAdaptorViewModel(XmlDocument ProfileXml, XmlNode selectedVicAdaptorNode)
        {
            this.ProfileXml = ProfileXml;
            if (selectedVicAdaptorNode == null)
            {
                XmlDocument TempXml = new XmlDocument();
                TempXml.LoadXml(Resources.VIC_Config);
                VicNode = TempXml.SelectSingleNode("//adaptorUnit");
                // Only one adapter may use the slot "ANY", so if the profile already has one,
                // pciSlotIsAny is switched off; a template slot of "ANY" then becomes empty.
                if (isAlreadyExists("ANY"))
                    pciSlotIsAny = false;

                Task = "Add";
                Title = "Add VIC Adapter";
            }
            else
            {
                SelectedNode = selectedVicAdaptorNode;
                // Edits go to a clone, so the original node is untouched until the add command
                // saves.
                VicNode = selectedVicAdaptorNode.Clone();
                Task = "Modify";
                Title = "Modify VIC Adapter";
            }
            SelectedIdx = 0;
            // The add command can run only while the PCI slot validates.
            cmdAddVicAdaptor = new RelayCommand<object>(p => AddVicAdaptor(p), p => Validated(p));
            cmdCancel = new CustomCommand(() => cancelProcess());
        }

        #endregion

        #region Methods
        public string Task
        {
            get;
            set;
        }

        public string Title
        {
            get;
            set;
        }

        void cancelProcess()
        {
            // In modify mode, a selected node that no longer has a parent is appended back under
            // the document's first child.
            if (Task.Equals("Modify") && SelectedNode.ParentNode == null)
                ProfileXml.FirstChild.AppendChild(SelectedNode);
        }

        void AddVicAdaptor(object Parameter)
        {   //This is to add the Adaptor to Xml.
            // Validates again before writing; on failure nothing is changed and a warning is
            // shown.
            if (Validated(null))
            {
                // With no document yet, a new one is created with a VIC-CONFIG root, so the
                // adapter has a parent element to go under.
                if (ProfileXml == null)
                {
                    ProfileXml = new XmlDocument();
                    XmlNode Head = ProfileXml.CreateElement("VIC-CONFIG");
                    ProfileXml.AppendChild(Head);
                }
                // The original node is removed before the edited copy is appended, so a modified
                // adapter is not listed twice.
                if (Task.Equals("Modify", StringComparison.OrdinalIgnoreCase))    //To remove the last modified data.
                    SelectedNode.ParentNode.RemoveChild(SelectedNode);

                Guid guid = Guid.NewGuid();
                // A new GUID is written on every save, including modifications, so the saved
                // node's uniqueIndex differs from the one it replaces.
                VicNode.Attributes["uniqueIndex"].Value = guid.ToString();
                // ImportNode copies the working node into ProfileXml, so later edits to VicNode do
                // not reach the saved node.
                XmlNode ImportedNode = ProfileXml.ImportNode(VicNode, true);
                ProfileXml.FirstChild.AppendChild(ImportedNode);    //To append the new data.
            }
            else
            {//This is to show popup when try to save invalid data.
                System.Windows.MessageBox.Show("Enter a valid value for PCI Slot.", "Warning");
            }
        }

        bool Validated(object parameter)
        {
            // Only the PCI slot is checked; the model name is not validated here.
            if (!string.IsNullOrEmpty(GetValidationErrorForProperty("pcislot")))
            {
                return false;
            }
            return true;
        }

        public XmlDocument ProfileXml
        {
            get
            {
                return _profilexml;
            }
            set
            {
                _profilexml = value;
                OnPropertyChanged("ProfileXml");
            }
        }

        public string Error
        {
            get
            {
                // Null means there is no object-level error; errors are reported per property
                // through the indexer.
                return null;
            }
        }

        public string this[string PropertyName]
        {
            get
            {
                string Error = null;
                Error = GetValidationErrorForProperty(PropertyName);

                return Error;
            }
        }

        string GetValidationErrorForProperty(string PropertyName)
        {
            string Error = string.Empty;
            int TempPCI = 0;
            // No checks run for other property names or while the slot is "ANY", and the result is
            // then an empty string.
            if ("pcislot" == PropertyName && !pciSlotIsAny)
            {
                // The checks run in order and stop at the first failure: empty, not an integer,
                // outside the restriction, then already in use. The restriction validator's own
                // message is replaced by a generic one.
                if (string.IsNullOrEmpty(pcislot))
                    Error = "PCI Slot can't be empty";
                else if (!int.TryParse(pcislot, out TempPCI))
                    Error = "Not a valid value.";
                else if (!Utilities.ValidatePropertyValue(AdaptorUnit.PciSlotMeta.Restriction, TempPCI.ToString(), out Error))
                    Error = "Not a valid value.";
                else if (isAlreadyExists(TempPCI.ToString()))
                    Error = "PCI Slot already used.";
            }
            return Error;
        }

        /// <summary>
        /// Returns whether another adaptorUnit in ProfileXml already has this pciSlot value; with
        /// no document, it returns false.
        /// </summary>
        bool isAlreadyExists(string slot)
        {
            bool status = false;
            if (ProfileXml == null)
                return status;
            if (SelectedNode == null)
            {
                foreach (XmlNode AdaptorUnts in ProfileXml.SelectNodes("//adaptorUnit"))
                {
                    if (AdaptorUnts.Attributes["pciSlot"].Value == slot)
                    {
                        status = true;
                        break;
                    }
                }
            }
            else
            {
                // In modify mode, the node being edited is skipped by matching its uniqueIndex, so
                // keeping its own slot is not a conflict.
                foreach (XmlNode AdaptorUnts in ProfileXml.SelectNodes("//adaptorUnit"))
                {
                    if (AdaptorUnts.Attributes["pciSlot"].Value == slot &&
                        AdaptorUnts.Attributes["uniqueIndex"].Value != SelectedNode.Attributes["uniqueIndex"].Value)
                    {
                        status = true;
                        break;
                    }
                }
            }
            return status;
        }
        #endregion

        #region Properties & Commands

        public ICommand cmdAddVicAdaptor { get; set; }

        public CustomCommand cmdCancel { get; set; }

        public string pcislot
        {
            get
            {
                // While the slot is "ANY", the text field shows an empty string instead of the
                // literal.
                if (!pciSlotIsAny)
                    return GetVicAdaptorAttribute("pciSlot");
                return string.Empty;
            }
            set
            {
                SetVicAdaptorAttribute("pciSlot", value);
                OnPropertyChanged("pcislot");
                OnPropertyChanged("caSaveorModify");
            }
        }

        public bool pciSlotIsAny
        {
            get
            {
                if (!GetVicAdaptorAttribute("pciSlot").Equals("ANY"))
                    return false;
                return true;

            }
            set
            {
                if (pciSlotIsAny != value)
                {
                    // Switching to "ANY" while another adapter holds it shows a warning and falls
                    // back to off; the notices below still fire, so the checkbox in the view
                    // reverts.
                    if (value && isAlreadyExists("ANY"))
                    {
                        System.Windows.MessageBox.Show("Cannot allow Adapter Unit to set at 'ANY'. ", Title, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        value = false;
                    }
                    // Switching off turns a slot of "ANY" into an empty string; after a refused
                    // switch to "ANY", the current number is written back unchanged.
                    SetVicAdaptorAttribute("pciSlot", value ? "ANY" : (GetVicAdaptorAttribute("pciSlot").Equals("ANY") ? string.Empty : GetVicAdaptorAttribute("pciSlot")));
                    OnPropertyChanged("pciSlotIsAny");
                    OnPropertyChanged("pcislot");
                }
            }
        }

        public String SelectProdName { get; set; }

        public int SelectedIdx { get; set; }

        public String SelectedProductName
        {
            get
            {
                return GetVicAdaptorAttribute("model");
            }
            set
            {
                SetVicAdaptorAttribute("model", value);
                OnPropertyChanged("SelectedProductName");
            }
        }

        public List<String> lstProductNames
        {
            get { return GetListofProducts(); }
        }

        #endregion

        #region private function
        /// <summary>
        /// Parses the product resource on every call and returns the model attribute of each
        /// Adapter element in document order, so each read of lstProductNames rebuilds the list.
        /// </summary>
        private List<String> GetListofProducts()
        {
            var Products = new List<String>();
            var productNamesXml = new XmlDocument();
            productNamesXml.LoadXml(Resources.VicAdaptorProductNames);
            var adapterNodeCollection = productNamesXml.SelectNodes("//Adapter");

            foreach (XmlNode adapterNode in adapterNodeCollection)
            {
                Products.Add(adapterNode.Attributes["model"].Value.ToString());
            }

            return Products;
        }

        private String GetVicAdaptorAttribute(String AttributeName)
        {
            // Expects the attribute to exist on VicNode.
            return VicNode.Attributes[AttributeName].Value;
        }

        private void SetVicAdaptorAttribute(String AttributeName, String Value)
        {
            int test = 0;
            // Integer text is rewritten in its plain form, so "007" is stored as "7"; any other
            // text, such as "ANY", is stored as given.
            VicNode.Attributes[AttributeName].Value = int.TryParse(Value, out test) ? test.ToString() : Value;
        }
        #endregion
    }
}
