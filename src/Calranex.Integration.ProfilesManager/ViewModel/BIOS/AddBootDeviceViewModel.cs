/*
 * Drives the dialog that adds, modifies or clones one precision boot device under a BIOS
 * boot-order XML node. The constructors set up a working device element. For modify and clone it
 * is a clone of the existing element; for add, SetDeviceName loads a template from resources for
 * the device type. Every bound property reads and writes attributes of that working element
 * through GetBootDeviceProperty and SetBootDeviceProperty, and IDataErrorInfo validates the
 * entries. On save, AddBootDevice renumbers the sibling devices' order attributes and the shared
 * LstPrecisionBootDevices list, then imports the element into the boot-order node's document and
 * appends it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows;
using System.Collections.ObjectModel;
using Calranex.Integration.UI.Common.Command;
using Calranex.Integration.Types;
using System.ComponentModel;
using System.Xml;
using Calranex.Integration.Common;
using System.Windows.Controls;
using Calranex.Imc;
using Calranex.Integration.ProfilesManager.Properties;
using static Calranex.Imc.LsbootHdd;
using static Calranex.Imc.LsbootUsb;
using static Calranex.Imc.LsbootVMedia;
using static Calranex.Imc.LsbootSan;
using static Calranex.Imc.LsbootIscsi;
using static Calranex.Imc.LsbootPxe;

namespace Calranex.Integration.ProfilesManager.ViewModel.BIOS
{
    /// <summary>
    /// WPF bindings call the IDataErrorInfo indexer for each bound property, and that indexer hands
    /// the work to GetValidationErrorForProperty.
    /// </summary>
    public class AddBootDeviceViewModel : NotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Holds the dn of the parent boot-order node. The constructors cache it, and SetRnDn uses
        /// it as the prefix of the device's own dn.
        /// </summary>
        string _precisionBootNodeDn = string.Empty;
        
        /// <summary>
        /// The device type picks the resource template, the rn prefix, how subtypes are handled and
        /// which library restriction validates slot, port and LUN.
        /// </summary>
        private EnumPrecisionBootDevice _bootDevice;
        
        /// <summary>
        /// Maps a lowercase, hyphenated virtual media subtype to the value written into the access
        /// attribute. It is filled only for Vmedia devices. The SubType setter looks keys up here,
        /// and an unknown key throws an exception that the setter swallows.
        /// </summary>
        public Dictionary<string, string> dictVmediaAccessVsSubtype = new Dictionary<string, string>();
        
        /// <summary>
        /// When the caller passes a list, this holds that same instance. Order and icon changes
        /// made here therefore show in the caller's list.
        /// </summary>
        public ObservableCollection<PrecisionBootDeviceinfo> LstPrecisionBootDevices;

        /// <summary>
        /// The working device element that every property setter edits. In modify and clone mode it
        /// is a copy, so the document is untouched until AddBootDevice runs.
        /// </summary>
        XmlNode _ndBootDevice;

        /// <summary>
        /// Holds the mode word. Only the exact text "Modify" makes IsModified true, and only "Add"
        /// makes HasSubType pick a default subtype. The word also starts ButtonText and DeviceName.
        /// </summary>
        string addModifyClone = "Add";

        /// <summary>
        /// The original element in the document. In modify mode AddBootDevice removes it and
        /// appends the edited copy in its place.
        /// </summary>
        XmlNode _deleteNodeOnModify;

        /// <summary>
        /// The device's order before any edits. It forms the other end of the range that is
        /// renumbered when a modified device moves.
        /// </summary>
        int _oldOrder;
        /// <summary>
        /// This flag say has the user added any boot device (true) or closed the boot device window by clicking the close button (flase)
        /// </summary>
        public bool Isok = false;

        private ICommand _addDeviceCommand;

        private ICommand _closecmd;

        /// <summary>
        /// A List of Boot devices that cannot be added as a Boot Device
        /// </summary>
        private List<string> _listOfBootDevices = new List<string>(new string[] { "HDD", "PXE", "SAN", "ISCSI", "SDCARD", "USB", "VMEDIA", "PCHSTORAGE", "UEFISHELL" });

        /// <summary>
        /// Constructor for Modifying a precision boot device
        /// </summary>
        /// <param name="precisionBootOrderNode"></param>
        /// <param name="ndBootDevice"></param>
        /// <param name="lstPrecisionBootDevices"></param>
        /// <param name="bootDevice"></param>
        /// <param name="modifyOrClone"></param>
        public AddBootDeviceViewModel(XmlNode precisionBootOrderNode, XmlNode ndBootDevice, ObservableCollection<PrecisionBootDeviceinfo> lstPrecisionBootDevices, EnumPrecisionBootDevice bootDevice, string modifyOrClone)
        {
            // Any exception here is logged and swallowed, for example when the boot-order node has
            // no dn attribute. The view model is then left only partly set up.
            try
            {
                if (bootDevice == EnumPrecisionBootDevice.Vmedia)
                {
                    // The vmedia subtype-to-access map is needed only for virtual media, so other
                    // device types leave it empty.
                    MapVMediaDictionary();
            }
                addModifyClone = modifyOrClone;
            _bootDevice = bootDevice;
            if (lstPrecisionBootDevices != null)
            {
                LstPrecisionBootDevices = lstPrecisionBootDevices;
            }
            else
            {
                LstPrecisionBootDevices = new ObservableCollection<PrecisionBootDeviceinfo>();
            }
            // Edits go to a clone so that the original element stays in the document, and keeps
            // its attributes, until save removes it.
            _ndBootDevice = ndBootDevice.Clone();
            _deleteNodeOnModify = ndBootDevice;
            PrecisionBootOrderNode = precisionBootOrderNode;
            _precisionBootNodeDn = precisionBootOrderNode.Attributes["dn"].Value;
            // Reading the order from the untouched clone keeps _oldOrder fixed while the user
            // later edits Order.
            _oldOrder = GetOrderFromString(GetBootDeviceProperty("order"));
            // For modify and clone the working element already exists, so this call only builds
            // the DeviceName title.
            SetDeviceName();
        }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception:", e);
            }
    }

        /// <summary>
        /// Constructor for a device being Added
        /// </summary>
        /// <param name="precisionBootOrderNode"></param>
        /// <param name="bootDevice"></param>
        public AddBootDeviceViewModel(XmlNode precisionBootOrderNode, EnumPrecisionBootDevice bootDevice, ObservableCollection<PrecisionBootDeviceinfo> lstPrecisionBootDevices)
        {
            try
            {
                if (bootDevice == EnumPrecisionBootDevice.Vmedia)
                {
                    MapVMediaDictionary();
            }

                // A device built by this constructor is always treated as a new one, which affects
                // subtype defaults, name uniqueness and order shifting.
                addModifyClone = "Add";
            if (lstPrecisionBootDevices != null)
            {
                LstPrecisionBootDevices = lstPrecisionBootDevices;
            }
            else 
            { 
                LstPrecisionBootDevices = new ObservableCollection<PrecisionBootDeviceinfo>(); 
            }
            _bootDevice = bootDevice;
            // The working element stays null until SetDeviceName loads the template below.
            _ndBootDevice = null;
            PrecisionBootOrderNode = precisionBootOrderNode;
            _precisionBootNodeDn = precisionBootOrderNode.Attributes["dn"].Value;
            // The working element is still null here. GetBootDeviceProperty catches and logs the
            // null access and returns null, and GetOrderFromString turns that null into 0.
            _oldOrder = GetOrderFromString(GetBootDeviceProperty("order"));
            // Loads the template element for the chosen device type, which becomes the working
            // element that all properties edit.
            SetDeviceName();
        }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception :", e);
            }
    }

        private void MapVMediaDictionary()
        {
            // The empty key lets an empty subtype map to an empty access value instead of throwing
            // on lookup.
            dictVmediaAccessVsSubtype.Add("", "");
            dictVmediaAccessVsSubtype.Add("garvilia-mapped-dvd", "read-only-remote");
            dictVmediaAccessVsSubtype.Add("garvilia-mapped-hdd", "read-write-remote");
            dictVmediaAccessVsSubtype.Add("kvm-mapped-dvd", "read-only-local");
            dictVmediaAccessVsSubtype.Add("kvm-mapped-fdd", "read-write-drive");
            dictVmediaAccessVsSubtype.Add("kvm-mapped-hdd", "read-write-local");
        }
        
        /// <summary>
        /// Command to add a boot device
        /// </summary>
        public ICommand AddDeviceCmd
        {
            get
            {
                if (_addDeviceCommand == null)
                {
                    // WPF passes the command parameter to CanSaveProperties, where it is expected
                    // to be the dialog's root element. Saving is enabled only while nothing under
                    // that element shows a validation error.
                    _addDeviceCommand = new RelayCommand<object>(AddBootDevice, CanSaveProperties);
                }
                return _addDeviceCommand;
            }
        }

        bool CanSaveProperties(object obj)
        {
            return IsValid(obj as DependencyObject);
        }

        /// <summary>
        /// Walks the logical tree depth-first. An element counts as valid when it has no binding
        /// validation error itself and every logical child that is a DependencyObject is also
        /// valid.
        /// </summary>
        bool IsValid(DependencyObject obj)
        {
            return !Validation.GetHasError(obj) &&
                LogicalTreeHelper.GetChildren(obj).OfType<DependencyObject>().All(IsValid);
        }

        public ICommand CloseCommand
        {
            get
            {
                if (_closecmd == null)
                {
                    // Closing through this command runs the same CloseWindow used after a save. In
                    // add mode it therefore also lowers MaxOrder by one.
                    _closecmd = new Calranex.Integration.UI.Common.Command.CustomCommand(CloseWindow, true);
                }
                return _closecmd;
            }
        }

        /// <summary>
        /// Builds a fresh entry from the working element on each read. A non-numeric order becomes
        /// 0, and the icon path depends on whether state equals "enabled" ignoring case.
        /// </summary>
        public PrecisionBootDeviceinfo SelectedDevice
        {
            get
            {
                int num;
                PrecisionBootDeviceinfo precisionBootDeviceinfo = new PrecisionBootDeviceinfo();
                precisionBootDeviceinfo.Name = GetBootDeviceProperty("name");
                int.TryParse(GetBootDeviceProperty("order"), out num);
                precisionBootDeviceinfo.Order = num;
                precisionBootDeviceinfo.ImagePath = GetBootDeviceProperty("state").ToLower().Equals("enabled") ? "/Calranex.Integration.ProfilesManager;component/Resources/enabled.png" : "/Calranex.Integration.ProfilesManager;component/Resources/disabled.png";
                precisionBootDeviceinfo.Type = GetBootDeviceProperty("type");
                return precisionBootDeviceinfo;
            }
        }

        public string ButtonText
        {
            get
            {
                // Gives, for example, "Add Device" or "Modify Device".
                return addModifyClone + " Device";
            }
        }

        public bool IsModified
        {
            get
            {
                // Clone mode is not treated as modify. A clone must have a unique name and is
                // inserted into the order like a new device.
                return ((addModifyClone.Equals("Modify")) ? true : false);
            }
        }

        public XmlNode BootDeviceNode
        {
            get
            {
                return _ndBootDevice;
            }
        }

        private XmlNode _precisionBootOrderNode;

        public XmlNode PrecisionBootOrderNode
        {
            get
            {
                return _precisionBootOrderNode;
            }
            set
            {
                _precisionBootOrderNode = value;
                OnPropertyChanged("PrecisionBootOrderNode");
            }
        }

        public string DeviceName
        {
            get;
            set;
        }

        private string _name;

        public string Name
        {
            get
            {
                // The getter always reads the element's attribute. _name only keeps the last value
                // that was set.
                return GetBootDeviceProperty("name");
            }
            set
            {
                try
                {
                    _name = value;
                    SetBootDeviceProperty("name", _name);
                    // Keeps name, rn and dn consistent. For example, an HDD named "boot1" under a
                    // parent dn of P gets rn "hdd-boot1" and dn "P/hdd-boot1".
                    SetRnDn(_name);
                    OnPropertyChanged("Name");
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Sets the RN and DN attribute values for a device
        /// </summary>
        /// <param name="_name">Name of the device</param>
        void SetRnDn(string _name)
        {
            string rn = string.Empty;
            // A device type not listed here leaves rn empty, so the dn becomes the parent dn
            // followed by "/".
            switch (_bootDevice)
            {
                case EnumPrecisionBootDevice.ISCSI:
                    rn = "iscsi-" + _name;
                    break;
                case EnumPrecisionBootDevice.HDD:
                    rn = "hdd-" + _name;
                    break;
                case EnumPrecisionBootDevice.PchStorage:
                    rn = "pchstorage-" + _name;
                    break;
                case EnumPrecisionBootDevice.PXE:
                    rn = "pxe-" + _name;
                    break;
                case EnumPrecisionBootDevice.SAN:
                    rn = "san-" + _name;
                    break;
                case EnumPrecisionBootDevice.SDCARD:
                    rn = "sd-" + _name;
                    break;
                case EnumPrecisionBootDevice.USB:
                    rn = "usb-" + _name;
                    break;
                case EnumPrecisionBootDevice.Vmedia:
                    rn = "vm-" + _name;
                    break;
                case EnumPrecisionBootDevice.UefiShell:
                    rn = "uefishell-" + _name;
                    break;
            }

            // SetBootDeviceProperty writes only attributes that already exist. If the element has
            // no dn or rn attribute, that write is skipped.
            SetBootDeviceProperty("dn", _precisionBootNodeDn + "/" + rn);
            SetBootDeviceProperty("rn", rn);
        }

        private string _state;

        public string State
        {
            get
            {
                string s = GetBootDeviceProperty("state");
                // Upper-cases the first character for display, so "enabled" is shown as "Enabled".
                return s.First().ToString().ToUpper() + String.Join("", s.Skip(1));
            }
            set
            {
                try
                {
                    // Any input other than "enabled", ignoring case, is stored as "Disabled".
                    _state = (value.ToLower().Equals("enabled")) ? "Enabled" : "Disabled";
                    SetBootDeviceProperty("state", _state);
                    if (IsModified)
                    {
                        // In modify mode the listed entry with the current name gets its icon
                        // updated at once. If no entry matches, the exception is caught and the
                        // event below is not raised.
                        LstPrecisionBootDevices.Where(obj => obj.Name == Name).FirstOrDefault().ImagePath = _state.ToLower().Equals("enabled") ? "/Calranex.Integration.ProfilesManager;component/Resources/enabled.png" : "/Calranex.Integration.ProfilesManager;component/Resources/disabled.png";
                    }
                    OnPropertyChanged("State");
                }
                catch (Exception)
                {
                }
            }
        }

        private string _order;

        public string Order
        {
            get
            {
                // Reading Order also refreshes _order from the element.
                return _order = GetBootDeviceProperty("order");
            }
            set
            {
                try
                {
                    // Trimming turns an input of " 3 " into "3" before it is stored and validated.
                    _order = value.Trim();
                    SetBootDeviceProperty("order", _order);
                    OnPropertyChanged("Order");
                    if (IsModified)
                    {
                        int num;
                        // In modify mode the list entry's order changes as soon as the user types.
                        // A non-numeric value is shown as 0.
                        int.TryParse(_order, out num);
                        LstPrecisionBootDevices.Where(obj => obj.Name == Name).FirstOrDefault().Order = num;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public bool HasSubType
        {
            get
            {
                bool hasSubType;
                // These device types never show a subtype, whatever their template holds; only USB
                // and Vmedia go on to the check below.
                if ((_bootDevice == EnumPrecisionBootDevice.ISCSI) || (_bootDevice == EnumPrecisionBootDevice.HDD) || (_bootDevice == EnumPrecisionBootDevice.PXE) || (_bootDevice == EnumPrecisionBootDevice.SAN) || (_bootDevice == EnumPrecisionBootDevice.SDCARD) || (_bootDevice == EnumPrecisionBootDevice.PchStorage) || (_bootDevice == EnumPrecisionBootDevice.UefiShell))
                {
                    // These device types does not has Sub type
                    hasSubType = false;
                }
                else
                {
                    if (addModifyClone.Equals("Add"))
                    {
                        // Each read in Add mode writes the first offered subtype into the element.
                        // That replaces whatever subtype was chosen before.
                        SubType = SrcSubType[0];
                    }
                    // Whether the subtype field shows depends on the working element having a
                    // subtype attribute.
                    hasSubType = IsAttributeAvailable("subtype");
                }
                return hasSubType;
            }
        }

        private string _subType;

        private string _accessType;

        public string SubType
        {
            get
            {
                // USB subtypes are shown upper-cased.
                if (_bootDevice == EnumPrecisionBootDevice.USB)   
                {
                    _subType = GetBootDeviceProperty("subtype").ToUpper();
                }
                else if (_bootDevice == EnumPrecisionBootDevice.Vmedia)
                {
                    // Virtual media subtypes are shown with spaces and upper-cased, so
                    // "kvm-mapped-dvd" appears as "KVM MAPPED DVD". Other device types return
                    // whatever _subType last held, which starts as null.
                    _subType = GetBootDeviceProperty("subtype").Replace('-', ' ').ToUpper();
                }
                return _subType;
            }
            set
            {
                try
                {
                    if (_bootDevice == EnumPrecisionBootDevice.USB)
                    {
                        _subType = value.ToLower();
                    }
                    else if (_bootDevice == EnumPrecisionBootDevice.Vmedia)
                    {
                        // Reverses the display form: "KVM MAPPED DVD" becomes "kvm-mapped-dvd",
                        // which the map turns into access "read-only-local".
                        _subType = value.Replace(' ', '-').ToLower();
                        _accessType = dictVmediaAccessVsSubtype[_subType];
                    }
                    // For USB, _accessType keeps its earlier value, which starts as null. It is
                    // still passed to the access write below, which takes effect only if the
                    // element has an access attribute.
                    SetBootDeviceProperty("subtype", _subType);
                    SetBootDeviceProperty("access", _accessType);
                    OnPropertyChanged("SubType");
                }
                catch (Exception)
                {
                }
            }
        }

        public ObservableCollection<string> SrcSubType
        {
            get
            {
                if (_bootDevice == EnumPrecisionBootDevice.USB)
                {
                    // The options come from the library's allowed subtype values in the same
                    // upper-case form the getter returns, so the selected value matches an item.
                    return new ObservableCollection<string>(Calranex.Imc.LsbootUsb.SubtypeMeta.Restriction.ValueSet.Select(g => g.ToUpper()));
                }
                else if (_bootDevice == EnumPrecisionBootDevice.Vmedia)
                {
                    // Virtual media options get the same hyphen-to-space, upper-case form as the
                    // SubType getter.
                    return new ObservableCollection<string>(Calranex.Imc.LsbootVMedia.SubtypeMeta.Restriction.ValueSet.Select(g => g.Replace('-',' ').ToUpper()));
                }
                return new ObservableCollection<string>();
            }
        }

        public ObservableCollection<string> SrcState
        {
            get
            {
                // The HDD state restriction supplies the state choices for every device type.
                return new ObservableCollection<string>(Calranex.Imc.LsbootHdd.StateMeta.Restriction.ValueSet);
            }
        }

        public bool HasSlot
        {
            get
            {
                // The slot field shows only when the working element has a slot attribute. Port
                // and LUN follow the same rule.
                return IsAttributeAvailable("slot");
            }
        }

        private string _slot;

        public string Slot
        {
            get
            {
                return GetBootDeviceProperty("slot");
            }
            set
            {
                try
                {
                    _slot = value;
                    SetBootDeviceProperty("slot", _slot);
                    OnPropertyChanged("Slot");
                }
                catch (Exception)
                {
                }
            }
        }

        public bool HasPort
        {
            get
            {
                return IsAttributeAvailable("port");
            }
        }

        private string _port;

        public string Port
        {
            get
            {
                return GetBootDeviceProperty("port");
            }
            set
            {
                try
                {
                    _port = value;
                    SetBootDeviceProperty("port", _port);
                    OnPropertyChanged("Port");
                }
                catch (Exception)
                {
                }
            }
        }
        
        /// <summary>
        /// SetDeviceName sets this only in add mode, and only for HDD, iSCSI, PXE and SAN;
        /// otherwise it stays null.
        /// </summary>
        public string SlotRange { get; set; }

        public bool HasLun
        {
            get
            {
                return IsAttributeAvailable("lun");
            }
        }

        private string _lun;

        public string LUN
        {
            get
            {
                return GetBootDeviceProperty("lun");
            }
            set
            {
                try
                {
                    _lun = value;
                    SetBootDeviceProperty("lun", _lun);
                    OnPropertyChanged("LUN");
                }
                catch (Exception)
                {
                }
            }
        }

        public string OrderRange
        {
            get
            {
                // A MaxOrder of 5 gives "(1 - 5)".
                return String.Format("(1 - {0})", MaxOrder);
            }
        }

        /// <summary>
        /// The caller sets MaxOrder, and it is the upper bound for Order validation. In add mode
        /// AddBootDevice raises it by one and CloseWindow lowers it by one.
        /// </summary>
        public int MaxOrder
        {
            get;
            set;
        }

        /// <summary>
        /// This method will load the boot device xml and get the right node as per the boot device and set it to _ndBootdevice
        /// </summary>
        private void SetDeviceName()
        {
            // A new document is created on each call, so each template element belongs to its own
            // document. That is why AddBootDevice imports the element before appending it.
            XmlDocument doc = new XmlDocument();
            // The title starts with the mode word, giving for example "Modify Local HDD". The USB
            // case replaces it with "Add USB" in every mode.
            DeviceName = addModifyClone;
            switch (_bootDevice)
            {
                case EnumPrecisionBootDevice.HDD:
                    DeviceName += " Local HDD";
                    if (_ndBootDevice == null)
                    {
                        doc.LoadXml(Resources.HDDBootDeviceXml);
                        // FirstChild is taken as the device element, so the resource XML is
                        // expected to start with that element rather than with a declaration or
                        // comment.
                        _ndBootDevice = doc.FirstChild;
                        SlotRange = "(1 - 255, \"M\")";
                    }
                    break;
                case EnumPrecisionBootDevice.ISCSI:
                    DeviceName += " iSCSI Boot";
                    if (_ndBootDevice == null)
                    {
                        doc.LoadXml(Resources.iSCSIBootDeviceXml);
                        _ndBootDevice = doc.FirstChild;
                        SlotRange = "(1 - 255, \"L\")";
                    }
                    break;
                case EnumPrecisionBootDevice.PchStorage:
                    DeviceName += " PCHStorage";
                    if (_ndBootDevice == null)
                    {
                        doc.LoadXml(Resources.PCHstorageBootDeviceXml);
                        _ndBootDevice = doc.FirstChild;
                    }
                    break;
                case EnumPrecisionBootDevice.PXE:
                    DeviceName += " PXE Boot";
                    if (_ndBootDevice == null)
                    {
                        doc.LoadXml(Resources.PxeBootDeviceXml);
                        _ndBootDevice = doc.FirstChild;
                        SlotRange = "(1 - 255, \"L\")";
                    }
                    break;
                case EnumPrecisionBootDevice.SAN:
                    DeviceName += " SAN Boot";
                    if (_ndBootDevice == null)
                    {
                        doc.LoadXml(Resources.SanBootDeviceXml);
                        _ndBootDevice = doc.FirstChild;
                        SlotRange = "(1 - 255)";
                    }
                    break;
                case EnumPrecisionBootDevice.SDCARD:
                    DeviceName += " SD Card";
                    if (_ndBootDevice == null)
                    {
                        doc.LoadXml(Resources.SDCardBootDeviceXml);
                        _ndBootDevice = doc.FirstChild;
                    }
                    break;
                case EnumPrecisionBootDevice.UefiShell:
                    DeviceName += " UEFISHELL";
                    if (_ndBootDevice == null)
                    {
                        doc.LoadXml(Resources.UEFISHELLBootDeviceXml);
                        _ndBootDevice = doc.FirstChild;
                    }
                    break;
                case EnumPrecisionBootDevice.USB:
                    DeviceName = "Add USB";
                    if (_ndBootDevice == null)
                    {
                        doc.LoadXml(Resources.USBBootDeviceXml);
                        _ndBootDevice = doc.FirstChild;
                    }
                    break;
                case EnumPrecisionBootDevice.Vmedia:
                    DeviceName += " Virtual Media";
                    if (_ndBootDevice == null)
                    {
                        doc.LoadXml(Resources.VirtualMediaBootDeviceXml);
                        _ndBootDevice = doc.FirstChild;
                    }
                    break;
                // For any other device type, DeviceName stays as just the mode word, and in add
                // mode the working element stays null.
                default:
                    return;
            }
        }

        /// <summary>
        /// It will set the value for the given boot device attribute in _ndBootDevice
        /// </summary>
        /// <param name="attribute">Attribute name string</param>
        /// <param name="value">Value of the attribute</param>
        private void SetBootDeviceProperty(string attribute, string value)
        {
            try
            {
                // A missing attribute is skipped without notice. Setters cannot add attributes, so
                // the template or existing element fixes which fields exist.
                if (_ndBootDevice.Attributes[attribute] != null)
                {
                    _ndBootDevice.Attributes[attribute].Value = value;
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while setting boot device attribute value", e.Message + "/n" + e.StackTrace);
            }
        }
        
        /// <summary>
        /// This method will get the boot device attribute.
        /// </summary>
        /// <param name="attrName">Attribute name</param>
        /// <returns>Attribute value</returns>
        private string GetBootDeviceProperty(string attrName)
        {
            try
            {
                if (_ndBootDevice.Attributes[attrName] != null)
                {
                    return _ndBootDevice.Attributes[attrName].Value.ToString();
                }
                else
                {
                    // A missing attribute is logged as an error and the method returns null.
                    GARVILIAApplicationLogger.Instance.LogError(String.Format("{0} Attribute not found while getting the value of it.", attrName));
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while getting boot device attribute value", e.Message + "/n" + e.StackTrace);
            }
            // Returns null when the attribute is missing or the lookup fails. A caller that then
            // calls a string method on the result will throw.
            return null;
        }

        /// <summary>
        /// This method will find either the attribute is available in the boot device node list or not.
        /// </summary>
        /// <param name="attribute">attribute name string</param>
        /// <returns>true/false</returns>
        private bool IsAttributeAvailable(string attribute)
        {
            if (_ndBootDevice.Attributes[attribute] == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Convert order into an int type from a string type
        /// </summary>
        /// <param name="Order"></param>
        /// <returns></returns>
        int GetOrderFromString(string Order)
        {
            int newOrder;
            // "3" becomes 3, while "abc", an empty string or null become 0.
            return int.TryParse(Order, out newOrder) ? newOrder : 0;
        }

        /// <summary>
        /// This method will Add the Boot Device in the Precision Boot Device.
        /// </summary>
        /// <param name="parameter"></param>
        void AddBootDevice(object parameter)
        {
            try
            {
            // The original element is removed before renumbering, so the loops below never see or
            // count it.
            if (IsModified)
            {
                PrecisionBootOrderNode.RemoveChild(_deleteNodeOnModify);
                // Moves the siblings between the old and new positions. For example, moving from 4
                // to 2 pushes the devices at 2 and 3 down to 3 and 4.
                ModifyAllPrecisionBootDevicesOrder(GetOrderFromString(Order), _oldOrder);
            }
            else
            {
                // The new entry is listed first with its chosen order. It is not yet in the XML,
                // so the renumbering below does not touch it.
                LstPrecisionBootDevices.Add(SelectedDevice);
                // Every existing device at or after the chosen order moves down by one to make
                // room.
                ModifyAllPrecisionBootDevicesOrder(GetOrderFromString(Order));
                MaxOrder++;
            }

            // The element needs a status attribute. If it has none, this throws, the catch logs
            // it, and the removal and renumbering already done stay in place.
            BootDeviceNode.Attributes["status"].Value = "created";
            // ImportNode makes a deep copy owned by the parent's document, because an element from
            // another XmlDocument cannot be appended directly. The local variable hides the field,
            // so the field still refers to the element before import.
            XmlNode _ndBootDevice = PrecisionBootOrderNode.OwnerDocument.ImportNode(BootDeviceNode, true);
            PrecisionBootOrderNode.AppendChild(_ndBootDevice);

            // In add mode CloseWindow takes back the MaxOrder increment above, so MaxOrder 5 goes
            // to 6 and back to 5.
            CloseWindow(parameter);
            // CloseWindow resets Isok to false, so it must run before this line for Isok to stay
            // true after a save.
            Isok = true;
        }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while Adding Boot Device finally", e.Message + "/n" + e.StackTrace);
            }
    }
        /// <summary>
        /// This method will close the window.
        /// </summary>
        /// <param name="parameter"></param>
private void CloseWindow(object parameter)
        {
    // Lowers MaxOrder on every close outside modify mode, whether after a save or a cancel.
    if(!IsModified)
    {
    MaxOrder--;
    }
    Isok = false;
    // The command parameter is expected to be the dialog window. Any other value leaves the window
    // open.
    Window _cshmCategoryView = parameter as Window;
    if (_cshmCategoryView != null)
    {
        // DialogResult is set to true on both save and cancel, so callers tell the two apart
        // through Isok.
        _cshmCategoryView.DialogResult = true;
        _cshmCategoryView.Close();
    }
}

        /// <summary>
        /// Returns the validation error for the given property, or null if it is valid
        /// </summary>
        /// <param name="PropertyName">Name of the property</param>
        string GetValidationErrorForProperty(string PropertyName)
        {
            // Returns null for a valid value and for any property without a rule.
            string errorMsg = null;
            switch (PropertyName)
            {
                case "Name":
                    // Name checks run in this order and stop at the first failure: empty,
                    // duplicate, pattern, all digits, reserved.
                    if (string.IsNullOrEmpty(Name))
                    {
                        errorMsg = String.Format("{0} Cannot be Empty", PropertyName);
                    }
                    else if (IsNameExists(Name) && !IsModified)
                    {
                        errorMsg = String.Format("{0} Already Exists", PropertyName);
                    }
                    else if (!Calranex.Integration.Common.Utilities.ValidatePropertyValue(Calranex.Imc.LsbootHdd.NameMeta.Restriction, Name, out errorMsg))
                    {
                        errorMsg = "Not a Valid Value. Can only contain alphanumerics, hyphen and underscore(in between)";
                    }
                    else
                    {
                        int number;
                        // A name made only of digits, such as "123", is rejected even when it
                        // matches the pattern.
                        if (int.TryParse(Name, out number))
                    {
                            errorMsg = "Not a Valid Value. Can only contain alphanumerics, hyphen and underscore(in between)";
                        }
                        else if (_listOfBootDevices.Contains(Name))
                        {
                            errorMsg = string.Format("Error in configuring device {0}: Input device name is reserved for internal management process.", Name);
                        }
                    }
                    break;
                case "Order":
                    if (string.IsNullOrEmpty(Order))
                    {
                        errorMsg = String.Format("{0} Cannot be Empty", PropertyName);
                    }
                    else
                    {
                        int num;
                        if (!(int.TryParse(Order, out num)))
                        {
                            errorMsg = "Invalid input";
                        }
                        else if (num < 1 || num > MaxOrder)
                        {
                            errorMsg = "Order is out of range";
                        }
                    }
                    break;
                case "Port":
                    // An empty port, slot or LUN counts as valid. Otherwise the error is whatever
                    // text ValidatePropertyValue puts in errorMsg, and its return value is not
                    // used.
                    if (string.IsNullOrEmpty(Port))
                    {
                        break;
                    }
                    if (_bootDevice == EnumPrecisionBootDevice.PXE)
                    {
                        Calranex.Integration.Common.Utilities.ValidatePropertyValue(Calranex.Imc.LsbootPxe.PortMeta.Restriction, Port, out errorMsg);
                    }
                    else if (_bootDevice == EnumPrecisionBootDevice.ISCSI)
                    {
                        Calranex.Integration.Common.Utilities.ValidatePropertyValue(Calranex.Imc.LsbootIscsi.PortMeta.Restriction, Port, out errorMsg);
                    }
                    break;
                case "Slot":
                    if (string.IsNullOrEmpty(Slot))
                    {
                        break;
                    }
                    if (_bootDevice == EnumPrecisionBootDevice.HDD)
                    {
                        Calranex.Integration.Common.Utilities.ValidatePropertyValue(Calranex.Imc.LsbootHdd.SlotMeta.Restriction, Slot, out errorMsg);
                    }
                    else if (_bootDevice == EnumPrecisionBootDevice.PXE)
                    {
                        Calranex.Integration.Common.Utilities.ValidatePropertyValue(Calranex.Imc.LsbootPxe.SlotMeta.Restriction, Slot, out errorMsg);
                    }
                    else if (_bootDevice == EnumPrecisionBootDevice.SAN)
                    {
                        Calranex.Integration.Common.Utilities.ValidatePropertyValue(Calranex.Imc.LsbootSan.SlotMeta.Restriction, Slot, out errorMsg);
                    }
                    else if (_bootDevice == EnumPrecisionBootDevice.ISCSI)
                    {
                        Calranex.Integration.Common.Utilities.ValidatePropertyValue(Calranex.Imc.LsbootIscsi.SlotMeta.Restriction, Slot, out errorMsg);
                    }
                    break;
                case "LUN":
                    if (string.IsNullOrEmpty(LUN))
                    {
                        break;
                    }
                    if (_bootDevice == EnumPrecisionBootDevice.SAN)
                    {
                        Calranex.Integration.Common.Utilities.ValidatePropertyValue(Calranex.Imc.LsbootSan.LunMeta.Restriction, LUN, out errorMsg);
                    }
                    else if (_bootDevice == EnumPrecisionBootDevice.PchStorage)
                    {
                        // The LUN rule comes from the PCH storage restriction for PCH storage
                        // devices and from the SAN restriction for SAN devices. Other types have
                        // no LUN rule.
                        Calranex.Integration.Common.Utilities.ValidatePropertyValue(Calranex.Imc.LsbootPchStorage.LunMeta.Restriction, LUN, out errorMsg);
                    }
                    break;
            }
            return errorMsg;
        }

        /// <summary>
        /// This method will check the given device name is already available in the boot device node list or not.
        /// </summary>
        /// <param name="inputName">string type name</param>
        /// <returns>return true/false</returns>
           
        private bool IsNameExists(string inputName)
        {
            // Compares names exactly and case-sensitively. Every child of the boot-order node must
            // have a name attribute.
            foreach (XmlNode node in PrecisionBootOrderNode.ChildNodes)
            {
                if (node.Attributes["name"].Value.Equals(inputName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// This method will modify the existing boot order of all the existing boot devices as per the new boot device order.
        /// </summary>
        /// <param name="newOrder"></param>
        private void ModifyAllPrecisionBootDevicesOrder(int newOrder)
        {
            // Example: siblings at orders 1, 2 and 3 with a new device at 2 end up at 1, 3 and 4,
            // and the new device takes 2.
            foreach (XmlNode node in PrecisionBootOrderNode.ChildNodes)
            {
                int currentorder = GetOrderFromString(node.Attributes["order"].Value);
                if (currentorder >= newOrder)
                {
                    node.Attributes["order"].Value = (currentorder + 1).ToString();
                    SetListedDeviceOrder(node.Attributes["name"].Value, currentorder + 1);
                }
            }
        }

        /// <summary>
        /// Gives the listed boot device of this name its new order, when the list holds it.
        /// </summary>
        private void SetListedDeviceOrder(string name, int order)
        {
            // Finds the listed entry by exact name. If the list has no entry with that name,
            // nothing changes.
            PrecisionBootDeviceinfo device = LstPrecisionBootDevices.Where(g => g.Name.Equals(name)).FirstOrDefault();
            if (device != null)
            {
                device.Order = order;
            }
        }

        private void ModifyAllPrecisionBootDevicesOrder(int newOrder, int oldOrder)
        {
            try
            {
                // Moving up shifts the siblings in the range from new to old down one place.
                // Moving down or staying put shifts the siblings in the range from old to new up
                // one place.
                if (newOrder < oldOrder)
                {
                    foreach (XmlNode node in PrecisionBootOrderNode.ChildNodes)
                    {
                        if (!node.Attributes["name"].Value.Equals(Name))
                        {
                            int currentorder = GetOrderFromString(node.Attributes["order"].Value);
                            if (currentorder >= newOrder && currentorder <= oldOrder)
                            {
                                node.Attributes["order"].Value = (currentorder + 1).ToString();
                                SetListedDeviceOrder(node.Attributes["name"].Value, currentorder + 1);
                            }
                        }
                        else
                        {
                            // A sibling whose name equals the current Name gets the new order
                            // directly instead of being shifted.
                            node.Attributes["order"].Value = newOrder.ToString();
                        }
                    }
                }
                else
                {
                    foreach (XmlNode node in PrecisionBootOrderNode.ChildNodes)
                    {
                        if (!node.Attributes["name"].Value.Equals(Name))
                        {
                            int currentorder = GetOrderFromString(node.Attributes["order"].Value);
                            // Example: moving from 2 to 4 lowers the siblings at 3 and 4 to 2 and
                            // 3, leaving 4 free for the device.
                            if (currentorder <= newOrder && currentorder >= oldOrder)
                            {
                                node.Attributes["order"].Value = (currentorder - 1).ToString();
                                SetListedDeviceOrder(node.Attributes["name"].Value, currentorder - 1);
                            }
                        }
                        else
                        {
                            node.Attributes["order"].Value = newOrder.ToString();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                GARVILIAApplicationLogger.Instance.LogError("Error while modifying the boot order: ", e.Message + "\n" + e.StackTrace);
            }
        }

        private XmlNode GetPrecisionBootDeviceNode(string bootDeviceName)
        {
            XmlNode precisionBootDeviceNode = null;
            // Returns the first child whose name matches, or null when none does.
            foreach (XmlNode childNode in _precisionBootOrderNode.ChildNodes)
            {
                if (childNode.Attributes["name"].Value.Equals(bootDeviceName))
                {
                    precisionBootDeviceNode = childNode;

                    break;
                }
            }
            return precisionBootDeviceNode;
        }
        /// <summary>
        /// Indicates if the data being entered is valid
        /// </summary>
        string IDataErrorInfo.Error
        {
            // Always null, since errors are reported per property through the indexer below.
            get { return (null); }
        }

        /// <summary>
        /// If a field is invalid, returns the error description
        /// </summary>
        string IDataErrorInfo.this[string PropertyName]
        {
            get
            {
                string errorMessage = null;

                // WPF calls this indexer with the bound property name, for example "Order", and
                // shows any non-null text as the validation error.
                errorMessage = GetValidationErrorForProperty(PropertyName);

                return errorMessage;
            }
        }
    }
}
