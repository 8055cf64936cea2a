/*
 * Backs a WPF editor for a BIOS configuration profile held as an XML document. ProfileXml is
 * parsed once from ProfileData, or is the default settings file found relative to the executable
 * when ProfileData is empty. Each setting property reads or writes one attribute found anywhere in
 * that document, and its companion list property supplies the allowed values from library
 * metadata. Two boot-order editors work on the same document and share the move-up/move-down
 * enable flags: a fixed five-device list under lsbootDef, and a precision list under
 * lsbootDevPrecision that is edited through a dialog.
 */
using Calranex.Imc;
using Calranex.Integration.Common;
using Calranex.Integration.ProfileManager.Model;
using Calranex.Integration.ProfilesManager.Properties;
using Calranex.Integration.ProfilesManager.View.BIOS;
using Calranex.Integration.Types;
using Calranex.Integration.UI.Common.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Xml;

namespace Calranex.Integration.ProfilesManager.ViewModel.BIOS
{
/// <summary>
/// Most properties build and cache their value on first read, so the order of first access matters.
/// For example, DeviceList reads BootOrderList, which reads BootOrderNode, which loads ProfileXml
/// and repairs its lsbootDef element. The IDataErrorInfo members share validationResult with
/// ErrorMessage, so the column validated last decides what ErrorMessage reports.
/// </summary>
public class BiosConfigurationViewModel : NotifyPropertyChanged, IDataErrorInfo
{
        #region Variables

        /// <summary>
        /// Cache of configuration profiles of the BIOS rule type, fetched on the first read of
        /// BiosProfileNameList. A null result is fetched again on the next read. An empty list is
        /// kept, and every later read then gets an empty collection.
        /// </summary>
        List<CalranexConfigurationProfile> _biosProfileList = null;
        /// <summary>
        /// Built on first use from the five device templates below and keyed by their DeviceRN
        /// values. All five keys are distinct, so Add never meets a duplicate. BootOrderList and
        /// DeviceList hand out these same instances, so their Order and Status fields change when
        /// the boot list is loaded.
        /// </summary>
        private Dictionary<string, BootOrderDetails> _deviceMapping = null;
        string _profileName = string.Empty;
        /// <summary>
        /// Template document read from disk. CreateAttribute and CorrectBootOrderNode copy missing
        /// parts from it into the profile document.
        /// </summary>
        XmlDocument _defaultProfileXml = null;
        /// <summary>
        /// The document being edited. Every setting property and both boot-order editors read and
        /// write this one object.
        /// </summary>
        XmlDocument _profileXml = null;
        /// <summary>
        /// Cached lsbootDef element of ProfileXml. All five fixed boot devices are looked up and
        /// updated relative to it.
        /// </summary>
        XmlNode _bootOrderNode = null;
        /// <summary>
        /// Last result of the IDataErrorInfo indexer. Error also returns it, and so does
        /// ErrorMessage when the boot list is not empty.
        /// </summary>
        string validationResult = null;

        private ICommand _addCommand;
        private ICommand _removeCommand;
        private ICommand _moveUpCommand;
        private ICommand _moveDownCommand;

        /// <summary>
        /// Enable flags for the add, remove and move buttons. The move flags are written both by
        /// the fixed list (SelectedBootOrderDevice) and by the precision list
        /// (EnableDisableMovingButtons), so whichever selection changed last decides them.
        /// </summary>
        private bool _isAddEnabled;
        private bool _isRemoveEnabled;
        private bool _isMoveUpEnabled;
        private bool _isMoveDownEnabled;

        private ObservableCollection<BootOrderDetails> _deviceList;
        private ObservableCollection<BootOrderDetails> _bootOrderList;

        private BootOrderDetails _selectedBootOrderDevice;
        private BootOrderDetails _selectedDevice;

        private bool _isUefiBootMode;
        private bool _isUefiSecureBoot;
        /// <summary>
        /// Written by the IsLegacyBootMode setter. The getter works from the configuredBootMode
        /// attribute in the XML instead.
        /// </summary>
        private bool _isLegacyBootMode = true;

        /// <summary>
        /// Cached lsbootDevPrecision element. GetPrecisionBootDeviceNode, the dialog launches and
        /// DeletePrecisionBootDevice read this field directly instead of the property. It therefore
        /// holds a value only after PrecisionBootOrderNode has been read at least once.
        /// </summary>
        private XmlNode _precisionBootOrderNode;
        private bool _isprecisionBootOrder;
        private ICommand _deletePrecisionBootDevice;
        private PrecisionBootDeviceinfo _selectedPrecisionBootDevice;
        private ICommand _addPrecisionBootDeviceCmd;
        private ICommand _modifyBootDeviceCmd;
        private ICommand _enableDisableCmd;
        private ICommand _cloneCmd;
        /// <summary>
        /// Selected index in the precision device list. It is set to -1 after a dialog is accepted
        /// or a device is deleted, and each set raises SelectedIdx.
        /// </summary>
        public int _selectedIdx;
        /// <summary>
        /// Highest order number in the precision list. It is set to the child count of
        /// lsbootDevPrecision when precision mode is switched on, raised before an add or clone
        /// dialog, lowered on delete, and replaced by the dialog's own MaxOrder afterwards.
        /// EnableDisableMovingButtons and ChangePrecisionBootOrder treat it as the bottom position.
        /// </summary>
        private int maxOrder;
        /// <summary>
        /// Precision device list built from lsbootDevPrecision. Its getter re-sorts the list and
        /// stores a new collection on every read.
        /// </summary>
        private ObservableCollection<PrecisionBootDeviceinfo> _bootDevices;
        private ICommand _moveUpCmd;
        private ICommand _moveDownCmd;

        /// <summary>
        /// Template for one of the five fixed boot devices. Order is a zero-based position, and
        /// Status starts as deleted; BootOrderList overwrites both from the XML for devices that
        /// are in use. DeviceName is the XML element name and DeviceRN the value of its rn
        /// attribute, and together they identify the element inside lsbootDef.
        /// </summary>
        BootOrderDetails HDD = new BootOrderDetails()
        {
            DisplayText = "HDD",
            DeviceRN = "storage-read-write",
            Order = 1,
            DeviceName = "lsbootStorage",
            Image = @"/Calranex.Integration.ProfilesManager;component/Resources/hdd.png",
            Status = "deleted"
        };

        BootOrderDetails PXE = new BootOrderDetails()
        {
            DisplayText = "PXE",
            DeviceRN = "lan-read-only",
            Order = 2,
            DeviceName = "lsbootLan",
            Image = @"/Calranex.Integration.ProfilesManager;component/Resources/pxe.png",
            Status = "deleted"
        };

        BootOrderDetails EFI = new BootOrderDetails()
        {
            DisplayText = "EFI",
            DeviceRN = "efi-read-only",
            Order = 3,
            DeviceName = "lsbootEfi",
            Image = @"/Calranex.Integration.ProfilesManager;component/Resources/efi.png",
            Status = "deleted"
        };

        /// <summary>
        /// CDROM and FDD share the element name lsbootVirtualMedia, so only their rn values tell
        /// their XML elements apart. Every lookup therefore filters on both the element name and
        /// rn.
        /// </summary>
        BootOrderDetails CDROM = new BootOrderDetails()
        {
            DisplayText = "CDROM",
            DeviceRN = "vm-read-only",
            Order = 4,
            DeviceName = "lsbootVirtualMedia",
            Image = @"/Calranex.Integration.ProfilesManager;component/Resources/cdrom.gif",
            Status = "deleted"
        };

        BootOrderDetails FDD = new BootOrderDetails()
        {
            DisplayText = "FDD",
            DeviceRN = "vm-read-write",
            Order = 5,
            DeviceName = "lsbootVirtualMedia",
            Image = @"/Calranex.Integration.ProfilesManager;component/Resources/fdd.png",
            Status = "deleted"
        };

        #endregion

        #region Constructor

        /// <summary>
        /// ProfileData is set first because the first call below loads ProfileXml from it. That
        /// document is cached, so a later change to ProfileData has no effect once it has loaded.
        /// Presetting the three slot attributes and then choosing the precision mode both write
        /// into that document.
        /// </summary>
        public BiosConfigurationViewModel(string profileData)
        {
            this.ProfileData = profileData;


            // SetBiosAttributeValue changes only attributes that already exist. For a profile
            // without vpSlot8State these three lines do nothing; unlike a getter read, they never
            // add the attribute.
            this.SetBiosAttributeValue("vpSlot8State", "platform-default");
            this.SetBiosAttributeValue("vpSlot9State", "platform-default");
            this.SetBiosAttributeValue("vpSlot10State", "platform-default");
            // Reads the BootMode element and sets IsPrecisionBootOrder. That setter writes the
            // mode back and, in precision mode, seeds maxOrder from the device count.
            SelectedPrecisionBootOrder();
        }

        #endregion

        #region Propeties

        public Dictionary<string, BootOrderDetails> DeviceMapping
        {
            get
            {
                // The dictionary is filled once and reused for the life of the view model,
                // together with its five template instances.
                if (this._deviceMapping == null)
                {
                    this._deviceMapping = new Dictionary<string, BootOrderDetails>();
                    this._deviceMapping.Add(this.HDD.DeviceRN, this.HDD);
                    this._deviceMapping.Add(this.PXE.DeviceRN, this.PXE);
                    this._deviceMapping.Add(this.EFI.DeviceRN, this.EFI);
                    this._deviceMapping.Add(this.CDROM.DeviceRN, this.CDROM);
                    this._deviceMapping.Add(this.FDD.DeviceRN, this.FDD);
                }

                return this._deviceMapping;
            }
        }

        public String ProfileData
        {
            get;
            set;
        }

        /// <summary>
        /// Loads the template document on first read and caches it. When the file does not exist,
        /// the field stays null and the file check runs again on the next read. A load error is
        /// logged and also leaves null, so CorrectBootOrderNode and CreateAttribute can receive a
        /// null template.
        /// </summary>
        public XmlDocument DefaultProfileXml
        {
            get
            {
                if (this._defaultProfileXml == null)
                {
                    try
                    {
                        // The template is looked up relative to the folder of the running
                        // executable: one level up, then under XmlStorage and several subfolders.
                        // Moving the executable therefore changes which file, if any, is found.
                        string path = new System.IO.FileInfo(System.Windows.Forms.Application.ExecutablePath).DirectoryName;
                        string profilePath = System.IO.Path.Combine(path, "..", "XmlStorage", "Extensions", "Calranex", "IMC", "Calranex.BIOSSettings.xml");
                        if (System.IO.File.Exists(profilePath))
                        {
                            this._defaultProfileXml = new XmlDocument();
                            this._defaultProfileXml.Load(profilePath);
                        }
                    }
                    catch (Exception ex)
                    {
                        this._defaultProfileXml = null;
                        GARVILIAApplicationLogger.Instance.LogError("Exception while getting profile XML Data", ex);
                    }
                }

                return this._defaultProfileXml;
            }
        }

        /// <summary>
        /// Parses ProfileData on first read. When ProfileData is null or empty, the profile
        /// document is the template document object itself, not a copy, so edits then also change
        /// what DefaultProfileXml returns.
        /// </summary>
        public XmlDocument ProfileXml
        {
            get
            {
                if (this._profileXml == null)
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(this.ProfileData))
                        {
                            this._profileXml = new XmlDocument();
                            this._profileXml.LoadXml(this.ProfileData);
                        }
                        else
                        {
                            this._profileXml = DefaultProfileXml;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A parse error is logged and leaves the field null, so the next read
                        // parses ProfileData again.
                        this._profileXml = null;
                        GARVILIAApplicationLogger.Instance.LogError("Exception while getting profile XML Data", ex);
                    }
                }

                return this._profileXml;
            }
        }

        /// <summary>
        /// Finds the first lsbootDef element of the profile and repairs it against the template
        /// before the value is returned. If the repair leaves the field null, both the lookup and
        /// the repair run again on the next read.
        /// </summary>
        private XmlNode BootOrderNode
        {
            get
            {
                if (this._bootOrderNode == null)
                {
                    if (this.ProfileXml != null)
                    {
                        this._bootOrderNode = this.ProfileXml.SelectSingleNode("//lsbootDef");
                    }

                    // Runs even when ProfileXml is null; the repair's own catch logs any error
                    // that results.
                    this.CorrectBootOrderNode();
                }

                return this._bootOrderNode;
            }
        }

        /// <summary>
        /// Makes sure the profile has the full set of fixed boot devices. A profile without
        /// lsbootDef gets a deep copy of the template's lsbootDef appended to its root element. If
        /// the profile's lsbootDef has fewer than five children, each missing template child is
        /// appended with the next free order number. With five or more children nothing is checked.
        /// </summary>
        private void CorrectBootOrderNode()
        {
            try
            {
                XmlNode defineBootOrderNode = this.DefaultProfileXml.SelectSingleNode("//lsbootDef");
                if (this._bootOrderNode == null)
                {
                    // ImportNode copies the template element into the profile document so it can
                    // be appended there. The cache is then read again from the profile.
                    XmlNode bootDef = this.ProfileXml.ImportNode(defineBootOrderNode, true);
                    this.ProfileXml.DocumentElement.AppendChild(bootDef);
                    this._bootOrderNode = this.ProfileXml.SelectSingleNode("//lsbootDef");
                }
                else
                {
                    int currentOrder = this._bootOrderNode.ChildNodes.Count;

                    if (currentOrder < 5)
                    {
                        foreach (XmlNode defNode in defineBootOrderNode.ChildNodes)
                        {
                            // Each template child is matched by element name and rn. The XPath
                            // starts with //, so it searches the whole profile document rather
                            // than only the children of lsbootDef.
                            string xpath = string.Format("//{0}[@rn='{1}']", defNode.Name, defNode.Attributes["rn"].Value);
                            XmlNode profileBootNode = this._bootOrderNode.SelectSingleNode(xpath);
                            if (profileBootNode == null)
                            {
                                profileBootNode = this.ProfileXml.ImportNode(defNode, true);
                                // Orders continue from the current child count. With three
                                // children present, the first missing device gets order 4 and the
                                // next gets 5. The copied element keeps the status value from the
                                // template.
                                currentOrder = currentOrder + 1;
                                profileBootNode.Attributes["order"].Value = currentOrder.ToString();
                                this._bootOrderNode.AppendChild(profileBootNode);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Error while formatting the string ", ex);
            }
        }




        /// <summary>
        /// The setter trims the value before storing it, so a name with surrounding spaces is
        /// validated and compared without them.
        /// </summary>
        public string ProfileName
        {
            get
            {
                return _profileName;
            }
            set
            {
                _profileName = value.Trim();
                OnPropertyChanged("ProfileName");
            }
        }

        /// <summary>
        /// Combines the boot-list check with the last validation result. A fixed boot list with no
        /// devices and precision mode off gives the empty-boot-order message; the same empty list
        /// in precision mode falls through to validationResult. A null BootOrderList, which happens
        /// when no lsbootDef element could be found or created, always gives the empty-boot-order
        /// message.
        /// </summary>
        public String ErrorMessage
        {
            get
            {
                string errorMsg = string.Empty;
                if (this.BootOrderList == null || (this.BootOrderList.Count == 0 && !IsPrecisionBootOrder))
                {
                    errorMsg = "Boot order cannot be empty.";
                }
                else
                {
                    errorMsg = validationResult;
                }

                return errorMsg;
            }
        }

        public String ProfileId
        {
            get; set;
        }

        /// <summary>
        /// Returns the names of the other BIOS profiles for the duplicate-name check. The profile
        /// list comes from the execution context once and is cached, while the name collection is
        /// rebuilt on every read.
        /// </summary>
        public ObservableCollection<string> BiosProfileNameList
        {
            get
            {
                List<string> biosProfileNamesList = null;

                if (_biosProfileList == null)
                {
                    _biosProfileList = ProfileManager.Model.ExecutionContextData.Instance.CMWrapper.GetConfigurationProfileListByProfileType(ConfigurationProfileType.BIOSRule);

                }
                if (_biosProfileList == null || _biosProfileList.Count == 0)
                {
                    return new ObservableCollection<string>();
                }
                biosProfileNamesList = new List<string>();
                // When ProfileId is set, the profile with that ID is left out, so keeping the
                // current name does not count as a duplicate. Example: profiles A with id 1 and B
                // with id 2, and ProfileId 2, give only A's name.
                if (ProfileId != null)
                {
                    biosProfileNamesList = _biosProfileList.Where(i => !i.ProfileID.Equals(ProfileId)).Select(x => x.ProfileName).ToList();
                }
                else
                {
                    biosProfileNamesList = _biosProfileList.Select(x => x.ProfileName).ToList();
                }
                return new ObservableCollection<string>(biosProfileNamesList);

            }
        }

        #endregion

        #region UI  Properties

        /// <summary>
        /// Every setting property below follows one pattern. The getter returns the named attribute
        /// and, when it is missing or empty, creates it with platform-default. The setter updates
        /// only an attribute that already exists and then raises the change notification. A set on
        /// an absent attribute therefore has no effect until a read has created it.
        /// </summary>
        public String TPMSupport
        {
            get
            {
                return this.GetBiosAttributeValue("vpTPMSupport");
            }
            set
            {
                this.SetBiosAttributeValue("vpTPMSupport", value);
                OnPropertyChanged("TPMSupport");
            }
        }

        public String POSTErrorPause
        {
            get
            {
                return this.GetBiosAttributeValue("vpPOSTErrorPause");
            }
            set
            {
                this.SetBiosAttributeValue("vpPOSTErrorPause", value);
                OnPropertyChanged("POSTErrorPause");
            }
        }

        public String BootOptionRetry
        {
            get
            {
                return this.GetBiosAttributeValue("vpBootOptionRetry");
            }
            set
            {
                this.SetBiosAttributeValue("vpBootOptionRetry", value);
                OnPropertyChanged("BootOptionRetry");
            }
        }

        public String QPILinkFrequency
        {
            get
            {
                return this.GetBiosAttributeValue("vpQPILinkFrequency");
            }
            set
            {
                this.SetBiosAttributeValue("vpQPILinkFrequency", value);
                OnPropertyChanged("QPILinkFrequency");
            }
        }

        public String OnboardSCUStorageSupport
        {
            get
            {
                return this.GetBiosAttributeValue("vpOnboardSCUStorageSupport");
            }
            set
            {
                this.SetBiosAttributeValue("vpOnboardSCUStorageSupport", value);
                OnPropertyChanged("OnboardSCUStorageSupport");
            }
        }

        public String OnboardSCUStorageSWStack
        {
            get
            {
                return this.GetBiosAttributeValue("vpOnboardSCUStorageSWStack");
            }
            set
            {
                this.SetBiosAttributeValue("vpOnboardSCUStorageSWStack", value);
                OnPropertyChanged("OnboardSCUStorageSWStack");
            }
        }

        public String LegacyUSBSupport
        {
            get
            {
                return this.GetBiosAttributeValue("vpLegacyUSBSupport");
            }
            set
            {
                this.SetBiosAttributeValue("vpLegacyUSBSupport", value);
                OnPropertyChanged("LegacyUSBSupport");
            }
        }

        /// <summary>
        /// The property name and the attribute name differ in several places; here
        /// Port6064Emulation is stored in vpUSBEmul6064. Search for the XML attribute name when
        /// tracing a value.
        /// </summary>
        public String Port6064Emulation
        {
            get
            {
                return this.GetBiosAttributeValue("vpUSBEmul6064");
            }
            set
            {
                this.SetBiosAttributeValue("vpUSBEmul6064", value);
                OnPropertyChanged("Port6064Emulation");
            }
        }


        public String AllUSBDevices
        {
            get
            {
                return this.GetBiosAttributeValue("vpAllUsbDevices");
            }
            set
            {
                this.SetBiosAttributeValue("vpAllUsbDevices", value);
                OnPropertyChanged("AllUSBDevices");
            }
        }

        public String USBPortRear
        {
            get
            {
                return this.GetBiosAttributeValue("vpUsbPortRear");
            }
            set
            {
                this.SetBiosAttributeValue("vpUsbPortRear", value);
                OnPropertyChanged("USBPortRear");
            }
        }

        public String USBPortFront
        {
            get
            {
                return this.GetBiosAttributeValue("vpUsbPortFront");
            }
            set
            {
                this.SetBiosAttributeValue("vpUsbPortFront", value);
                OnPropertyChanged("USBPortRear");
            }
        }

        public String USBPortInternal
        {
            get
            {
                return this.GetBiosAttributeValue("vpUsbPortInternal");
            }
            set
            {
                this.SetBiosAttributeValue("vpUsbPortInternal", value);
                OnPropertyChanged("USBPortInternal");
            }
        }

        public String USBPortKVM
        {
            get
            {
                return this.GetBiosAttributeValue("vpUsbPortKVM");
            }
            set
            {
                this.SetBiosAttributeValue("vpUsbPortKVM", value);
                OnPropertyChanged("USBPortKVM");
            }
        }

        public String USBPortVMedia
        {
            get
            {
                return this.GetBiosAttributeValue("vpUsbPortVMedia");
            }
            set
            {
                this.SetBiosAttributeValue("vpUsbPortVMedia", value);
                OnPropertyChanged("USBPortVMedia");
            }
        }

        public String USBPortSDCard
        {
            get
            {
                return this.GetBiosAttributeValue("vpUsbPortSDCard");
            }
            set
            {
                this.SetBiosAttributeValue("vpUsbPortSDCard", value);
                OnPropertyChanged("USBPortSDCard");
            }
        }

        public String PchUsb30Mode
        {
            get
            {
                return this.GetBiosAttributeValue("vpPchUsb30Mode");
            }
            set
            {
                this.SetBiosAttributeValue("vpPchUsb30Mode", value);
                OnPropertyChanged("PchUsb30Mode");
            }
        }

        public String MakeDeviceNonBootable
        {
            get
            {
                return this.GetBiosAttributeValue("vpMakeDeviceNonBootable");
            }
            set
            {
                this.SetBiosAttributeValue("vpMakeDeviceNonBootable", value);
                OnPropertyChanged("MakeDeviceNonBootable");
            }
        }

        public String IntelHyperThreadingTechnology
        {
            get
            {
                return this.GetBiosAttributeValue("vpIntelHyperThreadingTech");
            }
            set
            {
                this.SetBiosAttributeValue("vpIntelHyperThreadingTech", value);
                OnPropertyChanged("IntelHyperThreadingTechnology");
            }
        }

        /// <summary>
        /// Stored in vpCoreMultiProcessing; its allowed values come from the matching metadata in
        /// NumberofEnabledCoresList.
        /// </summary>
        public String NumberofEnabledCores
        {
            get
            {
                return this.GetBiosAttributeValue("vpCoreMultiProcessing");
            }
            set
            {
                this.SetBiosAttributeValue("vpCoreMultiProcessing", value);
                OnPropertyChanged("NumberofEnabledCores");
            }
        }

        public String ExecuteDisable
        {
            get
            {
                return this.GetBiosAttributeValue("vpExecuteDisableBit");
            }
            set
            {
                this.SetBiosAttributeValue("vpExecuteDisableBit", value);
                OnPropertyChanged("ExecuteDisable");
            }
        }

        public String IntelVT
        {
            get
            {
                return this.GetBiosAttributeValue("vpIntelVirtualizationTechnology");
            }
            set
            {
                this.SetBiosAttributeValue("vpIntelVirtualizationTechnology", value);
                OnPropertyChanged("IntelVT");
            }
        }

        public String IntelVTd
        {
            get
            {
                return this.GetBiosAttributeValue("vpIntelVTForDirectedIO");
            }
            set
            {
                this.SetBiosAttributeValue("vpIntelVTForDirectedIO", value);
                OnPropertyChanged("IntelVTd");
            }
        }

        public String IntelVTdCoherencySupport
        {
            get
            {
                return this.GetBiosAttributeValue("vpIntelVTDCoherencySupport");
            }
            set
            {
                this.SetBiosAttributeValue("vpIntelVTDCoherencySupport", value);
                OnPropertyChanged("IntelVTdCoherencySupport");
            }
        }
        public String IntelVTdATSSupport
        {
            get
            {
                return this.GetBiosAttributeValue("vpIntelVTDATSSupport");
            }
            set
            {
                this.SetBiosAttributeValue("vpIntelVTDATSSupport", value);
                OnPropertyChanged("IntelVTdATSSupport");
            }
        }
        public String IntelVTdInterruptRemapping
        {
            get
            {
                return this.GetBiosAttributeValue("vpIntelVTDInterruptRemapping");
            }
            set
            {
                this.SetBiosAttributeValue("vpIntelVTDInterruptRemapping", value);
                OnPropertyChanged("IntelVTdInterruptRemapping");
            }
        }
        public String IntelVTdPassThroughDMA
        {
            get
            {
                return this.GetBiosAttributeValue("vpIntelVTDPassThroughDMASupport");
            }
            set
            {
                this.SetBiosAttributeValue("vpIntelVTDPassThroughDMASupport", value);
                OnPropertyChanged("IntelVTdPassThroughDMA");
            }
        }

        public String AdjacentCacheLinePrefetcher
        {
            get
            {
                return this.GetBiosAttributeValue("vpAdjacentCacheLinePrefetch");
            }
            set
            {
                this.SetBiosAttributeValue("vpAdjacentCacheLinePrefetch", value);
                OnPropertyChanged("AdjacentCacheLinePrefetcher");
            }
        }

        public String DCUStreamerPrefetch
        {
            get
            {
                return this.GetBiosAttributeValue("vpStreamerPrefetch");
            }
            set
            {
                this.SetBiosAttributeValue("vpStreamerPrefetch", value);
                OnPropertyChanged("DCUStreamerPrefetch");
            }
        }

        public String DCUIPPrefetcher
        {
            get
            {
                return this.GetBiosAttributeValue("vpIPPrefetch");
            }
            set
            {
                this.SetBiosAttributeValue("vpIPPrefetch", value);
                OnPropertyChanged("DCUIPPrefetcher");
            }
        }

        public String DirectCacheAccessSupport
        {
            get
            {
                return this.GetBiosAttributeValue("vpDirectCacheAccess");
            }
            set
            {
                this.SetBiosAttributeValue("vpDirectCacheAccess", value);
                OnPropertyChanged("DirectCacheAccessSupport");
            }
        }
        public String PowerTechnology
        {
            get
            {
                return this.GetBiosAttributeValue("vpCPUPowerManagement");
            }
            set
            {
                this.SetBiosAttributeValue("vpCPUPowerManagement", value);
                OnPropertyChanged("PowerTechnology");
            }
        }
        public String EnhancedIntelSpeedstepTechnology
        {
            get
            {
                return this.GetBiosAttributeValue("vpEnhancedIntelSpeedStepTech");
            }
            set
            {
                this.SetBiosAttributeValue("vpEnhancedIntelSpeedStepTech", value);
                OnPropertyChanged("EnhancedIntelSpeedstepTechnology");
            }
        }
        public String IntelTurboBoostTechnology
        {
            get
            {
                return this.GetBiosAttributeValue("vpIntelTurboBoostTech");
            }
            set
            {
                this.SetBiosAttributeValue("vpIntelTurboBoostTech", value);
                OnPropertyChanged("IntelTurboBoostTechnology");
            }
        }
        public String ProcessorPowerStateC6
        {
            get
            {
                return this.GetBiosAttributeValue("vpProcessorC6Report ");
            }
            set
            {
                this.SetBiosAttributeValue("vpProcessorC6Report ", value);
                OnPropertyChanged("ProcessorPowerStateC6 ");
            }
        }
        public String ProcessorPowerStateC1Enhanced
        {
            get
            {
                return this.GetBiosAttributeValue("vpProcessorC1E");
            }
            set
            {
                this.SetBiosAttributeValue("vpProcessorC1E", value);
                OnPropertyChanged("ProcessorPowerStateC1Enhanced");
            }
        }
        public String FrequencyFloorOverride
        {
            get
            {
                return this.GetBiosAttributeValue("vpCPUFrequencyFloor");
            }
            set
            {
                this.SetBiosAttributeValue("vpCPUFrequencyFloor", value);
                OnPropertyChanged("FrequencyFloorOverride");
            }
        }
        public String PSTATECoordination
        {
            get
            {
                return this.GetBiosAttributeValue("vpPStateCoordType");
            }
            set
            {
                this.SetBiosAttributeValue("vpPStateCoordType", value);
                OnPropertyChanged("PSTATECoordination");
            }
        }
        public String EnergyPerformance
        {
            get
            {
                return this.GetBiosAttributeValue("vpCPUEnergyPerformance");
            }
            set
            {
                this.SetBiosAttributeValue("vpCPUEnergyPerformance", value);
                OnPropertyChanged("EnergyPerformance");
            }
        }

        public String CPUPerformance
        {
            get
            {
                return this.GetBiosAttributeValue("vpCPUPerformance");
            }
            set
            {
                this.SetBiosAttributeValue("vpCPUPerformance", value);
                OnPropertyChanged("CPUPerformance");
            }
        }

        public String HardwarePrefetcher
        {
            get
            {
                return this.GetBiosAttributeValue("vpHardwarePrefetch");
            }
            set
            {
                this.SetBiosAttributeValue("vpHardwarePrefetch", value);
                OnPropertyChanged("HardwarePrefetcher");
            }
        }

        public String ProcessorC3Report
        {
            get
            {
                return this.GetBiosAttributeValue("vpProcessorC3Report");
            }
            set
            {
                this.SetBiosAttributeValue("vpProcessorC3Report", value);
                OnPropertyChanged("ProcessorC3Report");
            }
        }

        public String ProcessorCState
        {
            get
            {
                return this.GetBiosAttributeValue("vpProcessorCState");
            }
            set
            {
                this.SetBiosAttributeValue("vpProcessorCState", value);
                OnPropertyChanged("ProcessorCState");
            }
        }

        public String ExtendedAPIC
        {
            get
            {
                return this.GetBiosAttributeValue("vpExtendedAPIC");
            }
            set
            {
                this.SetBiosAttributeValue("vpExtendedAPIC", value);
                OnPropertyChanged("ExtendedAPIC");
            }
        }

        public String PackageCState
        {
            get
            {
                return this.GetBiosAttributeValue("vpPackageCStateLimit");
            }
            set
            {
                this.SetBiosAttributeValue("vpPackageCStateLimit", value);
                OnPropertyChanged("PackageCState");
            }
        }

        public String SelectMemoryRAS
        {
            get
            {
                return this.GetBiosAttributeValue("vpSelectMemoryRASConfiguration");
            }
            set
            {
                this.SetBiosAttributeValue("vpSelectMemoryRASConfiguration", value);
                OnPropertyChanged("SelectMemoryRAS");
            }
        }

        public String DRAMClockThrottling
        {
            get
            {
                return this.GetBiosAttributeValue("vpDRAMClockThrottling");
            }
            set
            {
                this.SetBiosAttributeValue("vpDRAMClockThrottling", value);
                OnPropertyChanged("DRAMClockThrottling");
            }
        }

        public String NUMA
        {
            get
            {
                return this.GetBiosAttributeValue("vpNUMAOptimized");
            }
            set
            {
                this.SetBiosAttributeValue("vpNUMAOptimized", value);
                OnPropertyChanged("NUMA");
            }
        }

        public String LowVoltageDDRMode
        {
            get
            {
                return this.GetBiosAttributeValue("vpLvDDRMode");
            }
            set
            {
                this.SetBiosAttributeValue("vpLvDDRMode", value);
                OnPropertyChanged("LowVoltageDDRMode");
            }
        }

        public String DRAMRefreshrate
        {
            get
            {
                return this.GetBiosAttributeValue("vpDramRefreshRate");
            }
            set
            {
                this.SetBiosAttributeValue("vpDramRefreshRate", value);
                OnPropertyChanged("DRAMRefreshrate");
            }
        }

        public String ChannelInterleaving
        {
            get
            {
                return this.GetBiosAttributeValue("vpChannelInterLeave");
            }
            set
            {
                this.SetBiosAttributeValue("vpChannelInterLeave", value);
                OnPropertyChanged("ChannelInterleaving");
            }
        }

        public String RankInterleaving
        {
            get
            {
                return this.GetBiosAttributeValue("vpRankInterLeave");
            }
            set
            {
                this.SetBiosAttributeValue("vpRankInterLeave", value);
                OnPropertyChanged("RankInterleaving");
            }
        }

        public String PatrolScrub
        {
            get
            {
                return this.GetBiosAttributeValue("vpPatrolScrub");
            }
            set
            {
                this.SetBiosAttributeValue("vpPatrolScrub", value);
                OnPropertyChanged("PatrolScrub");
            }
        }

        /// <summary>
        /// Stored in vpPatrolScrubDuration. Its choices are not taken from metadata but built by
        /// PatrolScrubIntervalList.
        /// </summary>
        public String PatrolScrubInterval
        {
            get
            {
                return this.GetBiosAttributeValue("vpPatrolScrubDuration");
            }
            set
            {
                this.SetBiosAttributeValue("vpPatrolScrubDuration", value);
                OnPropertyChanged("PatrolScrubInterval");
            }
        }

        public String CKELowPolicy
        {
            get
            {
                return this.GetBiosAttributeValue("vpCkeLowPolicy");
            }
            set
            {
                this.SetBiosAttributeValue("vpCkeLowPolicy", value);
                OnPropertyChanged("CKELowPolicy");
            }
        }

        public String DemandScrub
        {
            get
            {
                return this.GetBiosAttributeValue("vpDemandScrub");
            }
            set
            {
                this.SetBiosAttributeValue("vpDemandScrub", value);
                OnPropertyChanged("DemandScrub");
            }
        }

        public String Altitude
        {
            get
            {
                return this.GetBiosAttributeValue("vpAltitude");
            }
            set
            {
                this.SetBiosAttributeValue("vpAltitude", value);
                OnPropertyChanged("Altitude");
            }
        }

        public String SparingMode
        {
            get
            {
                return this.GetBiosAttributeValue("vpSparingMode");
            }
            set
            {
                this.SetBiosAttributeValue("vpSparingMode", value);
                OnPropertyChanged("SparingMode");
            }
        }

        public String MirroringMode
        {
            get
            {
                return this.GetBiosAttributeValue("vpMirroringMode");
            }
            set
            {
                this.SetBiosAttributeValue("vpMirroringMode", value);
                OnPropertyChanged("MirroringMode");
            }
        }

        public String SerialAEnable
        {
            get
            {
                return this.GetBiosAttributeValue("vpSerialPortAEnable");
            }
            set
            {
                this.SetBiosAttributeValue("vpSerialPortAEnable", value);
                OnPropertyChanged("SerialAEnable");
            }
        }

        public String ConsoleRedirection
        {
            get
            {
                return this.GetBiosAttributeValue("vpConsoleRedirection");
            }
            set
            {
                this.SetBiosAttributeValue("vpConsoleRedirection", value);
                OnPropertyChanged("ConsoleRedirection");
            }
        }

        public String TerminalType
        {
            get
            {
                return this.GetBiosAttributeValue("vpTerminalType");
            }
            set
            {
                this.SetBiosAttributeValue("vpTerminalType", value);
                OnPropertyChanged("TerminalType");
            }
        }

        /// <summary>
        /// Stored in vpBaudRate; its choices come from the console redirection metadata in
        /// BitspersecondList.
        /// </summary>
        public String Bitspersecond
        {
            get
            {
                return this.GetBiosAttributeValue("vpBaudRate");
            }
            set
            {
                this.SetBiosAttributeValue("vpBaudRate", value);
                OnPropertyChanged("Bitspersecond");
            }
        }

        public String FlowControl
        {
            get
            {
                return this.GetBiosAttributeValue("vpFlowControl");
            }
            set
            {
                this.SetBiosAttributeValue("vpFlowControl", value);
                OnPropertyChanged("FlowControl");
            }
        }

        public String PuttyKeyPad
        {
            get
            {
                return this.GetBiosAttributeValue("vpPuttyKeyPad");
            }
            set
            {
                this.SetBiosAttributeValue("vpPuttyKeyPad", value);
                OnPropertyChanged("PuttyKeyPad");
            }
        }

        public String RedirectionAfterBIOSPOST
        {
            get
            {
                return this.GetBiosAttributeValue("vpRedirectionAfterPOST");
            }
            set
            {
                this.SetBiosAttributeValue("vpRedirectionAfterPOST", value);
                OnPropertyChanged("RedirectionAfterBIOSPOST");
            }
        }

        public String OutofBandMgmtPort
        {
            get
            {
                return this.GetBiosAttributeValue("vpOutOfBandMgmtPort");
            }
            set
            {
                this.SetBiosAttributeValue("vpOutOfBandMgmtPort", value);
                OnPropertyChanged("OutofBandMgmtPort");
            }
        }

        public String PCHSataMode
        {
            get
            {
                return this.GetBiosAttributeValue("vpSataModeSelect");
            }
            set
            {
                this.SetBiosAttributeValue("vpSataModeSelect", value);
                OnPropertyChanged("PCHSataMode");
            }
        }

        public String CDNSupport
        {
            get
            {
                return this.GetBiosAttributeValue("vpCDNSupport");
            }
            set
            {
                this.SetBiosAttributeValue("vpCDNSupport", value);
                OnPropertyChanged("CDNSupport");
            }
        }
        public String MemoryMappedIOAbove4GB
        {
            get
            {
                return this.GetBiosAttributeValue("vpMemoryMappedIOAbove4GB");
            }
            set
            {
                this.SetBiosAttributeValue("vpMemoryMappedIOAbove4GB", value);
                OnPropertyChanged("MemoryMappedIOAbove4GB");
            }
        }
        public String ASPMSupport
        {
            get
            {
                return this.GetBiosAttributeValue("vpASPMSupport");
            }
            set
            {
                this.SetBiosAttributeValue("vpASPMSupport", value);
                OnPropertyChanged("ASPMSupport");
            }
        }
        public String VGAPriority
        {
            get
            {
                return this.GetBiosAttributeValue("vpVgaPriority");
            }
            set
            {
                this.SetBiosAttributeValue("vpVgaPriority", value);
                OnPropertyChanged("VGAPriority");
            }
        }
        public String MMCFGBase
        {
            get
            {
                return this.GetBiosAttributeValue("vpMMCFGBase");
            }
            set
            {
                this.SetBiosAttributeValue("vpMMCFGBase", value);
                OnPropertyChanged("MMCFGBase");
            }
        }

        public String AllOnboardLOMPorts
        {
            get
            {
                return this.GetBiosAttributeValue("vpLOMPortsAllState");
            }
            set
            {
                this.SetBiosAttributeValue("vpLOMPortsAllState", value);
                OnPropertyChanged("AllOnboardLOMPorts");
            }
        }

        /// <summary>
        /// The LOM port option ROM properties map to the vpLOMPortNState attributes, and
        /// AllOnboardLOMPorts maps to vpLOMPortsAllState.
        /// </summary>
        public String LOMPort0OptionROM
        {
            get
            {
                return this.GetBiosAttributeValue("vpLOMPort0State");
            }
            set
            {
                this.SetBiosAttributeValue("vpLOMPort0State", value);
                OnPropertyChanged("LOMPort0OptionROM");
            }
        }

        public String LOMPort1OptionROM
        {
            get
            {
                return this.GetBiosAttributeValue("vpLOMPort1State");
            }
            set
            {
                this.SetBiosAttributeValue("vpLOMPort1State", value);
                OnPropertyChanged("LOMPort1OptionROM");
            }
        }
        public String LOMPort2OptionROM
        {
            get
            {
                return this.GetBiosAttributeValue("vpLOMPort2State");
            }
            set
            {
                this.SetBiosAttributeValue("vpLOMPort2State", value);
                OnPropertyChanged("LOMPort2OptionROM");
            }
        }
        public String LOMPort3OptionROM
        {
            get
            {
                return this.GetBiosAttributeValue("vpLOMPort3State");
            }
            set
            {
                this.SetBiosAttributeValue("vpLOMPort3State", value);
                OnPropertyChanged("LOMPort3OptionROM");
            }
        }

        public String OnboardGbitLOM
        {
            get
            {
                return this.GetBiosAttributeValue("vpOnboardGbitLOM");
            }
            set
            {
                this.SetBiosAttributeValue("vpOnboardGbitLOM", value);
                OnPropertyChanged("OnboardGbitLOM");
            }
        }

        public String Onboard10GbitLOM
        {
            get
            {
                return this.GetBiosAttributeValue("vpOnboard10GbitLOM");
            }
            set
            {
                this.SetBiosAttributeValue("vpOnboard10GbitLOM", value);
                OnPropertyChanged("Onboard10GbitLOM");
            }
        }

        public String Sriov
        {
            get
            {
                return this.GetBiosAttributeValue("vpSrIov");
            }
            set
            {
                this.SetBiosAttributeValue("vpSrIov", value);
                OnPropertyChanged("Sriov");
            }
        }

        public String IOHResourceAllocation
        {
            get
            {
                return this.GetBiosAttributeValue("vpIOHResource");
            }
            set
            {
                this.SetBiosAttributeValue("vpIOHResource", value);
                OnPropertyChanged("IOHResourceAllocation");
            }
        }

        /// <summary>
        /// Stored in vpPCIOptionROMs, the setting for all slots; the per-slot properties below each
        /// have their own vpSlotNState attribute.
        /// </summary>
        public String AllPCIeSlotsOptionROM
        {
            get
            {
                return this.GetBiosAttributeValue("vpPCIOptionROMs");
            }
            set
            {
                this.SetBiosAttributeValue("vpPCIOptionROMs", value);
                OnPropertyChanged("AllPCIeSlotsOptionROM");
            }
        }

        /// <summary>
        /// Slot properties map to vpSlotNState attributes. The constructor also presets slots 8 to
        /// 10 to platform-default, which takes effect only when the profile already has those
        /// attributes.
        /// </summary>
        public String PCIeSlot1OptionROM
        {
            get
            {
                return this.GetBiosAttributeValue("vpSlot1State");
            }
            set
            {
                this.SetBiosAttributeValue("vpSlot1State", value);
                OnPropertyChanged("PCIeSlot1OptionROM");
            }
        }
        public String PCIeMezzOptionROM
        {
            get
            {
                return this.GetBiosAttributeValue("vpSlotMezzState");
            }
            set
            {
                this.SetBiosAttributeValue("vpSlotMezzState", value);
                OnPropertyChanged("PCIeMezzOptionROM");
            }
        }
        public String PCIeSlotSASOptionROM
        {
            get
            {
                return this.GetBiosAttributeValue("vpSlotSASState");
            }
            set
            {
                this.SetBiosAttributeValue("vpSlotSASState", value);
                OnPropertyChanged("PCIeSlotSASOptionROM");
            }
        }
        public String PCIeSlot2OptionROM
        {
            get
            {
                return this.GetBiosAttributeValue("vpSlot2State");
            }
            set
            {
                this.SetBiosAttributeValue("vpSlot2State", value);
                OnPropertyChanged("PCIeSlot2OptionROM");
            }
        }

        public String PCIeSlot3OptionROM
        {
            get
            {
                return this.GetBiosAttributeValue("vpSlot3State");
            }
            set
            {
                this.SetBiosAttributeValue("vpSlot3State", value);
                OnPropertyChanged("PCIeSlot3OptionROM");
            }
        }

        public String PCIeSlot4OptionROM
        {
            get
            {
                return this.GetBiosAttributeValue("vpSlot4State");
            }
            set
            {
                this.SetBiosAttributeValue("vpSlot4State", value);
                OnPropertyChanged("PCIeSlot4OptionROM");
            }
        }

        public String PCIeSlot5OptionROM
        {
            get
            {
                return this.GetBiosAttributeValue("vpSlot5State");
            }
            set
            {
                this.SetBiosAttributeValue("vpSlot5State", value);
                OnPropertyChanged("PCIeSlot5OptionROM");
            }
        }
        public String PCIeSlot6OptionROM
        {
            get
            {
                return this.GetBiosAttributeValue("vpSlot6State");
            }
            set
            {
                this.SetBiosAttributeValue("vpSlot6State", value);
                OnPropertyChanged("PCIeSlot6OptionROM");
            }
        }
        public String PCIeSlot7OptionROM
        {
            get
            {
                return this.GetBiosAttributeValue("vpSlot7State");
            }
            set
            {
                this.SetBiosAttributeValue("vpSlot7State", value);
                OnPropertyChanged("PCIeSlot7OptionROM");
            }
        }
        public String PCIeSlot8OptionROM
        {
            get
            {
                return this.GetBiosAttributeValue("vpSlot8State");
            }
            set
            {
                this.SetBiosAttributeValue("vpSlot8State", value);
                OnPropertyChanged("PCIeSlot8OptionROM");
            }
        }
        public String PCIeSlot9OptionROM
        {
            get
            {
                return this.GetBiosAttributeValue("vpSlot9State");
            }
            set
            {
                this.SetBiosAttributeValue("vpSlot9State", value);
                OnPropertyChanged("PCIeSlot9OptionROM");
            }
        }
        public String PCIeSlot10OptionROM
        {
            get
            {
                return this.GetBiosAttributeValue("vpSlot10State");
            }
            set
            {
                this.SetBiosAttributeValue("vpSlot10State", value);
                OnPropertyChanged("PCIeSlot10OptionROM");
            }
        }

        public String PCIeSlot1LinkSpeed
        {
            get
            {
                return this.GetBiosAttributeValue("vpSlot1LinkSpeed");
            }
            set
            {
                this.SetBiosAttributeValue("vpSlot1LinkSpeed", value);
                OnPropertyChanged("PCIeSlot1LinkSpeed");
            }
        }

        public String PCIeSlot2LinkSpeed
        {
            get
            {
                return this.GetBiosAttributeValue("vpSlot2LinkSpeed");
            }
            set
            {
                this.SetBiosAttributeValue("vpSlot2LinkSpeed", value);
                OnPropertyChanged("PCIeSlot2LinkSpeed");
            }
        }
        public String PCIeSlot3LinkSpeed
        {
            get
            {
                return this.GetBiosAttributeValue("vpSlot3LinkSpeed");
            }
            set
            {
                this.SetBiosAttributeValue("vpSlot3LinkSpeed", value);
                OnPropertyChanged("PCIeSlot3LinkSpeed");
            }
        }
        public String PCIeSlot4LinkSpeed
        {
            get
            {
                return this.GetBiosAttributeValue("vpSlot4LinkSpeed");
            }
            set
            {
                this.SetBiosAttributeValue("vpSlot4LinkSpeed", value);
                OnPropertyChanged("PCIeSlot4LinkSpeed");
            }
        }
        public String PCIeSlot5LinkSpeed
        {
            get
            {
                return this.GetBiosAttributeValue("vpSlot5LinkSpeed");
            }
            set
            {
                this.SetBiosAttributeValue("vpSlot5LinkSpeed", value);
                OnPropertyChanged("PCIeSlot5LinkSpeed");
            }
        }
        public String PCIeSlot6LinkSpeed
        {
            get
            {
                return this.GetBiosAttributeValue("vpSlot6LinkSpeed");
            }
            set
            {
                this.SetBiosAttributeValue("vpSlot6LinkSpeed", value);
                OnPropertyChanged("PCIeSlot6LinkSpeed");
            }
        }
        public String PCIeSlot7LinkSpeed
        {
            get
            {
                return this.GetBiosAttributeValue("vpSlot7LinkSpeed");
            }
            set
            {
                this.SetBiosAttributeValue("vpSlot7LinkSpeed", value);
                OnPropertyChanged("PCIeSlot7LinkSpeed");
            }
        }
        public String PCIeSlot8LinkSpeed
        {
            get
            {
                return this.GetBiosAttributeValue("vpSlot8LinkSpeed");
            }
            set
            {
                this.SetBiosAttributeValue("vpSlot8LinkSpeed", value);
                OnPropertyChanged("PCIeSlot8LinkSpeed");
            }
        }
        public String PCIeSlot9LinkSpeed
        {
            get
            {
                return this.GetBiosAttributeValue("vpSlot9LinkSpeed");
            }
            set
            {
                this.SetBiosAttributeValue("vpSlot9LinkSpeed", value);
                OnPropertyChanged("PCIeSlot9LinkSpeed");
            }
        }
        public String PCIeSlot10LinkSpeed
        {
            get
            {
                return this.GetBiosAttributeValue("vpSlot10LinkSpeed");
            }
            set
            {
                this.SetBiosAttributeValue("vpSlot10LinkSpeed", value);
                OnPropertyChanged("PCIeSlot10LinkSpeed");
            }
        }

        public String AssertNMIonSERR
        {
            get
            {
                return this.GetBiosAttributeValue("vpAssertNMIOnSERR");
            }
            set
            {
                this.SetBiosAttributeValue("vpAssertNMIOnSERR", value);
                OnPropertyChanged("AssertNMIonSERR");
            }
        }

        public String AssertNMIonPERR
        {
            get
            {
                return this.GetBiosAttributeValue("vpAssertNMIOnPERR");
            }
            set
            {
                this.SetBiosAttributeValue("vpAssertNMIOnPERR", value);
                OnPropertyChanged("AssertNMIonPERR");
            }
        }

        /// <summary>
        /// Stored in vpFRB2Enable, with choices from the matching metadata in FRB2TimerList.
        /// </summary>
        public String FRB2Timer
        {
            get
            {
                return this.GetBiosAttributeValue("vpFRB2Enable");
            }
            set
            {
                this.SetBiosAttributeValue("vpFRB2Enable", value);
                OnPropertyChanged("FRB2Timer");
            }
        }

        public String OSWatchdogTimer
        {
            get
            {
                return this.GetBiosAttributeValue("vpOSBootWatchdogTimer");
            }
            set
            {
                this.SetBiosAttributeValue("vpOSBootWatchdogTimer", value);
                OnPropertyChanged("OSWatchdogTimer");
            }
        }

        public String OSWatchdogTimerTimeout
        {
            get
            {
                return this.GetBiosAttributeValue("vpOSBootWatchdogTimerTimeout");
            }
            set
            {
                this.SetBiosAttributeValue("vpOSBootWatchdogTimerTimeout", value);
                OnPropertyChanged("OSWatchdogTimerTimeout");
            }
        }

        public String OSWatchdogTimerPolicy
        {
            get
            {
                return this.GetBiosAttributeValue("vpOSBootWatchdogTimerPolicy");
            }
            set
            {
                this.SetBiosAttributeValue("vpOSBootWatchdogTimerPolicy", value);
                OnPropertyChanged("OSWatchdogTimerPolicy");
            }
        }

        public String LegacyOSRedirection
        {
            get
            {
                return this.GetBiosAttributeValue("vpLegacyOSRedirection");
            }
            set
            {
                this.SetBiosAttributeValue("vpLegacyOSRedirection", value);
                OnPropertyChanged("LegacyOSRedirection ");
            }
        }

        public String BootOrderRules
        {
            get
            {
                return this.GetBiosAttributeValue("vpUCSMBootOrderRule");
            }
            set
            {
                this.SetBiosAttributeValue("vpUCSMBootOrderRule", value);
                OnPropertyChanged("BootOrderRules");
            }
        }


        #endregion

        #region List of Possible Values

        /// <summary>
        /// Each list property below turns a metadata value set into a fresh collection through
        /// GetPossibleValues. Every read therefore returns a new collection without the
        /// platform-recommended choice.
        /// </summary>
        public ObservableCollection<string> TPMSupportList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfTPMSupport.VpTPMSupportMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> POSTErrorPauseList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfPOSTErrorPause.VpPOSTErrorPauseMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> BootOptionRetryList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfBootOptionRetry.VpBootOptionRetryMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> QPILinkFrequencyList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfQPIConfig.VpQPILinkFrequencyMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> OnboardSCUStorageSupportList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfOnboardStorage.VpOnboardSCUStorageSupportMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> OnboardSCUStorageSWStackList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfOnboardStorageSWStack.VpOnboardSCUStorageSWStackMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> LegacyUSBSupportList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfLegacyUSBSupport.VpLegacyUSBSupportMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> Port6064EmulationList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfUSBEmulation.VpUSBEmul6064Meta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> AllUSBDevicesList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfUSBPortsConfig.VpAllUsbDevicesMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> USBPortRearList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfUSBPortsConfig.VpUsbPortRearMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> USBPortFrontList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfUSBPortsConfig.VpUsbPortFrontMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> USBPortInternalList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfUSBPortsConfig.VpUsbPortInternalMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> USBPortKVMList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfUSBPortsConfig.VpUsbPortKVMMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> USBPortVMediaList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfUSBPortsConfig.VpUsbPortVMediaMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> USBPortSDCardList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfUSBPortsConfig.VpUsbPortSDCardMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> PchUsb30ModeList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfPchUsb30Mode.VpPchUsb30ModeMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> MakeDeviceNonBootableList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfUSBBootConfig.VpMakeDeviceNonBootableMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> IntelHyperThreadingTechnologyList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfIntelHyperThreadingTech.VpIntelHyperThreadingTechMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> NumberofEnabledCoresList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfCoreMultiProcessing.VpCoreMultiProcessingMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> ExecuteDisableList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfExecuteDisableBit.VpExecuteDisableBitMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> IntelVTList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfIntelVirtualizationTechnology.VpIntelVirtualizationTechnologyMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> IntelVTdList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfIntelVTForDirectedIO.VpIntelVTForDirectedIOMeta.Restriction.ValueSet);
            }
        }
        public ObservableCollection<string> IntelVTdCoherencySupportList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfIntelVTForDirectedIO.VpIntelVTDCoherencySupportMeta.Restriction.ValueSet);
            }
        }
        public ObservableCollection<string> IntelVTdATSSupportList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfIntelVTForDirectedIO.VpIntelVTDATSSupportMeta.Restriction.ValueSet);
            }
        }
        public ObservableCollection<string> IntelVTdInterruptRemappingList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfIntelVTForDirectedIO.VpIntelVTDInterruptRemappingMeta.Restriction.ValueSet);
            }
        }
        public ObservableCollection<string> IntelVTdPassThroughDMAList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfIntelVTForDirectedIO.VpIntelVTDPassThroughDMASupportMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> AdjacentCacheLinePrefetcherList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfAdjacentCacheLinePrefetch.VpAdjacentCacheLinePrefetchMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> DCUStreamerPrefetchList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfDCUPrefetch.VpStreamerPrefetchMeta.Restriction.ValueSet);
            }
        }
        public ObservableCollection<string> PowerTechnologyList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfCPUPowerManagement.VpCPUPowerManagementMeta.Restriction.ValueSet);
            }
        }
        public ObservableCollection<string> DCUIPPrefetcherList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfDCUPrefetch.VpIPPrefetchMeta.Restriction.ValueSet);
            }
        }
        public ObservableCollection<string> DirectCacheAccessSupportList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfDirectCacheAccess.VpDirectCacheAccessMeta.Restriction.ValueSet);
            }
        }
        public ObservableCollection<string> EnhancedIntelSpeedstepTechnologyList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfEnhancedIntelSpeedStepTech.VpEnhancedIntelSpeedStepTechMeta.Restriction.ValueSet);
            }
        }
        public ObservableCollection<string> IntelTurboBoostTechnologyList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfIntelTurboBoostTech.VpIntelTurboBoostTechMeta.Restriction.ValueSet);
            }
        }
        public ObservableCollection<string> ProcessorPowerStateC6List
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfProcessorC6Report.VpProcessorC6ReportMeta.Restriction.ValueSet);
            }
        }
        public ObservableCollection<string> ProcessorPowerStateC1EnhancedList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfProcessorC1E.VpProcessorC1EMeta.Restriction.ValueSet);
            }
        }
        public ObservableCollection<string> FrequencyFloorOverrideList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfCPUFrequencyFloor.VpCPUFrequencyFloorMeta.Restriction.ValueSet);
            }
        }
        public ObservableCollection<string> PSTATECoordinationList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfPStateCoordType.VpPStateCoordTypeMeta.Restriction.ValueSet);
            }
        }
        public ObservableCollection<string> EnergyPerformanceList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfCPUEnergyPerformance.VpCPUEnergyPerformanceMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> CPUPerformanceList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfCPUPerformance.VpCPUPerformanceMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> HardwarePrefetcherList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfHardwarePrefetch.VpHardwarePrefetchMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> ProcessorC3ReportList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfProcessorC3Report.VpProcessorC3ReportMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> PackageCStateList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfPackageCStateLimit.VpPackageCStateLimitMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> ProcessorCStateList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfProcessorCState.VpProcessorCStateMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> SelectMemoryRASList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfSelectMemoryRASConfiguration.VpSelectMemoryRASConfigurationMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> DRAMClockThrottlingList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfDRAMClockThrottling.VpDRAMClockThrottlingMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> NUMAList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfNUMAOptimized.VpNUMAOptimizedMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> LowVoltageDDRModeList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfLvDIMMSupport.VpLvDDRModeMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> DRAMRefreshrateList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfDramRefreshRate.VpDramRefreshRateMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> ChannelInterleavingList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfMemoryInterleave.VpChannelInterLeaveMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> RankInterleavingList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfMemoryInterleave.VpRankInterLeaveMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> PatrolScrubList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfPatrolScrub.VpPatrolScrubMeta.Restriction.ValueSet);
            }
        }

        /// <summary>
        /// Built here instead of from metadata. The loop adds 5 through 23, because the bound 24 is
        /// excluded, which is 19 values. platform-default is appended last, giving 20 choices in
        /// all.
        /// </summary>
        public ObservableCollection<string> PatrolScrubIntervalList
        {
            get
            {
                List<string> patrolScrubIntL=new List<string>();
                for (int i = 5; i < 24; i++)
                {
                    patrolScrubIntL.Add(i.ToString());
                }
                patrolScrubIntL.Add("platform-default");
                return new ObservableCollection<string>(patrolScrubIntL);
            }
        }

        public ObservableCollection<string> CKELowPolicyList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfCkeLowPolicy.VpCkeLowPolicyMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> DemandScrubList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfDemandScrub.VpDemandScrubMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> AltitudeList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfAltitude.VpAltitudeMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> SparingModeList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfSparingMode.VpSparingModeMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> MirroringModeList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfMirroringMode.VpMirroringModeMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> SerialAEnableList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfSerialPortAEnable.VpSerialPortAEnableMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> ConsoleRedirectionList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfConsoleRedirection.VpConsoleRedirectionMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> TerminalTypeList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfConsoleRedirection.VpTerminalTypeMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> BitspersecondList
        {

            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfConsoleRedirection.VpBaudRateMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> FlowControlList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfConsoleRedirection.VpFlowControlMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> PuttyKeyPadList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfConsoleRedirection.VpPuttyKeyPadMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> RedirectionAfterBIOSPOSTList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfConsoleRedirection.VpRedirectionAfterPOSTMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> OutofBandMgmtPortList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfOutOfBandMgmtPort.VpOutOfBandMgmtPortMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> MemoryMappedIOAbove4GBList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfMemoryMappedIOAbove4GB.VpMemoryMappedIOAbove4GBMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> ASPMSupportList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfASPMSupport.VpASPMSupportMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> VGAPriorityList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfVgaPriority.VpVgaPriorityMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> MMCFGBaseList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfMMCFGBase.VpMMCFGBaseMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> AllOnboardLOMPortsList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfLOMPortOptionROM.VpLOMPortsAllStateMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> LOMPort0OptionROMList
        {

            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfLOMPortOptionROM.VpLOMPort0StateMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> LOMPort1OptionROMList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfLOMPortOptionROM.VpLOMPort1StateMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> LOMPort2OptionROMList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfLOMPortOptionROM.VpLOMPort2StateMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> LOMPort3OptionROMList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfLOMPortOptionROM.VpLOMPort3StateMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> OnboardGbitLOMList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfOnboardNIC.VpOnboardGbitLOMMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> Onboard10GbitLOMList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfOnboardNIC.VpOnboard10GbitLOMMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> SriovList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfSrIov.VpSrIovMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> IOHResourceAllocationList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfIOHResource.VpIOHResourceMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> AllPCIeSlotsOptionROMList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfPCIOptionROMs.VpPCIOptionROMsMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> PCIeSlot1OptionROMList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfPCISlotOptionROMEnable.VpSlot1StateMeta.Restriction.ValueSet);
            }
        }
        public ObservableCollection<string> PCIeMezzOptionROMList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfPCISlotOptionROMEnable.VpSlotMezzStateMeta.Restriction.ValueSet);
            }
        }
        public ObservableCollection<string> PCIeSlotSASOptionROMList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfPCISlotOptionROMEnable.VpSlotSASStateMeta.Restriction.ValueSet);
            }
        }
        public ObservableCollection<string> PCIeSlot2OptionROMList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfPCISlotOptionROMEnable.VpSlot2StateMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> PCIeSlot3OptionROMList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfPCISlotOptionROMEnable.VpSlot3StateMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> PCIeSlot4OptionROMList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfPCISlotOptionROMEnable.VpSlot4StateMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> PCIeSlot5OptionROMList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfPCISlotOptionROMEnable.VpSlot5StateMeta.Restriction.ValueSet);
            }
        }
        public ObservableCollection<string> PCIeSlot6OptionROMList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfPCISlotOptionROMEnable.VpSlot6StateMeta.Restriction.ValueSet);
            }
        }
        public ObservableCollection<string> PCIeSlot7OptionROMList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfPCISlotOptionROMEnable.VpSlot7StateMeta.Restriction.ValueSet);
            }
        }
        public ObservableCollection<string> PCIeSlot8OptionROMList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfPCISlotOptionROMEnable.VpSlot8StateMeta.Restriction.ValueSet);
            }
        }
        public ObservableCollection<string> PCIeSlot9OptionROMList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfPCISlotOptionROMEnable.VpSlot9StateMeta.Restriction.ValueSet);
            }
        }
        public ObservableCollection<string> PCIeSlot10OptionROMList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfPCISlotOptionROMEnable.VpSlot10StateMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> PCIeSlot1LinkSpeedList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfPCISlotOptionROMEnable.VpSlot1LinkSpeedMeta.Restriction.ValueSet);
            }
        }
        public ObservableCollection<string> PCIeSlot2LinkSpeedList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfPCISlotOptionROMEnable.VpSlot2LinkSpeedMeta.Restriction.ValueSet);
            }
        }
        public ObservableCollection<string> PCIeSlot3LinkSpeedList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfPCISlotOptionROMEnable.VpSlot3LinkSpeedMeta.Restriction.ValueSet);
            }
        }
        public ObservableCollection<string> PCIeSlot4LinkSpeedList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfPCISlotOptionROMEnable.VpSlot4LinkSpeedMeta.Restriction.ValueSet);
            }
        }
        public ObservableCollection<string> PCIeSlot5LinkSpeedList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfPCISlotOptionROMEnable.VpSlot5LinkSpeedMeta.Restriction.ValueSet);
            }
        }
        public ObservableCollection<string> PCIeSlot6LinkSpeedList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfPCISlotOptionROMEnable.VpSlot6LinkSpeedMeta.Restriction.ValueSet);
            }
        }
        public ObservableCollection<string> PCIeSlot7LinkSpeedList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfPCISlotOptionROMEnable.VpSlot7LinkSpeedMeta.Restriction.ValueSet);
            }
        }
        public ObservableCollection<string> PCIeSlot8LinkSpeedList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfPCISlotOptionROMEnable.VpSlot8LinkSpeedMeta.Restriction.ValueSet);
            }
        }
        public ObservableCollection<string> PCIeSlot9LinkSpeedList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfPCISlotOptionROMEnable.VpSlot9LinkSpeedMeta.Restriction.ValueSet);
            }
        }
        public ObservableCollection<string> PCIeSlot10LinkSpeedList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfPCISlotOptionROMEnable.VpSlot10LinkSpeedMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> AssertNMIonSERRList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfAssertNMIOnSERR.VpAssertNMIOnSERRMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> AssertNMIonPERRList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfAssertNMIOnPERR.VpAssertNMIOnPERRMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> FRB2TimerList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfFRB2Enable.VpFRB2EnableMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> OSWatchdogTimerList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfOSBootWatchdogTimer.VpOSBootWatchdogTimerMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> OSWatchdogTimerTimeoutList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfOSBootWatchdogTimerTimeout.VpOSBootWatchdogTimerTimeoutMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> OSWatchdogTimerPolicyList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfOSBootWatchdogTimerPolicy.VpOSBootWatchdogTimerPolicyMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> LegacyOSRedirectionList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfConsoleRedirection.VpLegacyOSRedirectionMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> BootOrderRulesList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfUCSMBootOrderRuleControl.VpUCSMBootOrderRuleMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> PCHSataModeList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfSataModeSelect.VpSataModeSelectMeta.Restriction.ValueSet);
            }
        }
        public ObservableCollection<string> CDNSupportList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfCDNSupport.VpCDNSupportMeta.Restriction.ValueSet);
            }
        }

        public ObservableCollection<string> ExtendedAPICList
        {
            get
            {
                return this.GetPossibleValues(Calranex.Imc.BiosVfExtendedAPIC.VpExtendedAPICMeta.Restriction.ValueSet);
            }
        }

        /// <summary>
        /// Copies the read-only value set into a new collection, so removing an entry leaves the
        /// metadata untouched.
        /// </summary>
        private ObservableCollection<string> GetPossibleValues(ReadOnlyCollection<string> readOnlyCollection)
        {
            ObservableCollection<string> possibleValues = new ObservableCollection<string>(readOnlyCollection);
            // Remove takes out only the first entry equal to the platform-recommended resource
            // text. A set without that text is returned unchanged.
            if (possibleValues.Contains(Resources.PlatformRecommended))
            {
                possibleValues.Remove(Resources.PlatformRecommended);
            }
            return possibleValues;

        }

        #endregion

        #region Generic Methods

        /// <summary>
        /// It sets the attribute value
        /// </summary>
        /// <param name="attributeName"></param>
        /// <param name="attributeValue"></param>
        private void SetBiosAttributeValue(string attributeName, string attributeValue)
        {
            // Writes a value into an existing attribute and never creates one. Errors, including a
            // null ProfileXml, are logged and the value is dropped.
            try
            {
                // The pattern //@name matches the named attribute on any element, and
                // SelectSingleNode returns the first match in document order. The name must
                // therefore be unique in the profile for the right setting to change.
                string xpath = string.Format("//@{0}", attributeName);
                XmlNode propertyAttribute = this.ProfileXml.SelectSingleNode(xpath);
                if (propertyAttribute != null)
                {
                    propertyAttribute.Value = attributeValue;
                }
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Unable to get attribute value", ex);
            }
        }

        /// <summary>
        /// Adds a missing setting attribute to the profile, using the template to find which
        /// element owns it. The first element of that name in the profile receives the attribute.
        /// If the profile lacks that element, a new one is built under biosSettings. Nothing
        /// happens when the template lacks the attribute, and errors are logged.
        /// </summary>
        private void CreateAttribute(string attributeName, string attributeValue)
        {
            try
            {
                string xpath = string.Format("//@{0}", attributeName);
                XmlNode propertyAttribute = this.DefaultProfileXml.SelectSingleNode(xpath);
                if (propertyAttribute != null)
                {
                    XmlElement element = (propertyAttribute as XmlAttribute).OwnerElement;
                    if (element != null)
                    {
                        // The lookup by element name finds the first element of that name anywhere
                        // in the profile. The new attribute is created by the profile document so
                        // that it can be attached there.
                        XmlNode biosSettingsNode = this.ProfileXml.SelectSingleNode("//" + element.Name);
                        XmlAttribute newAttr = this.ProfileXml.CreateAttribute(attributeName);
                        newAttr.Value = attributeValue;
                        if ((biosSettingsNode) != null)
                        {
                            biosSettingsNode.Attributes.Append(newAttr);
                        }
                        else
                        {
                            // Fallback when the owning element is missing. Only dn and status are
                            // copied from the template element, so the element's other settings
                            // are added later, one at a time, as they are read. If biosSettings is
                            // also absent, nothing is added.
                            XmlNode dir = this.ProfileXml.SelectSingleNode("//biosSettings");
                            if (dir != null)
                            {
                                XmlNode newNode = this.ProfileXml.CreateNode(XmlNodeType.Element, element.Name, string.Empty);

                                XmlAttribute dn = this.ProfileXml.CreateAttribute("dn");
                                dn.Value = element.Attributes["dn"].Value;
                                newNode.Attributes.Append(dn);

                                XmlAttribute status = this.ProfileXml.CreateAttribute("status");
                                status.Value = element.Attributes["status"].Value;
                                newNode.Attributes.Append(status);

                                newNode.Attributes.Append(newAttr);

                                dir.AppendChild(newNode);

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Unable to create attribute", ex);
            }
        }

        /// <summary>
        /// Gets the attribute value; a missing attribute is created with the platform default.
        /// </summary>
        /// <param name="attributeName"></param>
        private string GetBiosAttributeValue(string attributeName)
        {
            // Returns the value of the named attribute from the profile. A missing, empty or
            // unreadable value always ends as platform-default.
            string result = string.Empty;
            try
            {
                string xpath = string.Format("//@{0}", attributeName);
                XmlNode propertyAttribute = this.ProfileXml.SelectSingleNode(xpath);
                if (propertyAttribute != null)
                {
                    result = propertyAttribute.Value;
                }
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Unable to get attribute value", ex);
            }

            // The attribute is created through CreateAttribute, and platform-default is returned
            // even when that call adds nothing, for example when the template has no such
            // attribute.
            if (string.IsNullOrEmpty(result))
            {
                CreateAttribute(attributeName, "platform-default");
                result = "platform-default";
            }

            return result;
        }

        #endregion

        #region Commands

        /// <summary>
        /// The fixed-list commands are created on first read and cached, each with true as its
        /// second argument. Their actions check only that something is selected.
        /// </summary>
        public ICommand AddCommand
        {
            get
            {
                if (this._addCommand == null)
                {
                    this._addCommand = new CustomCommand(() => { this.AddDevice(); }, true);
                }

                return this._addCommand;
            }
        }

        public ICommand RemoveCommand
        {
            get
            {
                if (this._removeCommand == null)
                {
                    this._removeCommand = new CustomCommand(() => { this.RemoveDevice(); }, true);
                }

                return this._removeCommand;
            }
        }

        public ICommand MoveUpCommand
        {
            get
            {
                if (this._moveUpCommand == null)
                {
                    this._moveUpCommand = new CustomCommand(() => { this.ReOrderDevice(true); }, true);
                }

                return this._moveUpCommand;
            }
        }

        public ICommand MoveDownCommand
        {
            get
            {
                if (this._moveDownCommand == null)
                {
                    this._moveDownCommand = new CustomCommand(() => { this.ReOrderDevice(false); }, true);
                }

                return this._moveDownCommand;
            }
        }

        /// <summary>
        /// Swaps the selected device with its neighbour in BootOrderList and in the XML. The caller
        /// must not move the first item up or the last item down; SelectedBootOrderDevice clears
        /// the matching enable flag for those positions.
        /// </summary>
        private void ReOrderDevice(bool moveUp)
        {
            if (this.SelectedBootOrderDevice != null)
            {
                int targetIndex = this.BootOrderList.IndexOf(this.SelectedBootOrderDevice);
                if (targetIndex >= 0)
                {
                    BootOrderDetails swap;

                    if (moveUp)
                    {
                        swap = this.BootOrderList[targetIndex - 1];
                        // Order becomes the new zero-based index before the XML is written.
                        // Example: in the list HDD, PXE, EFI with PXE selected, PXE gets Order 0
                        // and HDD Order 1, so their XML order attributes become 1 and 2.
                        this.SelectedBootOrderDevice.Order = targetIndex - 1;
                        swap.Order = targetIndex;

                        this.UpdateOrderInBootOrderNode(this.SelectedBootOrderDevice);
                        this.UpdateOrderInBootOrderNode(swap);

                        this.BootOrderList[targetIndex - 1] = this.SelectedBootOrderDevice;
                        this.BootOrderList[targetIndex] = swap;
                        // Re-selecting the moved item runs the SelectedBootOrderDevice setter,
                        // which recomputes the move flags for the new index. After the example
                        // above, PXE sits at index 0 and moving up is disabled.
                        this.SelectedBootOrderDevice = this.BootOrderList[targetIndex - 1];
                    }
                    else
                    {
                        swap = this.BootOrderList[targetIndex + 1];
                        this.SelectedBootOrderDevice.Order = targetIndex + 1;
                        swap.Order = targetIndex;

                        this.UpdateOrderInBootOrderNode(this.SelectedBootOrderDevice);
                        this.UpdateOrderInBootOrderNode(swap);

                        this.BootOrderList[targetIndex + 1] = this.SelectedBootOrderDevice;
                        this.BootOrderList[targetIndex] = swap;
                        this.SelectedBootOrderDevice = this.BootOrderList[targetIndex + 1];
                    }
                }
            }
        }

        /// <summary>
        /// Writes Order + 1 into the device's XML order attribute, turning the zero-based list
        /// position into the one-based XML value. The element is found by name and rn and is
        /// expected to be present, which CorrectBootOrderNode normally arranges.
        /// </summary>
        private void UpdateOrderInBootOrderNode(BootOrderDetails bootDevice)
        {
            string xpath = string.Format("//{0}[@rn='{1}']", bootDevice.DeviceName, bootDevice.DeviceRN);
            XmlNode deviceNode = this.BootOrderNode.SelectSingleNode(xpath);
            deviceNode.Attributes["order"].Value = (bootDevice.Order + 1).ToString();
        }

        private void RemoveDevice()
        {
            if (this.SelectedBootOrderDevice != null)
            {
                // A copy, not the boot-list instance, goes back to the available list. It has
                // status deleted and Order 4, so its XML order is written as 5 below.
                BootOrderDetails removedDevice = new BootOrderDetails()
                {
                    DeviceName = this.SelectedBootOrderDevice.DeviceName,
                    DeviceRN = this.SelectedBootOrderDevice.DeviceRN,
                    DisplayText = this.SelectedBootOrderDevice.DisplayText,
                    Image = this.SelectedBootOrderDevice.Image,
                    Order = 4,
                    Status = "deleted"
                };

                this.DeviceList.Add(removedDevice);
                this.BootOrderList.Remove(this.SelectedBootOrderDevice);

                this.UpdateOrderInBootOrderNode(removedDevice);
                this.UpdateStatusInBootOrderNode(removedDevice);

                // Renumbers the devices still in use so their orders stay contiguous. Example:
                // removing PXE from HDD, PXE, EFI leaves HDD at order 1 and EFI at order 2 in the
                // XML, while PXE keeps order 5 with status deleted.
                this.UpdateDeviceOrder();
            }
        }

        /// <summary>
        /// Sets each device's Order to its list index and writes index + 1 to its XML element, so
        /// the remaining devices read 1, 2, 3 and so on in list order.
        /// </summary>
        private void UpdateDeviceOrder()
        {
            int index = 0;
            foreach (BootOrderDetails device in this.BootOrderList)
            {
                device.Order = index;
                this.UpdateOrderInBootOrderNode(device);
                index = index + 1;
            }
        }

        /// <summary>
        /// Moves the selected available device to the end of the boot list. The added copy has an
        /// empty status because BootOrderList treats every status other than deleted as in use.
        /// Example: with two devices already listed, the new one gets Order 2 and XML order 3.
        /// </summary>
        private void AddDevice()
        {
            if (this.SelectedDevice != null)
            {
                BootOrderDetails addedDevice = new BootOrderDetails()
                {
                    DeviceName = this.SelectedDevice.DeviceName,
                    DeviceRN = this.SelectedDevice.DeviceRN,
                    DisplayText = this.SelectedDevice.DisplayText,
                    Image = this.SelectedDevice.Image,
                    Order = this.SelectedDevice.Order,
                    Status = string.Empty
                };

                this.DeviceList.Remove(this.SelectedDevice);
                // Both branches give BootOrderList.Count, so the new device always goes last.
                if (this.BootOrderList.Count > 0)
                {
                    addedDevice.Order = this.BootOrderList.Count;
                }
                else
                {
                    addedDevice.Order = 0;
                }
                this.BootOrderList.Add(addedDevice);
                // Selecting the added device updates the remove and move flags; as the last item
                // it cannot move down.
                this.SelectedBootOrderDevice = addedDevice;
                this.UpdateStatusInBootOrderNode(addedDevice);
                this.UpdateOrderInBootOrderNode(addedDevice);
            }
        }

        /// <summary>
        /// Copies Status into the XML status attribute of the matching element. Errors, such as a
        /// missing element, are logged and leave the status as it was.
        /// </summary>
        private void UpdateStatusInBootOrderNode(BootOrderDetails bootDevice)
        {
            try
            {
                string xpath = string.Format("//{0}[@rn='{1}']", bootDevice.DeviceName, bootDevice.DeviceRN);
                XmlNode deviceNode = BootOrderNode.SelectSingleNode(xpath);
                deviceNode.Attributes["status"].Value = bootDevice.Status;
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Error while updating status in boot order node ", ex);
            }
        }


        #endregion

        #region Boot order management

        /// <summary>
        /// Each enable flag raises its change notification on every set, even when the value is
        /// unchanged.
        /// </summary>
        public bool IsAddEnabled
        {
            get
            {
                return this._isAddEnabled;
            }
            set
            {
                this._isAddEnabled = value;
                OnPropertyChanged("IsAddEnabled");
            }
        }

        public bool IsRemoveEnabled
        {
            get
            {
                return this._isRemoveEnabled;
            }
            set
            {
                this._isRemoveEnabled = value;
                OnPropertyChanged("IsRemoveEnabled");
            }
        }

        public bool IsMoveUpEnabled
        {
            get
            {
                return this._isMoveUpEnabled;
            }
            set
            {
                this._isMoveUpEnabled = value;
                OnPropertyChanged("IsMoveUpEnabled");
            }
        }

        public bool IsMoveDownEnabled
        {
            get
            {
                return this._isMoveDownEnabled;
            }
            set
            {
                this._isMoveDownEnabled = value;
                OnPropertyChanged("IsMoveDownEnabled");
            }
        }

        /// <summary>
        /// Available devices. On first read this holds all five templates when the boot list is
        /// null or empty; otherwise it holds every template whose rn is not in BootOrderList.
        /// Reading it loads BootOrderList first. Later adds and removes change this cached
        /// collection directly.
        /// </summary>
        public ObservableCollection<BootOrderDetails> DeviceList
        {
            get
            {
                if (this._deviceList == null)
                {
                    this._deviceList = new ObservableCollection<BootOrderDetails>();
                    if (this.BootOrderList == null || this.BootOrderList.Count == 0)
                    {
                        this._deviceList = new ObservableCollection<BootOrderDetails>(this.DeviceMapping.Values);
                    }
                    else
                    {
                        foreach (var item in this.DeviceMapping)
                        {
                            if (
                                this.BootOrderList.FirstOrDefault(
                                    x => x.DeviceRN == item.Key)==null
                                )
                            {
                                this._deviceList.Add(item.Value);
                            }
                        }
                    }
                }

                return this._deviceList;
            }
        }

        /// <summary>
        /// Builds the in-use list once from lsbootDef. Returns null while BootOrderNode is null and
        /// tries again on the next read.
        /// </summary>
        public ObservableCollection<BootOrderDetails> BootOrderList
        {
            get
            {
                if (this._bootOrderList == null && this.BootOrderNode!=null)
                {
                    List<BootOrderDetails> deviceList = new List<BootOrderDetails>();
                    foreach (XmlNode node in this.BootOrderNode.ChildNodes)
                    {
                        string status = node.Attributes["status"].Value;
                        // Elements whose status is deleted, compared ignoring case, are skipped,
                        // as are rn values that DeviceMapping does not know.
                        if (string.Compare(status, "deleted", true) != 0)
                        {
                            string deviceRN = node.Attributes["rn"].Value;
                            if (this.DeviceMapping.ContainsKey(deviceRN))
                            {
                                // The list holds the shared template instance itself, not a copy,
                                // so setting Order and Status here also changes the entry in
                                // DeviceMapping.
                                BootOrderDetails item = this.DeviceMapping[deviceRN];
                                int tempOrder;
                                int.TryParse(node.Attributes["order"].Value, out tempOrder);
                                // The XML order is one-based and stored as Order - 1. A value that
                                // does not parse becomes 0, so its Order is -1 and that device
                                // sorts first.
                                item.Order = tempOrder-1;
                                item.Status = status;
                                deviceList.Add(item);
                            }
                        }
                    }

                    // Sorting by the zero-based Order puts XML order 1 first, then 2 and so on.
                    // Equal orders keep their document order because OrderBy is stable.
                    this._bootOrderList = new ObservableCollection<BootOrderDetails>(deviceList.OrderBy(x => x.Order).ToList());
                }

                return this._bootOrderList;
            }
        }

        /// <summary>
        /// Setting a non-null device enables Remove and derives the move flags from its index.
        /// Example: in a list of three, index 0 gives up off and down on; index 2 gives up on and
        /// down off. A device not in the list leaves the move flags unchanged, and null turns all
        /// three flags off.
        /// </summary>
        public BootOrderDetails SelectedBootOrderDevice
        {
            get
            {
                return this._selectedBootOrderDevice;
            }
            set
            {
                this._selectedBootOrderDevice = value;
                OnPropertyChanged("SelectedBootOrderDevice");

                if (value != null)
                {
                    this.IsRemoveEnabled = true;

                    int index = this.BootOrderList.IndexOf(value);
                    if (index >= 0)
                    {
                        this.IsMoveUpEnabled = index >= 1;
                        this.IsMoveDownEnabled = index < this.BootOrderList.Count - 1;
                    }
                }
                else
                {
                    this.IsRemoveEnabled = false;
                    this.IsMoveUpEnabled = false;
                    this.IsMoveDownEnabled = false;
                }
            }
        }

        /// <summary>
        /// Add is enabled exactly when an available device is selected.
        /// </summary>
        public BootOrderDetails SelectedDevice
        {
            get
            {
                return this._selectedDevice;
            }
            set
            {
                this._selectedDevice = value;
                OnPropertyChanged("SelectedDevice");

                this.IsAddEnabled = (value != null);
            }
        }

        /// <summary>
        /// Returns the result of the most recent indexer call, whichever column it checked.
        /// </summary>
        public string Error
        {
            get { return validationResult; }
        }

        /// <summary>
        /// This method use to validate the profile detail.
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public string this[string columnName]
        {
            get
            {
                // The result is reset for every column, including columns not handled below.
                // Validating another column therefore clears a ProfileName error from Error and
                // ErrorMessage.
                validationResult = string.Empty;
                switch (columnName)
                {
                    case "ProfileName":
                        if (string.IsNullOrWhiteSpace(this.ProfileName))
                        {
                            validationResult = "Enter a valid BIOS Configuration profile name";
                        }
                        else if (this.BiosProfileNameList.Contains(ProfileName))
                        {
                            // The trimmed ProfileName is checked against the other profiles' names
                            // with ordinary string equality, so names that differ only in case are
                            // not duplicates.
                            validationResult = string.Format(Resources.ProfileAlreadyExists, ProfileName);
                        }
                        break;
                }
                return validationResult;
            }
        }

        #endregion

        #region  Precision Boot Order

        /// <summary>
        /// Reads the boot mode from the configuredBootMode attribute of the lsbootDevPrecision
        /// element. None counts as legacy and, as a side effect of reading, is rewritten to Legacy
        /// in the XML. Legacy returns true; any other value returns false.
        /// </summary>
        public Boolean IsLegacyBootMode
        {
            get
            {
                if (PrecisionBootOrderNode.Attributes["configuredBootMode"].Value.Equals("None"))
                {
                    PrecisionBootOrderNode.Attributes["configuredBootMode"].Value = "Legacy";
                    return true;
                }
                else if (PrecisionBootOrderNode.Attributes["configuredBootMode"].Value.Equals("Legacy"))
                {
                    return true;
                }
                return false;
            }
            // Setting true turns secure boot off and writes Legacy. Setting false changes nothing
            // in the XML; switching away from legacy happens through the IsUefiBootMode setter.
            set
            {
                _isLegacyBootMode = value;
                if (_isLegacyBootMode)
                {
                    IsUefiSecureBoot = false;
                    PrecisionBootOrderNode.Attributes["configuredBootMode"].Value = "Legacy";
                }
                OnPropertyChanged("IsLegacyBootMode");
            }
        }

        /// <summary>
        /// True only when configuredBootMode is exactly Uefi.
        /// </summary>
        public Boolean IsUefiBootMode
        {
            get
            {
                if (PrecisionBootOrderNode.Attributes["configuredBootMode"].Value.Equals("Uefi"))
                {
                    return true;
                }
                return false;
            }
            // Only a true value writes Uefi. A false value is stored and notified but leaves the
            // XML alone, so when the legacy and UEFI flags are set in either order, the one set to
            // true decides the attribute.
            set
            {
                _isUefiBootMode = value;
                if (_isUefiBootMode)
                {
                    PrecisionBootOrderNode.Attributes["configuredBootMode"].Value = "Uefi";
                }
                OnPropertyChanged("IsUefiBootMode");
            }
        }

        /// <summary>
        /// Works on the first lsbootBootSecurity element, where secureBoot means on only when it is
        /// enable. Without that element the getter returns false and the setter only raises the
        /// notification; with it, the setter writes enable or disable.
        /// </summary>
        public Boolean IsUefiSecureBoot
        {
            get
            {
                var node = ProfileXml.SelectSingleNode("//lsbootBootSecurity");
                if (node != null)
                {
                    return node.Attributes["secureBoot"].Value.Equals("enable") ? true : false;
                }
                return false;
            }
            set
            {
                _isUefiSecureBoot = value;
                var node = ProfileXml.SelectSingleNode("//lsbootBootSecurity");
                if (node != null)
                {
                    node.Attributes["secureBoot"].Value = value ? "enable" : "disable";
                }
                OnPropertyChanged("IsUefiSecureBoot");
            }
        }

        /// <summary>
        /// Sets precision mode from the configuredBootMode attribute of the BootMode element:
        /// Legacy turns it off and any other value turns it on. Any failure, such as a missing
        /// BootMode element, is swallowed without logging, and precision mode stays off.
        /// </summary>
        private void SelectedPrecisionBootOrder()
        {
            try
            {
                XmlNode bootModeNode = ProfileXml.SelectSingleNode("//BootMode");
                // The IsPrecisionBootOrder setter writes the attribute back, so a value there such
                // as Uefi becomes Precision.
                IsPrecisionBootOrder = bootModeNode.Attributes["configuredBootMode"].Value.ToString().Equals("Legacy") ? false : true;
            }
            catch (Exception)
            {
                ;
            }

        }

        /// <summary>
        /// Opens the add dialog for a new precision device of the given type. maxOrder is raised
        /// first so the dialog proposes the next position: with three devices, order 4. After the
        /// dialog closes, maxOrder is taken from the dialog's view model whether or not the dialog
        /// was accepted.
        /// </summary>
        private void AddBootDevice(EnumPrecisionBootDevice device)
        {
            AddBootDeviceView view = new AddBootDeviceView();
            // The precision node comes from the field, which is read before BootDevices in this
            // argument list. It therefore depends on PrecisionBootOrderNode having been read
            // earlier, for example by the IsPrecisionBootOrder setter in precision mode or by the
            // boot mode getters.
            AddBootDeviceViewModel vm = new AddBootDeviceViewModel(this._precisionBootOrderNode, device, this.BootDevices);
            view.DataContext = vm;
            vm.MaxOrder = ++maxOrder;
            vm.Order = maxOrder.ToString();
            view.ShowDialog();
            if (vm.Isok)
            {
                // On acceptance the dialog's device list replaces BootDevices, which raises the
                // list, selection and IsDeviceSelected notifications. SelectedIdx is then set to
                // -1.
                this.BootDevices = vm.LstPrecisionBootDevices;
                SelectedPrecisionBootDevice = vm.SelectedDevice;
                SelectedIdx = -1;
            }
            maxOrder = vm.MaxOrder;
        }

        #endregion

        #region PrecisionBootOrder

        /// <summary>
        /// Caches the first lsbootDevPrecision element on first read. Returns null when ProfileXml
        /// is null or has no such element, and looks again on the next read.
        /// </summary>
        public XmlNode PrecisionBootOrderNode
        {
            get
            {
                if (_precisionBootOrderNode == null && ProfileXml != null)
                {
                    _precisionBootOrderNode = ProfileXml.SelectSingleNode("//lsbootDevPrecision");

                }
                return _precisionBootOrderNode;
            }
        }

        /// <summary>
        /// The setter writes Precision or Legacy into the BootMode element's configuredBootMode
        /// attribute.
        /// </summary>
        public Boolean IsPrecisionBootOrder
        {
            get
            {
                return _isprecisionBootOrder;
            }
            set
            {
                _isprecisionBootOrder = value;
                ProfileXml.SelectSingleNode("//BootMode").Attributes["configuredBootMode"].Value = value ? "Precision" : "Legacy";
                if (_isprecisionBootOrder && PrecisionBootOrderNode != null)
                {
                    // Turning precision mode on resets maxOrder to the number of child nodes under
                    // lsbootDevPrecision, for example 4 for four devices.
                    maxOrder = PrecisionBootOrderNode.ChildNodes.Count;
                }
                OnPropertyChanged("IsPrecisionBootOrder");
            }
        }


        public ICommand DeletePrecisionBootDeviceCmd
        {
            get
            {
                if (_deletePrecisionBootDevice == null)
                {
                    _deletePrecisionBootDevice = new CustomCommand(DeletePrecisionBootDevice, true);
                }
                return _deletePrecisionBootDevice;
            }
        }

        /// <summary>
        /// Deletes the selected precision device after the user answers Yes in a confirmation box.
        /// The XML element and its BootDevices entry are removed, later orders move down by one,
        /// and maxOrder drops by one. Exceptions are swallowed without logging.
        /// </summary>
        private void DeletePrecisionBootDevice()
        {
            if (SelectedPrecisionBootDevice != null)
            {
                if (System.Windows.MessageBox.Show("Are you sure you want to delete the Boot Device?", Resources.CalranexUCSProfilesManagerHeader,
                    System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                {
                    try
                    {
                        XmlNode NodeToBeDeleted = GetPrecisionBootDeviceNode(SelectedPrecisionBootDevice.Name);
                        // The order is captured before removal because ModifyOrderOnDelete needs
                        // it after the device is gone.
                        int deletedOrder = Convert.ToInt32(SelectedPrecisionBootDevice.Order);
                        if (NodeToBeDeleted != null)
                        {
                            _precisionBootOrderNode.RemoveChild(NodeToBeDeleted);
                            // BootDevices returns the collection it just stored in its field, so
                            // this removal persists. The BootDevices notification below announces
                            // the collection instance that now holds the change.
                            this.BootDevices.Remove(SelectedPrecisionBootDevice);
                            ModifyOrderOnDelete(deletedOrder);
                            OnPropertyChanged("BootDevices");
                            maxOrder--;
                            OnPropertyChanged("IsDeviceSelected");
                            SelectedIdx = -1;

                        }
                    }
                    catch (Exception)
                    { ; }
                }
            }
        }

        /// <summary>
        /// To modify order remaining entries in xml on deletion of any boot device
        /// </summary>
        /// <param name="deletedOrder"></param>
        private void ModifyOrderOnDelete(int deletedOrder)
        {
            // Closes the gap left by a deleted device: each remaining element with a higher order
            // drops by one, in the XML and in its BootDevices entry. Example: with orders 1 to 4,
            // deleting 2 turns 3 into 2 and 4 into 3. Each remaining element needs a BootDevices
            // entry with the same name.
            foreach (XmlNode node in PrecisionBootOrderNode.ChildNodes)
            {
                int currentOrder = Convert.ToInt32(node.Attributes["order"].Value);
                if (currentOrder > deletedOrder)
                {
                    node.Attributes["order"].Value = (currentOrder - 1).ToString();
                    BootDevices.FirstOrDefault(g => g.Name.Equals(node.Attributes["name"].Value)).Order = currentOrder - 1;
                }
            }
        }

        /// <summary>
        /// Setting the selection also recomputes the shared move flags and raises IsDeviceSelected.
        /// </summary>
        public PrecisionBootDeviceinfo SelectedPrecisionBootDevice
        {
            get
            {
                return _selectedPrecisionBootDevice;
            }
            set
            {
                _selectedPrecisionBootDevice = value;
                EnableDisableMovingButtons();
                OnPropertyChanged("SelectedPrecisionBootDevice");
                OnPropertyChanged("IsDeviceSelected");
            }
        }

        /// <summary>
        /// To enable or disable moving up and down buttons on list box item selection
        /// </summary>
        private void EnableDisableMovingButtons()
        {
            // Uses the one-based Order: 1 or less disables moving up, and maxOrder or more
            // disables moving down. Example: with maxOrder 3, order 2 enables both directions and
            // order 3 enables only up. With no selection the flags keep their earlier values.
            if (SelectedPrecisionBootDevice != null)
            {
                if (Convert.ToInt32(SelectedPrecisionBootDevice.Order) <= 1)
                {
                    IsMoveUpEnabled = false;
                }
                else
                {
                    IsMoveUpEnabled = true;
                }
                if (Convert.ToInt32(SelectedPrecisionBootDevice.Order) >= maxOrder)
                {
                    IsMoveDownEnabled = false;
                }
                else
                {
                    IsMoveDownEnabled = true;
                }
            }
        }

        /// <summary>
        /// The command parameter is the device type name. AddBootDevice(object) parses it
        /// case-sensitively into EnumPrecisionBootDevice.
        /// </summary>
        public ICommand AddBootDeviceCmd
        {
            get
            {
                if (_addPrecisionBootDeviceCmd == null)
                {
                    _addPrecisionBootDeviceCmd = new CustomCommand(new Action<object>(AddBootDevice), true);
                }
                return _addPrecisionBootDeviceCmd;
            }
        }

        /// <summary>
        /// Modify and clone share ModifyBootDevice, and the command parameter tells them apart. The
        /// text Clone reserves a new last position first.
        /// </summary>
        public ICommand ModifyCmd
        {
            get
            {
                if (_modifyBootDeviceCmd == null)
                {
                    _modifyBootDeviceCmd = new CustomCommand(new Action<object>(ModifyBootDevice), true);

                }
                return _modifyBootDeviceCmd;
            }
        }

        public ICommand EnableDisableCmd
        {
            get
            {
                if (_enableDisableCmd == null)
                {
                    _enableDisableCmd = new CustomCommand(EnableDisableState, true);

                }
                return _enableDisableCmd;
            }
        }

        /// <summary>
        /// Toggles the selected device's XML state attribute between Enabled and Disabled and swaps
        /// its icon.
        /// </summary>
        private void EnableDisableState()
        {
            if (SelectedPrecisionBootDevice != null)
            {
                XmlNode _targetNode = GetPrecisionBootDeviceNode(SelectedPrecisionBootDevice.Name);
                if (_targetNode != null)
                {
                    // Only the exact text Enabled counts as enabled here; any other state is
                    // switched to Enabled. BootDevices, by contrast, compares the state ignoring
                    // case when it picks an icon.
                    if (_targetNode.Attributes["state"].Value.Equals("Enabled"))
                    {
                        _targetNode.Attributes["state"].Value = "Disabled";
                        // The icon path is set on the BootDevices entry with the same name. The
                        // selection notification below then asks for a refresh.
                        BootDevices.Where(g => g.Name == SelectedPrecisionBootDevice.Name).FirstOrDefault().ImagePath = "/Calranex.Integration.ProfilesManager;component/Resources/disabled.png";
                    }
                    else
                    {
                        _targetNode.Attributes["state"].Value = "Enabled";
                        BootDevices.Where(g => g.Name == SelectedPrecisionBootDevice.Name).FirstOrDefault().ImagePath = "/Calranex.Integration.ProfilesManager;component/Resources/enabled.png";
                    }
                    OnPropertyChanged("SelectedPrecisionBootDevice");
                }
            }
        }


        public ICommand CloneCmd
        {
            get
            {
                if (_cloneCmd == null)
                {
                    _cloneCmd = new CustomCommand(new Action<object>(ModifyBootDevice), true);
                }
                return _cloneCmd;
            }
        }

        /// <summary>
        /// True when a precision device is selected. The setter ignores its value and only raises
        /// the notification.
        /// </summary>
        public Boolean IsDeviceSelected
        {
            get
            {
                if (SelectedPrecisionBootDevice != null)
                {
                    return true;
                }
                return false;
            }
            set
            {
                OnPropertyChanged("IsDeviceSelected");
            }
        }

        public int SelectedIdx
        {
            get
            {
                return _selectedIdx;
            }
            set
            {
                _selectedIdx = value;
                OnPropertyChanged("SelectedIdx");
            }
        }
        /// <summary>
        /// Opens the edit dialog for the selected precision device, in the mode given by the
        /// parameter. For Clone, maxOrder is raised first so the copy has a free last position.
        /// Afterwards maxOrder is taken from the dialog in every case.
        /// </summary>
        private void ModifyBootDevice(object Parameter)
        {
            if (SelectedPrecisionBootDevice != null)
            {
                if (Parameter.Equals("Clone"))
                {
                    ++maxOrder;
                }
                // The type text is parsed ignoring case, unlike in AddBootDevice(object).
                EnumPrecisionBootDevice bootDevice = (EnumPrecisionBootDevice)Enum.Parse(typeof(EnumPrecisionBootDevice), SelectedPrecisionBootDevice.Type, true);
                XmlNode targetNode = GetPrecisionBootDeviceNode(SelectedPrecisionBootDevice.Name);
                if (targetNode != null)
                {
                    AddBootDeviceView view = new AddBootDeviceView();
                    AddBootDeviceViewModel viewModel = new AddBootDeviceViewModel(this._precisionBootOrderNode, targetNode, this.BootDevices, bootDevice, Parameter.ToString());
                    view.DataContext = viewModel;
                    viewModel.MaxOrder = maxOrder;
                    view.ShowDialog();
                    if (viewModel.Isok)
                    {
                        this.SelectedPrecisionBootDevice = viewModel.SelectedDevice;
                        this.BootDevices = viewModel.LstPrecisionBootDevices;
                        SelectedIdx = -1;
                        OnPropertyChanged("SelectedPrecisionBootDevice");
                    }
                    // After a cancelled clone, maxOrder takes whatever value the dialog reports;
                    // this method does not undo the increment itself.
                    maxOrder = viewModel.MaxOrder;
                }
            }
        }

        /// <summary>
        /// Searches the cached precision node's children in order for the first whose name
        /// attribute matches, compared case-sensitively. Returns null when none matches.
        /// </summary>
        private XmlNode GetPrecisionBootDeviceNode(String bootDeviceName)
        {
            XmlNode targetNode = null;
            foreach (XmlNode node in _precisionBootOrderNode.ChildNodes)
            {
                if (node.Attributes["name"].Value.Equals(bootDeviceName))
                {
                    targetNode = node;
                    break;
                }
            }
            return targetNode;
        }

        /// <summary>
        /// Command entry point. The parameter text must match an EnumPrecisionBootDevice name
        /// exactly, because Enum.Parse is called here without ignoring case.
        /// </summary>
        private void AddBootDevice(object Parameter)
        {
            EnumPrecisionBootDevice bootDevice = (EnumPrecisionBootDevice)Enum.Parse(typeof(EnumPrecisionBootDevice), Parameter.ToString());
            AddBootDevice(bootDevice);
        }

        /// <summary>
        /// On first read the list is filled from the lsbootDevPrecision children. Order comes from
        /// the order attribute, and the icon from the state attribute compared ignoring case.
        /// </summary>
        public ObservableCollection<PrecisionBootDeviceinfo> BootDevices
        {
            get
            {
                if (_bootDevices == null)
                {
                    _bootDevices = new ObservableCollection<PrecisionBootDeviceinfo>();
                    if (PrecisionBootOrderNode != null)
                    {
                        foreach (XmlNode child in PrecisionBootOrderNode.ChildNodes)
                        {
                            // An element whose name is already in the list is skipped, so the
                            // first element with a given name wins.
                            if (!_bootDevices.Any(g => g.Name.Equals(child.Attributes["name"].Value)))
                            {
                                _bootDevices.Add(new PrecisionBootDeviceinfo()
                                {
                                    Name = child.Attributes["name"].Value,
                                    Order = Convert.ToInt32(child.Attributes["order"].Value),
                                    Type = child.Attributes["type"].Value,
                                    ImagePath = child.Attributes["state"].Value.ToLower().Equals("enabled") ? "/Calranex.Integration.ProfilesManager;component/Resources/enabled.png" : "/Calranex.Integration.ProfilesManager;component/Resources/disabled.png"
                                });
                            }
                        }
                    }
                }
                // Every read, not only the first, replaces the field with a new collection sorted
                // by Order. The items are the same objects, so Order changes made through an
                // earlier read stick, but each read returns a different collection instance.
                // Methods that change the list therefore raise BootDevices to announce the current
                // one.
                _bootDevices = new ObservableCollection<PrecisionBootDeviceinfo>(_bootDevices.OrderBy(g => g.Order));
                return _bootDevices;
            }
            // Replacing the list also raises the selection and IsDeviceSelected notifications
            // alongside BootDevices.
            set
            {
                _bootDevices = value;
                OnPropertyChanged("BootDevices");
                OnPropertyChanged("SelectedPrecisionBootDevice");
                OnPropertyChanged("IsDeviceSelected");
            }

        }



        public Boolean CanMoveUp { get; set; }
        public Boolean CanMoveDown { get; set; }

        /// <summary>
        /// Move commands for the precision list. They reorder BootDevices and lsbootDevPrecision
        /// through ChangePrecisionBootOrder.
        /// </summary>
        public ICommand MoveUpCmd
        {
            get
            {
                if (_moveUpCmd == null)
                {
                    _moveUpCmd = new CustomCommand(() => { this.ChangePrecisionBootOrder(true); }, true);
                }
                return _moveUpCmd;
            }
        }

        public ICommand MoveDownCmd
        {
            get
            {
                if (_moveDownCmd == null)
                {
                    _moveDownCmd = new CustomCommand(() => { this.ChangePrecisionBootOrder(false); }, true);
                }
                return _moveDownCmd;
            }
        }

        /// <summary>
        /// Moves the selected precision device one place. The one-based Order doubles as the
        /// position in the sorted BootDevices, so the position is Order - 1. That holds while
        /// orders run contiguously from 1, which the delete and move logic keep.
        /// </summary>
        private void ChangePrecisionBootOrder(Boolean moveUp)
        {
            int currentIdx = Convert.ToInt32(SelectedPrecisionBootDevice.Order);
            // Nothing moves when moving up from order 1 or moving down from maxOrder, but the
            // flags are still refreshed.
            if (moveUp && currentIdx > 1)
            {
                // Example: with A at 1, B at 2 and C at 3, moving B up calls Move(1, 0) to give B,
                // A, C. B's Order becomes 1, and ModifyAllPrecisionBootDevicesOrder(1, 2) shifts A
                // to 2 in the XML and in the list.
                this.BootDevices.Move(currentIdx - 1, currentIdx - 2);
                SelectedPrecisionBootDevice.Order = currentIdx - 1;
                ModifyAllPrecisionBootDevicesOrder(currentIdx - 1, currentIdx);
            }
            else if (!moveUp && currentIdx < maxOrder)
            {
                // Example: with the same list, moving B down calls Move(1, 2) to give A, C, B. B's
                // Order becomes 3, and ModifyAllPrecisionBootDevicesOrder(3, 2) lowers C to 2.
                this.BootDevices.Move(currentIdx - 1, currentIdx);
                SelectedPrecisionBootDevice.Order = currentIdx + 1;
                ModifyAllPrecisionBootDevicesOrder(currentIdx + 1, currentIdx);
            }
            EnableDisableMovingButtons();
            OnPropertyChanged("BootDevices");
        }

        /// <summary>
        /// Rewrites XML orders after a one-step move. The selected element gets newOrder. Other
        /// elements whose order lies between the two values, inclusive, shift by one into the place
        /// the selected device left. Each change is copied to the BootDevices entry of the same
        /// name.
        /// </summary>
        private void ModifyAllPrecisionBootDevicesOrder(int newOrder, int oldOrder)
        {
            try
            {
                // Moving up: newOrder is the smaller value, and the other elements from newOrder
                // through oldOrder go up by one. In a one-step move that is the single neighbour
                // that was at newOrder.
                if (newOrder < oldOrder)
                {
                    foreach (XmlNode node in PrecisionBootOrderNode.ChildNodes)
                    {
                        if (!node.Attributes["name"].Value.Equals(_selectedPrecisionBootDevice.Name))
                        {
                            int currentOrder = Convert.ToInt32(node.Attributes["order"].Value);
                            if (currentOrder >= newOrder && currentOrder <= oldOrder)
                            {
                                node.Attributes["order"].Value = (currentOrder + 1).ToString();
                                BootDevices.Where(g => g.Name.Equals(node.Attributes["name"].Value)).FirstOrDefault().Order = currentOrder + 1;
                            }
                        }
                        else
                        {
                            node.Attributes["order"].Value = newOrder.ToString();
                            BootDevices.Where(g => g.Name.Equals(node.Attributes["name"].Value)).FirstOrDefault().Order = newOrder;

                        }
                    }
                }
                else
                {
                    // Moving down: the other elements from oldOrder through newOrder go down by
                    // one. In a one-step move that is the neighbour that was at newOrder.
                    foreach (XmlNode node in PrecisionBootOrderNode.ChildNodes)
                    {
                        if (!node.Attributes["name"].Value.Equals(_selectedPrecisionBootDevice.Name))
                        {
                            int currentOrder = Convert.ToInt32(node.Attributes["order"].Value);
                            if (currentOrder <= newOrder && currentOrder >= oldOrder)
                            {
                                node.Attributes["order"].Value = (currentOrder - 1).ToString();
                                BootDevices.Where(g => g.Name.Equals(node.Attributes["name"].Value)).FirstOrDefault().Order = currentOrder - 1;
                            }
                        }
                        else
                        {
                            node.Attributes["order"].Value = newOrder.ToString();
                            BootDevices.Where(g => g.Name.Equals(node.Attributes["name"].Value)).FirstOrDefault().Order = newOrder;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged with their message and stack trace. Changes made before the
                // error stay in place.
                GARVILIAApplicationLogger.Instance.LogError("Error while modifying the boot order: ", ex.Message + "\n" + ex.StackTrace);
            }
        }
        #endregion
    }
}
