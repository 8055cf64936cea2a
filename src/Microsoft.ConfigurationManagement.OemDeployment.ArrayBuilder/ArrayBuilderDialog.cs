/*
 * Edits one RAID array configuration rule, held as an XmlDocument and shown as a TreeView, in a
 * Windows Forms dialog. Setting StringContent parses the text, or falls back to a built-in
 * single-controller document when the text is empty or invalid. It then rebuilds the tree, fills
 * the rule name and failure-handling box, and validates. The tree is built top-down: controllers,
 * their variable conditions, each array's logical drives and physical disks, then each variable
 * condition's global hot spares. Two dictionaries link every XML node to its tree node and back.
 * Reading StringContent rewrites the root's VendorInfo and attributes from XmlConfigInfo, so
 * XmlConfigInfo must be set before it is read.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Globalization;

using Microsoft.ConfigurationManagement.IntegrationDevelopmentKit;

namespace Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder
{
    #region Namespaces
    using System.ComponentModel;
    using System.Drawing;
        using System;
    #endregion
    public partial class ArrayBuilderDialog : Form
    {
        #region Members
        /// <summary>
        /// The rule document being edited. A null value makes LoadTreeView substitute a default
        /// document, so after StringContent is set this holds a document.
        /// </summary>
        private XmlDocument xmlContent;
        /// <summary>
        /// Filled by UpdateVendorInfoInXml from the package VendorInfo Version attribute. It stays
        /// null until StringContent is read while XmlConfigInfo contains a VendorInfo element.
        /// </summary>
        public string Version = null;
        private string actionType;
        private bool textWasChanged;
        private string taskErrorType;
        /// <summary>
        /// Package configuration document. UpdateVendorInfoInXml reads VendorInfo from it, and
        /// GetOemOptionsNode searches it when no start node is given.
        /// </summary>
        private XmlDocument xmlConfigInfo;
        /// <summary>
        /// Filled with Dictionary.Add, so registering the same XML node twice would throw.
        /// LoadTreeView clears both maps before every rebuild for that reason.
        /// </summary>
        private Dictionary<XmlNode, TreeNode> xmlToTreeNode = new Dictionary<XmlNode, TreeNode>();
        /// <summary>
        /// Reverse of xmlToTreeNode. Every loader adds to both maps together so the two stay
        /// symmetric.
        /// </summary>
        private Dictionary<TreeNode, XmlNode> treeNodeToXml = new Dictionary<TreeNode, XmlNode>();
        #endregion

        #region Controls
        private IContainer components;
        private Label labelRaidConfigTreeView;
        private Button buttonCancel;
        private Button buttonOK;
        private TextBox textBoxRuleName;
        private Label labelName;
        private ImageList imageList1;
        private CheckBox checkBoxSaveToPackage;
        private OpenFileDialog openFileDialog;
        private ToolStripContainer toolStripContainer2;
        private TreeView treeView1;
        private ErrorProvider epRuleName;
        private ErrorProvider epTreeView;
        private ErrorProvider epFailType;
        private SaveFileDialog saveFileDialog1;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem menuStripControllerEdit;
        private ToolStripMenuItem menuStripControllerDelete;
        private ToolStripMenuItem menuStripDiskChange;
        private ToolStripMenuItem menuStripDiskDelete;
        private ToolStripMenuItem menuStripMoveUp;
        private ToolStripMenuItem menuStripMoveDown;
        private ToolStripMenuItem menuStripDiskNewAllRemaining;
        private ToolStripMenuItem menuStripDiskNewGlobalHotSpare;
        private ToolStripSeparator menuStripDiskSeparator;
        private ToolStripMenuItem menuStripDiskChangeToStandard;
        private ToolStripMenuItem menuStripDiskChangeToAllRemaining;
        private ToolStripTextBox menuStripDiskChangeTitle;
        private ToolStripSeparator menuStripDiskChangeHeaderSeparator;
        private Label labelErrorHandling;
        private ComboBox comboBox1;
        private ToolStrip toolStrip1;
        private ToolStripButton toolStripControllersEdit;
        private ToolStripButton toolStripControllersDelete;
        private ToolStripButton toolStripArraysDelete;
        private ToolStripMenuItem toolStripDisksNewSingle;
        private ToolStripMenuItem toolStripDisksNewMultiple;
        private ToolStripMenuItem toolStripDisksNewHotSpare;
        private ToolStripMenuItem toolStripDisksNewAllRemaining;
        private ToolStripTextBox toolStripDisksChangeTitle;
        private ToolStripSeparator toolStripDisksChangeTitleSeparator;
        private ToolStripMenuItem toolStripDisksChangeToStandard;
        private ToolStripMenuItem toolStripDisksChangeToHotSpare;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripButton toolStripMoveDown;
        private ToolStripButton toolStripControllersNew;
        private ToolStripMenuItem menuStripControllerNew;
        private ToolStripMenuItem menuStripLogicalDriveDelete;
        private Label label1;
        private ToolStripDropDownButton toolStripControllers;
        private ToolStripDropDownButton toolStripVariables;
        private ToolStripDropDownButton toolStripArrays;
        private ToolStripDropDownButton toolStripLogicalDrives;
        private ToolStripDropDownButton toolStripDisks;
        private ToolStripMenuItem menuStripVariableDelete;
        private ToolStripButton toolStripLogicalDrivesNew;
        private ToolStripButton toolStripLogicalDrivesDelete;
        private ToolStripButton toolStripLogicalDrivesEdit;
        private ToolStripMenuItem menuStripVariableNew;
        private ToolStripMenuItem menuStripVariableEdit;
        private ToolStripMenuItem menuStripArrayEdit;
        private ToolStripMenuItem menuStripArrayDelete;
        private ToolStripMenuItem menuStripLogicalDriveNew;
        private ToolStripMenuItem menuStripDiskNewMultiple;
        private ToolStripMenuItem menuStripDiskNewHotSpare;
        private ToolStripMenuItem toolStripVariablesNew;
        private ToolStripMenuItem toolStripVariablesEdit;
        private ToolStripMenuItem toolStripVariableDelete;
        private ToolStripButton toolStripArraysNew;
        private ToolStripButton toolStripArraysEdit;
        private ToolStripMenuItem toolStripDisksNewGlobalHotSpare;
        private ToolStripDropDownButton toolStripDisksChange;
        private ToolStripMenuItem toolStripDisksChangeToGlobalHotSpare;
        private ToolStripMenuItem toolStripDisksChangeToAllRemaining;
        private ToolStripButton toolStripMoveUp;
        private ToolStripDropDownButton toolStripDisksNew;
        private ToolStripButton toolStripDisksDelete;
        private ToolStripMenuItem menuStripDiskChangeToHotSpare;
        private ToolStripMenuItem menuStripDiskChangeToGlobalHotSpare;
        private ToolStripSeparator menuStripControllerSeparator;
        private ToolStripSeparator menuStripVariableSeparator;
        private ToolStripSeparator menuStripArraySeparator;
        private ToolStripMenuItem menuStripLogicalDriveEdit;
        private ToolStripSeparator menuStripLogicalDriveSeparator;
        private ToolStripMenuItem menuStripDiskNew;
        private ToolStripMenuItem menuStripArrayNew;
        private ToolStripMenuItem menuStripDiskNewSingle;
        private ToolStripSeparator menuStripDiskChangeFooterSeparator;
        private ToolStripMenuItem menuStripDiskMoveToArray;
        private ToolStripMenuItem menuStripDiskRemoveFromArray;
        private ToolStripSeparator toolStripSeparator8;
        private ToolStripMenuItem toolStripDisksMoveToArray;
        private ToolStripMenuItem toolStripDisksRemoveFromArray;
        private ToolStripButton toolStripExpandAll;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton toolStripCollapseAll;
        private ToolStripMenuItem menuStripCollapseAll;
        private ToolStripSeparator menuStripMoveSeparator;
        private ToolStripMenuItem menuStripExpandAll;
        private ToolStripPanel BottomToolStripPanel;
        private ToolStripPanel RightToolStripPanel;
        private ToolStripPanel LeftToolStripPanel;
        private ToolStripContentPanel ContentPanel;
        private RichTextBox richTextBoxStatus;
        #endregion

        #region Properties
        public XmlDocument XmlContent
        {
            get { return xmlContent; }
            set { xmlContent = value; }
        }

        public string StringContent
        {
            get
            {
                // UpdateVendorInfoInXml changes XmlContent in place before it is formatted, so
                // every read also restamps the root attributes and the Created time.
                return IntegrationKitUtilities.FormatXml(UpdateVendorInfoInXml(XmlContent));
            }
            set
            {
                XmlDocument tempContent = new XmlDocument();
                try
                {
                    // An empty or null string clears the content. LoadTreeView then replaces the
                    // null with the default controller document.
                    if (String.IsNullOrEmpty(value))
                        this.XmlContent = null;
                    else if (!value.Contains(@"<ArrayConfigurationFile"))
                    {
                        // A quick substring check rejects text that lacks the expected root
                        // element name before any parse is tried. The content is set to null, so
                        // the default document is loaded.
                        Utilities.ShowErrorMessage(Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties.Resources.ArrayBuilder_Error_Import_InvalidXML, Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties.Resources.Text_Error, System.Reflection.MethodBase.GetCurrentMethod());
                        this.XmlContent = null;
                    }
                    else
                    {
                        try
                        {
                            // Parsing into a separate document means XmlContent is only replaced
                            // once LoadXml succeeds. A parse failure sets it to null instead.
                            tempContent.LoadXml(value);
                            this.XmlContent = tempContent;
                        }
                        catch
                        {
                            this.XmlContent = null;
                            Utilities.ShowErrorMessage(Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties.Resources.ArrayBuilder_Error_Import_InvalidXML, Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties.Resources.Text_Error, System.Reflection.MethodBase.GetCurrentMethod());
                        }
                    }

                    // The tree is loaded first because LoadTreeView may swap a null XmlContent for
                    // the default document, which FillName and FillFailType then read.
                    LoadTreeView();
                    FillName();
                    FillFailType();
                    DisableAllNodeRelatedMenuButtons();

                    // Selects the first root, which is a controller or the None placeholder that
                    // LoadTreeView adds when there are no controllers.
                    treeView1.SelectedNode = treeView1.Nodes[0];

                    ValidateRuleName();
                    ValidateConfig();
                }
                catch (Exception ex)
                {
                    // Any exception from loading, filling or validating is reported in a message
                    // box instead of being passed to the caller.
                    Utilities.ShowExceptionMessage(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }  

            }
        }

        public string RuleName
        {
            get { return textBoxRuleName.Text; }
        }

        public bool SaveToPackage
        {
            get { return checkBoxSaveToPackage.Checked; }
        }

        public string SaveToPackageText
        {
            // Calling ToString with a culture on a string returns the same text.
            get { return checkBoxSaveToPackage.Text.ToString(CultureInfo.InvariantCulture); }
            set { checkBoxSaveToPackage.Text = value; }
        }

        public string ActionType
        {
            get { return actionType; }
            set
            {
                actionType = value;

                // Only "edit", compared ignoring case, selects the update-existing-file label. Any
                // other value, including null, selects the save-to-file label.
                if (String.Compare(actionType, @"edit", StringComparison.OrdinalIgnoreCase) == 0)
                    checkBoxSaveToPackage.Text = Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties.Resources.Label_UpdateExistingFile;
                else
                    checkBoxSaveToPackage.Text = Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties.Resources.Label_SaveToFile;
            }
        }

        public bool TextWasChanged
        {
            get { return textWasChanged; }
            set { textWasChanged = value; }
        }

        public string TaskErrorType
        {
            get { return taskErrorType; }
            set
            {
                taskErrorType = value;

                // Writes straight into the XML, so XmlContent must already hold an
                // ArrayConfigurationRule element. Set StringContent before this property.
                XmlNode ruleNode = IntegrationKitUtilities.GetXmlNode(this.XmlContent, @"//ArrayConfigurationRule");
                Utilities.ArgumentNotNull(ruleNode, "rootNode");
                // Overwrites an existing ActionOnFailure attribute, otherwise creates one on the
                // rule element.
                if (ruleNode.Attributes != null && ruleNode.Attributes[@"ActionOnFailure"] != null)
                    ruleNode.Attributes[@"ActionOnFailure"].Value = taskErrorType;
                else
                {
                    XmlNode textNode = this.XmlContent.CreateAttribute(@"ActionOnFailure");
                    textNode.InnerText = taskErrorType;
                    ruleNode.Attributes.SetNamedItem(textNode);
                }
            }
        }

        public XmlDocument XmlConfigInfo
        {
            get { return xmlConfigInfo; }
            set { xmlConfigInfo = value; }
        }

        public string StatusMessage
        {
            get { return richTextBoxStatus.Text; }
            set
            {
                // An empty message returns the box to the system control color. Any text turns it
                // MistyRose so that errors stand out.
                if (String.IsNullOrEmpty(value))
                    richTextBoxStatus.BackColor = SystemColors.Control;
                else
                    richTextBoxStatus.BackColor = Color.MistyRose;
                
                richTextBoxStatus.Text = value;
            }
        }

        public List<String> RaidProfileNameList
        {
            get;
            set;
        }
        #endregion

        #region Constructors
        public ArrayBuilderDialog()
        {
            InitializeComponent();
            SetupForm();
            SetupErrorProvider();
            this.TextWasChanged = false;
            // Keeps the dialog above other windows while it is open.
            this.TopMost = true;
        }
        #endregion

        #region Methods
        protected void SetupForm()
        {
        }

        /// <summary>
        /// Removes any VendorInfo under the root and rebuilds it from the package's VendorInfo
        /// attributes. CompanyName, HeaderText and Version become the child elements Name,
        /// ProductName and ProductVersion. When the package has no VendorInfo, the old block is
        /// still removed and the root attributes are left as they were.
        /// </summary>
        protected XmlDocument UpdateVendorInfoInXml(XmlDocument doc)
        {
            Utilities.ArgumentNotNull(doc, "doc");
            Utilities.ArgumentNotNull(XmlConfigInfo, "XmlConfigInfo");

            // The root element must exist. Its attributes are replaced further down.
            XmlNode topNode = IntegrationKitUtilities.GetXmlNode(doc, "//ArrayConfigurationFile");
            Utilities.ArgumentNotNull(topNode, "topNode");
            XmlNode vendorInfoNode = IntegrationKitUtilities.GetXmlNode(topNode, "./VendorInfo");
            if (vendorInfoNode != null)
            {
                // Drops the old block first, so repeated reads never produce two VendorInfo
                // elements.
                topNode.RemoveChild(vendorInfoNode);
            }

            XmlNode packageVendorInfoNode = IntegrationKitUtilities.GetXmlNode(this.XmlConfigInfo, "//VendorInfo");

            if (packageVendorInfoNode == null)
                return doc;

            // The new elements are created by XmlContent, so doc must be XmlContent itself.
            // Inserting nodes owned by another document into doc would throw.
            XmlElement newVendorInfo = this.XmlContent.CreateElement("VendorInfo");

            XmlElement companyName = this.XmlContent.CreateElement("Name");
            XmlElement headerText = this.XmlContent.CreateElement("ProductName");
            XmlElement packageVersion = this.XmlContent.CreateElement("ProductVersion");

            companyName.InnerText = IntegrationKitUtilities.GetXmlAttribute(packageVendorInfoNode, "CompanyName");
            headerText.InnerText = IntegrationKitUtilities.GetXmlAttribute(packageVendorInfoNode, "HeaderText");
            packageVersion.InnerText = IntegrationKitUtilities.GetXmlAttribute(packageVendorInfoNode, "Version");
            // The version is also kept on the public Version field for callers.
            this.Version = packageVersion.InnerText;

            newVendorInfo.AppendChild(companyName);
            newVendorInfo.AppendChild(headerText);
            newVendorInfo.AppendChild(packageVersion);

            // Every existing root attribute is removed, not only the two set next. Any other root
            // attribute is lost on each read.
            topNode.Attributes.RemoveAll();

            (topNode as XmlElement).SetAttribute("SchemaVersion", Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties.Resources.ArrayBuilder_XMLSchemaVersion);
            (topNode as XmlElement).SetAttribute("Created", IntegrationKitUtilities.GetXsdDateTime(DateTime.Now));

            // Makes VendorInfo the first child. When the root has no children, FirstChild is null
            // and InsertBefore appends the element instead.
            topNode.InsertBefore(newVendorInfo, topNode.FirstChild);

            return doc;
        }

        /// <summary>
        /// Looks up an options node. With a null xNode it searches the whole XmlConfigInfo with a
        /// descendant (".//") query. Otherwise the query is evaluated exactly as given relative to
        /// xNode, so the caller must supply any path prefix.
        /// </summary>
        protected XmlNode GetOemOptionsNode(string query, XmlNode xNode)
        {
            Utilities.ArgumentNotNullOrEmpty(query, "query");

            if (xNode == null)
            {
                Utilities.ArgumentNotNull(this.XmlConfigInfo, "XmlConfigInfo");
                return IntegrationKitUtilities.GetXmlNode(this.XmlConfigInfo, @".//" + query);
            }
            else
                return IntegrationKitUtilities.GetXmlNode(xNode, query);
        }

        /// <summary>
        /// Copies addOptions into XmlContent with a deep ImportNode. The copy replaces the first
        /// matching descendant of xNode, or is appended to xNode when nothing matches. xNode is
        /// returned.
        /// </summary>
        protected XmlNode SetOemOptionsNode(string query, XmlNode xNode, XmlNode addOptions)
        {
            Utilities.ArgumentNotNullOrEmpty(query, "query");
            Utilities.ArgumentNotNull(addOptions, "addOptions");
            Utilities.ArgumentNotNull(xNode, "xNode");

            XmlNode prevOptions = IntegrationKitUtilities.GetXmlNode(xNode, @".//" + query);
            XmlNode newOptions = this.XmlContent.ImportNode(addOptions, true);

            // The match may be nested below xNode, so the swap happens at the match's own parent
            // rather than at xNode.
            if (prevOptions != null)
                prevOptions.ParentNode.ReplaceChild(newOptions, prevOptions);
            else
                xNode.AppendChild(newOptions);
            return xNode;
        }

        /// <summary>
        /// Shows the rule name. With no content it shows the default name from resources. InnerText
        /// is preferred and InnerXml is the fallback, for example when RuleName holds only markup.
        /// </summary>
        private void FillName()
        {
            if (this.XmlContent == null)
            {
                textBoxRuleName.Text = Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties.Resources.ArrayBuilder_Text_ArrayConfigurationRule;
                return;
            }
            
            XmlNode ruleNameNode = IntegrationKitUtilities.GetXmlNode(this.XmlContent, @"//RuleName");
            Utilities.ArgumentNotNull(ruleNameNode, "rule");
            if (!String.IsNullOrEmpty(ruleNameNode.InnerText))
                textBoxRuleName.Text = ruleNameNode.InnerText;
            else if (!String.IsNullOrEmpty(ruleNameNode.InnerXml))
                textBoxRuleName.Text = ruleNameNode.InnerXml;
            else
                throw new ArgumentException(Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties.Resources.ArrayBuilder_Error_InvalidParameter, "rule");

            ValidateRuleName();
        }

        private void FillFailType()
        {
            string FailOn = null;

            // Returns before the combo is touched, so with no content the box keeps its previous
            // items.
            if (this.XmlContent == null)
                return;

            XmlNode ruleNode = IntegrationKitUtilities.GetXmlNode(this.XmlContent, @"//ArrayConfigurationRule");
            Utilities.ArgumentNotNull(ruleNode, "rule");

            // Clearing first lets repeated loads rebuild the same four entries without duplicates.
            // The Select entry is the default choice.
            comboBox1.Items.Clear();
            comboBox1.Items.Add(Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties.Resources.ArrayBuilder_Text_Select);
            comboBox1.Items.Add(Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties.Resources.ArrayBuilder_Control_RuleFailOnAny);
            comboBox1.Items.Add(Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties.Resources.ArrayBuilder_Control_RuleFailOnFirst);
            comboBox1.Items.Add(Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties.Resources.ArrayBuilder_Control_RuleFailOnNone);
            comboBox1.SelectedItem = Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties.Resources.ArrayBuilder_Text_Select;

            FailOn = IntegrationKitUtilities.GetXmlAttribute(ruleNode, @"ActionOnFailure");

            // Known values map to their combo entries. Anything else stays on Select, including
            // the empty ActionOnFailure in the default document.
            if (!String.IsNullOrEmpty(FailOn))
            {
                switch (FailOn)
                {
                    case "FailOnAny":
                        comboBox1.SelectedItem = Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties.Resources.ArrayBuilder_Control_RuleFailOnAny;
                        break;
                    case "FailOnFirst":
                        comboBox1.SelectedItem = Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties.Resources.ArrayBuilder_Control_RuleFailOnFirst;
                        break;
                    case "FailOnNone":
                        comboBox1.SelectedItem = Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties.Resources.ArrayBuilder_Control_RuleFailOnNone;
                        break;
                    default:
                        comboBox1.SelectedItem = Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties.Resources.ArrayBuilder_Text_Select;
                        break;
                }
            }
            
            ValidateErrorHandlingRule();
        }

        /// <summary>
        /// Rebuilds the whole tree from XmlContent. Both node maps are cleared first because every
        /// node is registered again with Dictionary.Add.
        /// </summary>
        private void LoadTreeView()
        {
            xmlToTreeNode.Clear();
            treeNodeToXml.Clear();
            if (this.XmlContent == null)
                LoadDefaultController();

            // The XPath finds the first Array that has no Disks element at any depth below it.
            XmlNode arrayWithoutDisks = IntegrationKitUtilities.GetXmlNode(this.XmlContent, @"//Array[not(.//Disks)]");
            if (arrayWithoutDisks != null)
            {
                // AddDefaultDisk loads the tree again once the array holds its disk
                AddDefaultDisk(arrayWithoutDisks, Utilities.NodeType.Disk, 1);
                return;
            }

            // The tree is cleared only after the disk check, because the early return leaves
            // reloading to AddDefaultDisk.
            treeView1.Nodes.Clear();

            // Collects Controller elements at any depth. Each one becomes a root node, in document
            // order.
            XmlNodeList controllerList = IntegrationKitUtilities.GetXmlNodeList(this.XmlContent, @"//Controller");
            if (controllerList != null && controllerList.Count > 0)
            {
                for (int i = 0; i < controllerList.Count; i++)
                {
                    LoadControllerInTreeView(controllerList[i]);
                }
            }
            else
            {
                // A placeholder tagged None is added when there are no controllers, so Nodes[0]
                // below still exists.
                TreeNode noControllersNode = new TreeNode(Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties.Resources.ArrayBuilder_Text_None, (int)Utilities.Icon.None, (int)Utilities.Icon.None);
                noControllersNode.Tag = Utilities.NodeType.None;
                treeView1.Nodes.Add(noControllersNode);
            }
            treeView1.SelectedNode = treeView1.Nodes[0];
        }

        /// <summary>
        /// Builds a minimal document. It has one controller matched by slot "Embedded", the default
        /// rule name and an empty ActionOnFailure.
        /// </summary>
        private void LoadDefaultController()
        {
            XmlDocument tempContent = new XmlDocument();

            String initContent = @"<?xml version=""1.0"" encoding=""utf-8"" ?>
            <ArrayConfigurationFile>
                <ArrayConfigurationRule ActionOnFailure="""">
                  <RuleName>Array Configuration Rule</RuleName>
                  <Controllers>
                    <Controller Name=""1"" ControllerMatch=""Slot"" SlotNumber=""Embedded"">
                    </Controller>
                  </Controllers>
              </ArrayConfigurationRule>
            </ArrayConfigurationFile>";

            tempContent.LoadXml(initContent);
            // XmlContent is set to the new document before AddVariableCondition runs, and set
            // again to the same instance afterwards.
            this.XmlContent = tempContent;

            XmlNode controllerNode = IntegrationKitUtilities.GetXmlNode(this.XmlContent, @"//Controller");
			Utilities.ArgumentNotNull(controllerNode, "controllerNode");

            // LoadControllerInTreeView checks that every controller has at least one
            // VariableCondition, so the default controller gets one here, with null arguments.
            controllerNode = AddVariableCondition(controllerNode, null, null, null);

            this.XmlContent = tempContent;
        }

        /// <summary>
        /// Adds a controller as a root node tagged Controller and registers it in both maps. It
        /// then loads every VariableCondition found at any depth below the controller.
        /// </summary>
        private void LoadControllerInTreeView(XmlNode controllerNode)
        {
            Utilities.ArgumentNotNull(controllerNode, "controllerNode");
            String nodeTitle = Utilities.SetControllerNodeTitle(controllerNode);
            Utilities.ArgumentNotNullOrEmpty(nodeTitle, "nodeTitle");

            int imageKey = (int)Utilities.Icon.Controller;
            TreeNode controllerTNode = new TreeNode(nodeTitle, imageKey, imageKey);
            controllerTNode.Tag = Utilities.NodeType.Controller;
            treeView1.Nodes.Add(controllerTNode);
            xmlToTreeNode.Add(controllerNode, controllerTNode);
            treeNodeToXml.Add(controllerTNode, controllerNode);

            XmlNodeList variableConditions = IntegrationKitUtilities.GetXmlNodeList(controllerNode, @".//VariableCondition");
            // A controller without any VariableCondition fails this check, which stops the tree
            // load.
            Utilities.ArgumentNodeListCountGreaterThanZero(variableConditions, "variableConditions");

            for (int j = 0; j < variableConditions.Count; j++)
            {
                LoadVariableConditionInTreeView(variableConditions[j], controllerTNode);
            }
        }

        /// <summary>
        /// Adds a variable condition under its controller, then every Array below it. The global
        /// hot spares group goes in last, so it always follows the arrays.
        /// </summary>
        private void LoadVariableConditionInTreeView(XmlNode variableNode, TreeNode controllerTNode)
        {
            Utilities.ArgumentNotNull(variableNode, "variableNode");
            Utilities.ArgumentNotNull(controllerTNode, "controllerTNode");
            String nodeTitle = Utilities.SetVariableNodeTitle(variableNode);
            Utilities.ArgumentNotNullOrEmpty(nodeTitle, "nodeTitle");

            int imageKey = (int)Utilities.Icon.Variable;
            TreeNode variableTNode = new TreeNode(nodeTitle, imageKey, imageKey);
            variableTNode.Tag = Utilities.NodeType.Variable;
            controllerTNode.Nodes.Add(variableTNode);
            xmlToTreeNode.Add(variableNode, variableTNode);
            treeNodeToXml.Add(variableTNode, variableNode);

            XmlNodeList arrayNodes = IntegrationKitUtilities.GetXmlNodeList(variableNode, @".//Array");
            Utilities.ArgumentNodeListCountGreaterThanZero(arrayNodes, "arrays");

            for (int j = 0; j < arrayNodes.Count; j++)
            {
                LoadArrayInTreeView(arrayNodes[j], variableTNode);
            }

            LoadGlobalHotSparesInTreeView(variableNode, variableTNode);
        }

        /// <summary>
        /// Adds an array node with two group children: the logical drives group first, then the
        /// physical disks group. Either missing XML section is created with defaults before it is
        /// registered.
        /// </summary>
        private void LoadArrayInTreeView(XmlNode arrayNode, TreeNode variableTNode)
        {
            int imageKey = 0;
            Utilities.NodeType type;
            String nodeTitle = Utilities.SetArrayNodeTitle(arrayNode);
            Utilities.ArgumentNotNullOrEmpty(nodeTitle, "nodeTitle");

			// An array counts as JBOD only when its title contains the RAID-none resource text. It
			// then gets the Raid0 icon and the JbodArray tag.
			if (nodeTitle.Contains(Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties.Resources.ArrayBuilder_Text_RaidNone))
			{
				imageKey = (int)Utilities.Icon.Raid0;
				type = Utilities.NodeType.JbodArray;
			}
			else
			{
				imageKey = (int)Utilities.Icon.Array;
				type = Utilities.NodeType.Array;
			}

			TreeNode arrayTNode = new TreeNode(nodeTitle, imageKey, imageKey);
			arrayTNode.Tag = type;
            variableTNode.Nodes.Add(arrayTNode);
            xmlToTreeNode.Add(arrayNode, arrayTNode);
            treeNodeToXml.Add(arrayTNode, arrayNode);

            nodeTitle = Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties.Resources.ArrayBuilder_Text_LogicalDrives;
            imageKey = (int)Utilities.Icon.LogicalDrive;
            TreeNode logicalDrivesTNode = new TreeNode(nodeTitle, imageKey, imageKey);
            arrayTNode.Nodes.Add(logicalDrivesTNode);

            XmlNode logicalDrivesNode = IntegrationKitUtilities.GetXmlNode(arrayNode, @".//LogicalDrives");
			if (logicalDrivesNode == null)
			{
				// AddDefaultLogicalDrive returns the array node, which is searched again for the
				// LogicalDrives element it should now contain.
				arrayNode = AddDefaultLogicalDrive(arrayNode);
				logicalDrivesNode = IntegrationKitUtilities.GetXmlNode(arrayNode, @".//LogicalDrives");
			}
            Utilities.ArgumentNotNull(logicalDrivesNode, "logicalDrivesNode");

            logicalDrivesTNode.Tag = Utilities.NodeType.LogicalDrives;
            xmlToTreeNode.Add(logicalDrivesNode, logicalDrivesTNode);
            treeNodeToXml.Add(logicalDrivesTNode, logicalDrivesNode);
     
            if (logicalDrivesNode.HasChildNodes)
            {
                // Each child of LogicalDrives becomes one logical drive leaf, in document order.
                for (int i = 0; i < logicalDrivesNode.ChildNodes.Count; i++)
                {
                    LoadLogicalDriveInTreeView(logicalDrivesNode.ChildNodes[i], logicalDrivesTNode);
                }
            }
			
			nodeTitle = Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties.Resources.ArrayBuilder_Text_PhysicalDisks;
            imageKey = (int)Utilities.Icon.Disk;
            TreeNode physicalDisksTNode = new TreeNode(nodeTitle, imageKey, imageKey);
            physicalDisksTNode.Tag = Utilities.NodeType.PhysicalDisks;
            arrayTNode.Nodes.Add(physicalDisksTNode);

            XmlNode disksNode = IntegrationKitUtilities.GetXmlNode(arrayNode, @".//Disks");
            if (disksNode == null)
            {
                // Arrays without Disks are normally handled in LoadTreeView. This call supplies
                // one default disk if an array still reaches here without them.
                arrayNode = AddDefaultDisk(arrayNode, Utilities.NodeType.Disk, 1);
                disksNode = IntegrationKitUtilities.GetXmlNode(arrayNode, @".//Disks");
                Utilities.ArgumentNotNull(disksNode, "disksNode");
            }
            xmlToTreeNode.Add(disksNode, physicalDisksTNode);
            treeNodeToXml.Add(physicalDisksTNode, disksNode);

            if (disksNode.HasChildNodes)
            {
                for (int j = 0; j < disksNode.ChildNodes.Count; j++)
                {
                    LoadDiskInTreeView(disksNode.ChildNodes[j], physicalDisksTNode);
                }
                //set the # of disks in array
                physicalDisksTNode.Name = physicalDisksTNode.Name + @" (" + disksNode.ChildNodes.Count + @")";
            }
        }

        /// <summary>
        /// Builds the global hot spares group for one variable condition. GetGlobalHotSparesNode
        /// must return a node with a Disks child, and each child of that Disks becomes a
        /// GlobalHotSpare leaf.
        /// </summary>
        private void LoadGlobalHotSparesInTreeView(XmlNode variableNode, TreeNode variableTNode)
        {
            String nodeTitle = Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties.Resources.ArrayBuilder_Text_GlobalHotSpares;
            Utilities.ArgumentNotNullOrEmpty(nodeTitle, "nodeTitle");
            int imageKey = (int)Utilities.Icon.GlobalHotSpare;
            TreeNode globalHotSparesTNode = new TreeNode(nodeTitle, imageKey, imageKey);

            XmlNode ghsNode = GetGlobalHotSparesNode(variableNode);
            Utilities.ArgumentNotNull(ghsNode, "ghsNode");
            XmlNode ghsDisksNode = IntegrationKitUtilities.GetXmlNode(ghsNode, @".//Disks");
            Utilities.ArgumentNotNull(ghsDisksNode, "ghsDisksNode");

            if (ghsDisksNode.HasChildNodes)
            {
                for (int j = 0; j < ghsDisksNode.ChildNodes.Count; j++)
                {
                    XmlNode ghsDiskNode = ghsDisksNode.ChildNodes[j];
                    nodeTitle = Utilities.SetDiskNodeTitle(ghsDiskNode);
                    imageKey = (int)Utilities.Icon.GlobalHotSpare;
                    TreeNode ghsDiskTNode = new TreeNode(nodeTitle, imageKey, imageKey);
                    ghsDiskTNode.Tag = Utilities.NodeType.GlobalHotSpare;
                    globalHotSparesTNode.Nodes.Add(ghsDiskTNode);
                    xmlToTreeNode.Add(ghsDiskNode, ghsDiskTNode);
                    treeNodeToXml.Add(ghsDiskTNode, ghsDiskNode);
                }
            }
            
            // The group is tagged, attached and registered only after its disk leaves are built.
            // The group maps to the hot spares node, not to its Disks child.
            globalHotSparesTNode.Tag = Utilities.NodeType.GlobalHotSpares;
            variableTNode.Nodes.Add(globalHotSparesTNode);
            xmlToTreeNode.Add(ghsNode, globalHotSparesTNode);
            treeNodeToXml.Add(globalHotSparesTNode, ghsNode);
        }

        /// <summary>
        /// Adds one leaf tagged LogicalDrive under the logical drives group, titled by Utilities,
        /// and registers it in both maps. It has no child nodes.
        /// </summary>
        private void LoadLogicalDriveInTreeView(XmlNode logicalDriveNode, TreeNode logicalDrivesTNode)
        {
            String nodeTitle = null;
            nodeTitle = Utilities.SetLogicalDriveNodeTitle(logicalDriveNode);
            Utilities.ArgumentNotNullOrEmpty(nodeTitle, "nodeTitle");

            int imageKey = (int)Utilities.Icon.LogicalDrive;
            TreeNode logicalDriveTNode = new TreeNode(nodeTitle, imageKey, imageKey);
            logicalDriveTNode.Tag = Utilities.NodeType.LogicalDrive;
            logicalDrivesTNode.Nodes.Add(logicalDriveTNode);
            xmlToTreeNode.Add(logicalDriveNode, logicalDriveTNode);
            treeNodeToXml.Add(logicalDriveTNode, logicalDriveNode);
        }
        #endregion
    }
}
