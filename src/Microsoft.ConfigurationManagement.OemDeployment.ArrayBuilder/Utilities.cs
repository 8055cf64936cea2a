using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;
using Microsoft.ConfigurationManagement.OemDeployment;
using Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties;


namespace Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder
{
    /// <summary>
    /// A collection of utilities used by the Array Builder tool.
    /// </summary>
    static class Utilities
    {
        

        #region Enumerations
        /// <summary>
        /// Node types defined in the schema of the RAID configuration xml file.
        /// </summary>
        internal enum NodeType
        {
            /// <summary>
            /// GetNodeType returns None for anything it does not recognise. GetSpecificXmlNode and
            /// GetXmlNodeFromTree reject None, while GetSpecificTreeNode returns its input for it.
            /// </summary>
            None,
            Controller,
            Variable,
            Array,
            JbodArray,
            LogicalDrives,
            LogicalDrive,
            PhysicalDisks,
            Disk,
            JbodDisk,
            HotSpare,
            AllRemainingDisks,
            GlobalHotSpares,
            GlobalHotSpare,

            //Get Node Parameter
            Self,
            /// <summary>
            /// Self, Adjacent and Parent are not schema types. They only ask the GetSpecific
            /// lookups for a relation of the given node.
            /// </summary>
            Adjacent,
            Parent,
        };

        /// <summary>
        /// Indexes of the tree view images in the dialog's image list.
        /// </summary>
        internal enum Icon
        {
            /// <summary>
            /// Values are indexes into the image list, not ordinals. Index 5 is not used here, and
            /// None shares image 7 with Variable.
            /// </summary>
            Controller = 0,
            Disk = 1,
            GlobalHotSpare = 2,
            Array = 3,
            LogicalDrive = 4,
            Raid0 = 6,
            Variable = 7,
            None = 7,
        };

        #endregion

        #region Constants

        //Size names used in the schema
        internal const string ALL_REMAINING = "AllRemaining";
        internal const string HOT_SPARE_DISK = "HotSpare";
        internal const string GLOBAL_HOT_SPARE_DISK = "GlobalHotSpare";
        internal const string ALL_DISK = "All";

        //Disk types
        internal const string STANDARD_DISK = "Standard";

        //Logical Drive sizes
        internal const string MAXIMUM_SIZE = "Maximum";
        internal const string REMAINING_SPACE = "Remaining";
        internal const string PERCENT_SIZE = "Percent";

        //Logical Drive size measurements
        internal const string GIGABYTE_SHORT = "GB";

        //Drive types
        internal const string DRIVE_MATCH_TYPE_EQUAL = "Equal";
        internal const string DRIVE_MATCH_TYPE_EQUALORGREATER = "EqualOrGreater";

        //Controller Matching attributes
        internal const string CONTROLLER_MATCH_ANY = "Any";
        /// <summary>
        /// Same text as ALL_REMAINING.
        /// </summary>
        internal const string CONTROLLER_MATCH_ALL = "AllRemaining";
        internal const string CONTROLLER_MATCH_SLOT = "Slot";
        internal const string CONTROLLER_MATCH_EMBEDDED = "Embedded";

        //Array types
        internal const string ARRAY_NO_RAID = "None";
        internal const string ARRAY_DYNAMIC = "Dynamic";      

        //Additional Options node types
        internal const string OEM_OPTIONS_CONTROLLER = "ControllerOptions";
        internal const string OEM_OPTIONS_ARRAY = "ArrayOptions";
        internal const string OEM_OPTIONS_LOGICALDRIVE = "LogicalDriveOptions";

        //Conflicting Variable Rule node types
        internal const string RULE_FAILONANY = "FailOnAny";
        internal const string RULE_FAILONFIRST = "FailOnFirst";
        internal const string RULE_FAILONNONE = "FailOnNone";

        //xml node names used to define RAID structure
        internal const string NODETAG_JBODARRAY = "JbodArray";
        internal const string NODETAG_ARRAY = "Array";
        internal const string NODETAG_JBODDISK = "JbodDisk";
        internal const string NODETAG_DISK = "Disk";
        internal const string NODETAG_HOTSPAREDISK = "HotSpareDisk";
        internal const string NODETAG_PHYSICALDISKS = "PhysicalDisks";
        internal const string NODETAG_VARIABLE = "Variable";
        internal const string NODETAG_CONTROLLER = "Controller";
        internal const string NODETAG_GLOBALHOTSPARES = "GlobalHotSpares";
        internal const string NODETAG_GLOBALHOTSPAREDISK = "GlobalHotSpareDisk";
        internal const string NODETAG_LOGICALDRIVES = "LogicalDrives";
        internal const string NODETAG_LOGICALDRIVE = "LogicalDrive";  

        //xml node names used to define RAID structure
        internal const string XMLNODE_CONTROLLER = "Controller";
        internal const string XMLNODE_VARIABLE = "VariableCondition";
        internal const string XMLNODE_ARRAY = "Array";
        internal const string XMLNODE_DISK = "Disk";
        internal const string XMLNODE_GLOBALHOTSPARES = "GlobalHotSpares";
        internal const string XMLNODE_LOGICALDRIVE = "LogicalDrive";
        internal const string XMLNODE_LOGICALDRIVES = "LogicalDrives";
        internal const string XMLNODE_DISKS = "Disks";
        internal const string XMLNODE_ARRAYS = "Arrays";
        internal const string XMLNODE_VARIABLES = "VariableConditions";
        internal const string XMLNODE_CONTROLLERS = "Controllers";

        //xml node names used for xpath queries
        internal const string XPATH_ARRAYBUILDER_SUPPORTEDOPTION_MAXLOGICALDRIVES = ".//ArrayBuilderOptions/SupportedOptions/MaxLogicalDrivesPerArray";
        /// <summary>
        /// These queries embed the literals 'AllRemaining', 'None', 'HotSpare' and 'Maximum' rather
        /// than the constants above, so changing a constant does not change the queries. XPath
        /// comparisons are case-sensitive, unlike the string.Compare checks elsewhere in this
        /// class.
        /// </summary>
        internal const string XPATH_ALL_REMAINING_CONTROLLER_NODE = ".//Controller[@ControllerMatch='AllRemaining']";
        internal const string XPATH_ALL_REMAINING_DISK_NODE = ".//Disk[@Number='AllRemaining']";
        internal const string XPATH_ALL_REMAINING_DISK_NODE_ON_NON_RAID = ".//Array[@RaidLevel='None']//Disk[@Number='AllRemaining']";        
        internal const string XPATH_NON_RAID_ARRAY_NODE = ".//Array[@RaidLevel='None']";
        internal const string XPATH_NON_RAID_ARRAY_DISKS_NODE = ".//Array[@RaidLevel='None']/Disks";
        internal const string XPATH_NON_RAID_ARRAY_DISKS_NODELIST = ".//Array[@RaidLevel='None']//Disk";
        internal const string XPATH_GLOBAL_HOT_SPARES_NODE = ".//GlobalHotSpares";
        /// <summary>
        /// Unlike the other queries, this one starts with // and so searches the whole document,
        /// not just below the node passed in.
        /// </summary>
        internal const string XPATH_GLOBAL_HOT_SPARE_DISKS_NODE = "//GlobalHotSpares/Disks";
        internal const string XPATH_GLOBAL_HOT_SPARE_DISKS_NODELIST = ".//GlobalHotSpares//Disk";
        internal const string XPATH_ARRAYS_NODE = ".//Arrays";
        internal const string XPATH_ARRAY_NODELIST = ".//Array";
        internal const string XPATH_ARRAY_DISKS_NODELIST = ".//Array/Disks/Disk";
        internal const string XPATH_ARRAY_NON_HOTSPARE_DISKS_NODELIST = ".//Disks/Disk[not(@Usage='HotSpare')]";
        internal const string XPATH_ARRAY_HOT_SPARE_DISKS_NODELIST = ".//Array/Disks/Disk[@Usage='HotSpare']";
        internal const string XPATH_LOGICAL_DRIVES_NODE = ".//LogicalDrives";
        internal const string XPATH_LOGICAL_DRIVE_NODELIST = ".//LogicalDrive";
        internal const string XPATH_LOGICAL_DRIVE_DEFAULT_NODE = ".//LogicalDrive[@Size='Maximum']";
        internal const string XPATH_DISKS_NODE = ".//Disks";
        internal const string XPATH_HOT_SPARE_DISKS_NODELIST = ".//Disk[@Usage='HotSpare']";
        internal const string XPATH_DISK_NODELIST = ".//Disk";      
        internal const string XPATH_VARIABLES_NODE = ".//VariableConditions";
        internal const string XPATH_VARIABLE_NODELIST = ".//VariableCondition";
        internal const string XPATH_ARRAYBUILDER_SUPPORTEDOPTION_MAXGHSDISKS = ".//ArrayBuilderOptions/SupportedOptions/MaxGlobalHotSparesPerController";
        internal const string XPATH_ARRAYBUILDER_SUPPORTEDOPTION_MAXHOTSPAREDISKS = ".//ArrayBuilderOptions/SupportedOptions/MaxHotSparesPerArray";
        internal const string XPATH_ARRAYBUILDER_SUPPORTEDOPTION_LOGICALDRIVEPERCENT = ".//ArrayBuilderOptions/SupportedOptions/LogicalDrivePercent";
        
        

        //Characters
        internal const int CHAR_A = 65;
        /// <summary>
        /// CHAR_A and CHAR_Z are the ASCII codes of 'A' and 'Z'.
        /// </summary>
        internal const int CHAR_Z = 90;

        //RAID min disk qty
        internal const int MIN_DRIVES_RAID_0 = 2;
        /// <summary>
        /// Minimum counts of disks other than hot spares per RaidLevel, looked up by
        /// GetRaidMinimumDiskQty. For example, RAID 50 needs 6 and RAID 60 needs 8.
        /// </summary>
        internal const int MIN_DRIVES_RAID_1 = 2;
        internal const int MIN_DRIVES_RAID_5 = 3;
        internal const int MIN_DRIVES_RAID_6 = 4;
        internal const int MIN_DRIVES_RAID_10 = 4;
        internal const int MIN_DRIVES_RAID_50 = 6;
        internal const int MIN_DRIVES_RAID_60 = 8;
        internal const int MIN_DRIVES_RAID_DYNAMIC = 1;
        internal const int MIN_DRIVES_RAID_NONE = 0;

        #endregion

        #region Generic Methods
        /// <summary>
        /// Placeholder for displaying the properties of a specified xml node.
        /// Currently returns an empty string.
        /// </summary>
        /// <param name="node">
        /// System.Xml.XmlNode
        /// </param>
        /// <param name="indent">
        /// string character used to indent the output
        /// </param>
        /// <returns></returns>
        internal static string PrintObjectProperties(XmlNode node, string indent)
        {
            if (node == null)
            {
                return null;
            }
            if (indent == null)
            {
                indent = " ";
            }
            string strOutput = "";

            return strOutput;
        }

        /// <summary>
        /// This method determines the node index value 
        /// relative to the other nodes at the same level in the xml document.
        /// </summary>
        /// <param name="node">
        /// System.Xml.XmlNode
        /// </param>
        /// <returns>
        /// int
        /// </returns>
        internal static int GetXmlNodeIndex(XmlNode node)
        {
            if (node == null)
            {
                throw new ArgumentException("node", Resources.ArrayBuilder_Error_InvalidParameter);
            }

            if (node.ParentNode == null)
            {
                throw new ArgumentException("node", Resources.ArrayBuilder_Error_InvalidParameter);
            }

            //Determine the relative node index by comparing the ChildNodes of the ParentNode
            //with the selected XmlNode
            XmlNodeList childNodes = node.ParentNode.ChildNodes;

            // The index counts every child of the parent, including text, whitespace and comment
            // nodes, not only elements with the same name.
            for (int i = 0; i < childNodes.Count; i++)
            {
                if (childNodes[i].Equals(node))
                {
                    return i;
                }
            }
            throw new ArgumentException("node", Resources.ArrayBuilder_Error_InvalidParameter);
        }
        
        /// <summary>
        /// Fills the contents of a DataGridView (As param) from an XmlNode 
        /// that was read from a RAID configuration xml file
        /// </summary>
        /// <param name="dataGrid">
        /// System.Windows.Forms.DataGridView
        /// </param>
        /// <param name="oemOptionsNode">
        /// System.Xml.XmlNode
        /// </param>
        /// <returns>
        /// System.Windows.Forms.DataGridView
        /// </returns>
        internal static DataGridView FillOptionsDataGrid(DataGridView dataGrid, XmlNode oemOptionsNode,XmlNode selectedOptions)
        {
            if (dataGrid == null)
            {
                throw new ArgumentException(Resources.ArrayBuilder_Error_InvalidParameter, "dataGrid");
            }

            if (oemOptionsNode == null)
            {
                throw new ArgumentException(Resources.ArrayBuilder_Error_InvalidParameter, "oemOptionsNode");
            }

            // Forces the grid on and visible, overriding an earlier OptionsGridEnabled = false.
            dataGrid.Enabled = true;
            dataGrid.Visible = true;


            // One row per child of the options node. Rows are appended and the grid is not cleared
            // first, so each call adds a full set.
            for (int i = 0; i < oemOptionsNode.ChildNodes.Count; i++)
            {
                DataGridViewTextBoxCell textBoxCol1 = new DataGridViewTextBoxCell();
                DataGridViewTextBoxCell textBoxCol3 = new DataGridViewTextBoxCell();
                DataGridViewComboBoxCell comboCol2 = new DataGridViewComboBoxCell();

                //Read attributes before updating cell values
                
                //Cell 1 - Option Name
                textBoxCol1.Value = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(oemOptionsNode.ChildNodes[i], "Name");

                //Cell 3 - Option Description
                textBoxCol3.Value = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(oemOptionsNode.ChildNodes[i], "Description");

                //Cell 2 - Option Value
                comboCol2.Items.Add(Resources.AdditionalOptions_NotUsed);
                // The not-used entry added above is always item 0. GetOptionsDataGridValues leaves
                // out rows still set to it.
                XmlNodeList nodelist = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlNodeList(oemOptionsNode.ChildNodes[i], "./OptionValue");
                int optionValueCount;
                
                if (nodelist != null)
                {                  
                    for (optionValueCount = 0; optionValueCount < nodelist.Count; optionValueCount++)
                    {
                        comboCol2.Items.Add(IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(nodelist[optionValueCount], "Name"));
                    }
                }

                // The default applies only when it names one of the listed values; otherwise the
                // value cell stays null.
                XmlNode defaultOptionNode = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlNode(oemOptionsNode.ChildNodes[i], "./DefaultOption");
                string strDefaultValue;
                if (defaultOptionNode != null)
                {
                    strDefaultValue = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(defaultOptionNode, "Name");
                    if (!string.IsNullOrEmpty(strDefaultValue) && comboCol2.Items.Contains(strDefaultValue))
                    {
                        comboCol2.Value = strDefaultValue;
                    }
                }

                //Check for user selected values
                if (selectedOptions != null)
                {
                    // A saved value overrides the default, and unlike the default it is not
                    // checked against the combo's items.
                    XmlNode customOptionNode = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlNode(selectedOptions
                        ,"./Option[@Name='"+textBoxCol1.Value+"']");

                    if (customOptionNode != null)
                    {
                        string strCustomValue = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(customOptionNode, "Value");
                        if (!string.IsNullOrEmpty(strCustomValue))
                        {
                            comboCol2.Value = strCustomValue;
                        }
                    }
                }

                // Cell order must be name, value, description to match the grid columns, because
                // GetOptionsDataGridValues reads cells 0 and 1 by position.
                DataGridViewRow row = new DataGridViewRow();
                row.Cells.Add(textBoxCol1);
                row.Cells.Add(comboCol2);
                row.Cells.Add(textBoxCol3);
                dataGrid.Rows.Add(row);
            }
            
            return dataGrid;
        }

        /// <summary>
        /// This method will read the contents of a DataGridView, parse the contents and
        /// write them to an XmlNode structure used by RAID configuration xml files.
        /// </summary>
        /// <param name="dataGrid">
        /// DataGridViewIndex
        /// </param>
        /// <param name="elementName">
        /// string - Name of the xml node that will be written to the XmlDocument
        /// </param>
        /// <returns>System.Xml.XmlNode</returns>
        internal static XmlNode GetOptionsDataGridValues(DataGridView dataGrid, string elementName)
        {
            if (dataGrid == null)
            {
                throw new ArgumentException("dataGrid", Resources.ArrayBuilder_Error_InvalidParameter);
            }
            if (string.IsNullOrEmpty(elementName))
            {
                throw new ArgumentException("elementName", Resources.ArrayBuilder_Error_InvalidParameter);
            }

            DataGridViewRowCollection rows = dataGrid.Rows;
                
            // An empty grid throws rather than returning null; OptionsValues checks RowCount
            // before calling.
            if ((rows != null) && (rows.Count > 0))
            {
                //Create new XmlDocument from the contents of the DataGrid
                XmlDocument oemOptionsDocument = new XmlDocument();
                XmlNode returnNode = null;
                XmlElement rootOemOptions = oemOptionsDocument.CreateElement(elementName);
               
                for (int rowIndex = 0; rowIndex < rows.Count; rowIndex++)
                {
                    // An Option element is made for every row but appended only when the row has a
                    // name and a value other than the not-used entry, compared case-insensitively.
                    XmlElement optionElement = oemOptionsDocument.CreateElement("Option");
                    
                    if (rows[rowIndex].Cells[0].Value != null)
                    {
                        optionElement.SetAttribute("Name", rows[rowIndex].Cells[0].Value.ToString());
        
                        //Only write to xml if not set to NOT_USED
                        if (rows[rowIndex].Cells[1].Value != null &&
                            string.Compare(rows[rowIndex].Cells[1].Value.ToString(),
                            Resources.AdditionalOptions_NotUsed, StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            optionElement.SetAttribute("Value", rows[rowIndex].Cells[1].Value.ToString());                        
                            rootOemOptions.AppendChild(optionElement);
                        }                     
                    }
                }

                // Returns null when no row qualified, so a grid left entirely unused yields no
                // node rather than an empty element. The element belongs to a new XmlDocument and
                // is not attached to it, so it must be imported before being inserted into another
                // document.
                returnNode = rootOemOptions;
                if (returnNode != null && returnNode.HasChildNodes)
                {
                    return returnNode;
                }
                else
                {
                    return null;
                }
            }                   
               throw new ArgumentException("dataGrid.Rows", 
                                            Resources.ArrayBuilder_Error_InvalidParameter);                       
        }

        /// <summary>
        /// This function manages a Message Box that displays all Exception messages and stack 
        /// plus any Data exception data that may be available.
        /// </summary>
        /// <param name="message">
        /// string - User supplied message
        /// </param>
        /// <param name="caption">
        /// string
        /// </param>
        /// <param name="method">
        /// System.Reflection.MethodInfo.GetCurrentMethod()
        /// </param>
        internal static void ShowErrorMessage(string message, string caption, MethodBase method)
        {
            //Get all available Method details
            string strMethodSignature = null;
            // The method name and parameter list are appended to the message to show where the
            // error came from.
            if (method != null)
            {
                strMethodSignature = strMethodSignature + "\n Method name: " + method.Name;
                ParameterInfo[] parameters = method.GetParameters();
                if (parameters != null)
                {
                    strMethodSignature += "\n Parameters: ";
                    foreach (ParameterInfo p in parameters)
                    {
                        strMethodSignature = strMethodSignature + "\n  Name: '" + p.Name + "'  \tType:   \t" + p.ParameterType;
                    }
                
                }
                
                message += strMethodSignature;
            }

            //Check for empty caption
            if (string.IsNullOrEmpty(caption))
            {
                caption = string.Empty;
            }

            //Show Message Box
            MessageBox.Show(message, 
                            caption, 
                            MessageBoxButtons.OK, 
                            MessageBoxIcon.Error,
                            MessageBoxDefaultButton.Button1, 
                            MessageBoxOptions.ServiceNotification);
            
        }

        /// <summary>
        /// This function manages a notification type Message Box.
        /// </summary>
        /// <param name="message">
        /// string - User supplied message
        /// </param>
        /// <param name="caption">
        /// string
        /// </param>
        internal static DialogResult ShowNotificationMessage(string message, string caption)
        {
            if (string.IsNullOrEmpty(caption))
            {
                caption = string.Empty;
            }

            return MessageBox.Show(message, caption, MessageBoxButtons.OK,
                            MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                            MessageBoxOptions.DefaultDesktopOnly);
        }

        /// <summary>
        /// This function displays the input message and gets a response from the user in the form of a MessageBox dialog.
        /// </summary>
        /// <param name="message">
        /// string
        /// </param>
        /// <param name="caption">
        /// string
        /// </param>
        /// <returns>
        /// DialogResult
        /// </returns>
        internal static DialogResult GetUserResponseYesNo(string message, string caption)
        {
            // An empty caption falls back to the warning title, whereas the notification box
            // leaves it empty.
            if(string.IsNullOrEmpty(caption))
            {
                caption = Resources.Text_Warning;
            }

            // No is the default button, so pressing Enter does not confirm.
            return MessageBox.Show(message, caption, MessageBoxButtons.YesNo,
                                   MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2,
                                   MessageBoxOptions.DefaultDesktopOnly);             
        }

        /// <summary>
        /// This function displays the input message and gets a response from the user in the form of a MessageBox dialog.
        /// </summary>
        /// <param name="message">
        /// string
        /// </param>
        /// <param name="caption">
        /// string
        /// </param>
        /// <returns>
        /// DialogResult
        /// </returns>
        internal static DialogResult GetUserResponseYesNoCancel(string message, string caption)
        {
            if (string.IsNullOrEmpty(caption))
            {
                caption = Resources.Text_Warning;
            }

            // Cancel is the default button, so pressing Enter neither accepts nor rejects.
            return MessageBox.Show(message, caption, MessageBoxButtons.YesNoCancel,
                                   MessageBoxIcon.Warning, MessageBoxDefaultButton.Button3,
                                   MessageBoxOptions.DefaultDesktopOnly);
        }

        /// <summary>
        /// This function accepts an XmlNode and a desired NodeType and returns the appropriate node.
        /// </summary>
        /// <param name="selectedNode">
        /// XmlNode
        /// </param>
        /// <param name="nodeToGet">
        /// NodeType - Specify the NodeType you desire (Assuming these NodeType values)
        /// </param>
        /// <returns>
        /// XmlNode
        /// </returns>
        internal static XmlNode GetSpecificXmlNode(XmlNode selectedNode, NodeType nodeToGet)
        {
            // Returns null when no matching node is found, and for any type without a case here,
            // such as PhysicalDisks or HotSpare.
            XmlNode returnNode = null;
            ArgumentNotNull(selectedNode, "selectedNode");
            
            if (nodeToGet == Utilities.NodeType.None)
            {
                throw new ArgumentException (Resources.ArrayBuilder_Error_InvalidParameter, "nodeToGet");
            }

            switch (nodeToGet)
            {
                case Utilities.NodeType.Self:
                    returnNode = selectedNode;
                    break;
                case Utilities.NodeType.Disk:
                    // The leading .// makes the step start from the node and all its descendants.
                    // The query therefore matches enclosing Disk elements and also Disk elements
                    // below the node.
                    returnNode =IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlNode(selectedNode, ".//ancestor-or-self::Disk");
                    break;
                case Utilities.NodeType.Array:
                    returnNode = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlNode(selectedNode, ".//ancestor-or-self::Array");
                    break;
                // Returns the first non-RAID array in the whole enclosing condition, not
                // necessarily one that holds the node.
                case Utilities.NodeType.JbodArray:
                    //Looks like children of above axis cannot be selected, as such, we need to get to the variable level
                    //and select descendants from there
                    returnNode = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlNode(selectedNode, 
                        ".//ancestor-or-self::VariableCondition//descendant::Array[@RaidLevel='None']");
                    break;
                case Utilities.NodeType.GlobalHotSpares:
                    //Looks like children of above axis cannot be selected, as such, we need to get to the variable level
                    //and select descendants from there
                    returnNode = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlNode(selectedNode,
                        ".//ancestor-or-self::VariableCondition//descendant::GlobalHotSpares");                   
                    break;
                case Utilities.NodeType.LogicalDrive:
                    returnNode = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlNode(selectedNode, ".//ancestor-or-self::LogicalDrive");
                    break;
                case Utilities.NodeType.Variable:
                    returnNode =IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlNode(selectedNode, ".//ancestor-or-self::VariableCondition");
                    break;
                case Utilities.NodeType.Controller:
                    returnNode = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlNode(selectedNode, ".//ancestor-or-self::Controller");
                    break;
                case Utilities.NodeType.Parent:
                    if (selectedNode.ParentNode != null)
                    {
                        returnNode = selectedNode.ParentNode;
                    }
                    break;
                // Prefers the previous sibling, then the next, then the parent, so an only child
                // gives its parent. Siblings are any node kind, so kept whitespace or comment
                // nodes count.
                case Utilities.NodeType.Adjacent:
                    if (selectedNode.PreviousSibling != null)
                    {
                        returnNode = selectedNode.PreviousSibling;
                    }
                    else if (selectedNode.NextSibling != null)
                    {
                        returnNode = selectedNode.NextSibling;
                    }
                    else
                    {
                        returnNode = selectedNode.ParentNode;
                    }
                    break;
                default:
                    returnNode = null;
                    break;

            }

            return returnNode;
        }

        /// <summary>
        /// This function accepts an XmlNode and a requested NodeType then returns the XmlNode type requested as a TreeNode
        /// </summary>
        /// <param name="node">
        /// XmlNode
        /// </param>
        /// <param name="xmlToTree">
        /// Dictionary of (XmlNode TreeNode) pairs
        /// </param>
        /// <param name="nodeToGet">
        /// NodeType
        /// </param>
        /// <returns></returns>
        internal static TreeNode GetSpecificTreeNodeFromXml(XmlNode node, Dictionary<XmlNode, TreeNode> xmlToTree, NodeType nodeToGet)
        {
            if (node == null)
            {
                throw new ArgumentException (Resources.ArrayBuilder_Error_InvalidParameter, "node");              
            }
            if (node.ParentNode == null)
            {
                throw new ArgumentException (Resources.ArrayBuilder_Error_InvalidParameter, "node.ParentNode");
            }
     
            NodeType typeOfNode = Utilities.GetNodeType(node);            
            TreeNode returnTreeNode = null;
            TreeNode selfTreeNode = null;
            // The node must already be in xmlToTree; a missing entry throws.
            if (!xmlToTree.TryGetValue(node, out selfTreeNode))
            {
                throw new ArgumentException(Resources.ArrayBuilder_Error_InvalidParameter, "selfNode");                
            }

            XmlNode appropriateAncestorNode = GetSpecificXmlNode(node, nodeToGet);
            // A null result from the XML lookup throws here.
            ArgumentNotNull(appropriateAncestorNode, "ancestorNode");
            
            // Null is returned only when the XML node found has no tree node in the map.
            if (xmlToTree.TryGetValue(appropriateAncestorNode, out returnTreeNode))
            {
                return returnTreeNode;
            }         
            
            //Should be null if self selection, no available sibling or other appropriate early exit
            //note: no siblings are defined as having 1 child, that child being the default from initial startup
            return null;
        }

        /// <summary>
        /// This function accepts a TreeNode and a requested NodeType then returns TreeNode (Initially passed TreeNode)
        /// </summary>
        /// <param name="treeNode"></param>
        /// <param name="nodeToGet"></param>
        /// <returns></returns>
        internal static TreeNode GetSpecificTreeNode(TreeNode treeNode, NodeType nodeToGet)
        {
            if (treeNode == null)
            {
                throw new ArgumentException(Resources.ArrayBuilder_Error_InvalidParameter, "treeNode");
            }

            // None is a no-op here, whereas GetSpecificXmlNode throws on it.
            if (nodeToGet == NodeType.None)
            {
                return treeNode;
            }

            // Direct cast: a Tag that is not a NodeType throws InvalidCastException, and a null
            // Tag throws NullReferenceException.
            NodeType nodeOfInterest = (NodeType)treeNode.Tag;

            // Each slot stays null unless the node's own type fixes it. For example, a Disk has no
            // logical drive, so asking a Disk for LogicalDrive returns null.
            TreeNode diskTreeNode = null;
            TreeNode disksTreeNode = null;
            TreeNode arrayTreeNode = null;
            TreeNode jbodArrayTreeNode = null;
            TreeNode logicalDriveTreeNode = null;
            TreeNode logicalDrivesTreeNode = null;
            TreeNode ghsTreeNode = null;
            TreeNode variableTreeNode = null;
            TreeNode controllerTreeNode = null;

            //Determine initial relationships based on initial node 
            if (nodeOfInterest == NodeType.Controller)
            {
                controllerTreeNode = treeNode;
            }
            else if (nodeOfInterest == NodeType.Variable)
            {
                ArgumentNotNull(treeNode.Parent, "treeNode.Parent");
                controllerTreeNode = treeNode.Parent;
                variableTreeNode = treeNode;
            }
            else if (nodeOfInterest == NodeType.Array)
            {
                // Ancestors are taken by fixed depth in the tree: Controller, then Variable, then
                // Array, then LogicalDrives or PhysicalDisks, then a drive or disk. Only the
                // topmost ancestor is passed to ArgumentNotNull.
                ArgumentNotNull(treeNode.Parent.Parent, "treeNode.Parent.Parent");
                controllerTreeNode = treeNode.Parent.Parent;
                variableTreeNode = treeNode.Parent;
                arrayTreeNode = treeNode;
            }
            else if (nodeOfInterest == NodeType.JbodArray)
            {
                ArgumentNotNull(treeNode.Parent.Parent, "treeNode.Parent.Parent");
                controllerTreeNode = treeNode.Parent.Parent;
                variableTreeNode = treeNode.Parent;
                jbodArrayTreeNode = treeNode;
            }
            else if (nodeOfInterest == NodeType.LogicalDrives)
            {
                ArgumentNotNull(treeNode.Parent.Parent.Parent, "treeNode.Parent.Parent.Parent");
                controllerTreeNode = treeNode.Parent.Parent.Parent;
                variableTreeNode = treeNode.Parent.Parent;
                arrayTreeNode = treeNode.Parent;
                logicalDrivesTreeNode = treeNode;
            }
            else if (nodeOfInterest == NodeType.LogicalDrive)
            {
                ArgumentNotNull(treeNode.Parent.Parent.Parent.Parent, "treeNode.Parent.Parent.Parent.Parent");
                controllerTreeNode = treeNode.Parent.Parent.Parent.Parent;
                variableTreeNode = treeNode.Parent.Parent.Parent;
                arrayTreeNode = treeNode.Parent.Parent;
                logicalDrivesTreeNode = treeNode.Parent;
                logicalDriveTreeNode = treeNode;

               
            }
            else if (nodeOfInterest == NodeType.PhysicalDisks)
            {
                ArgumentNotNull(treeNode.Parent.Parent.Parent, "treeNode.Parent.Parent.Parent");
                controllerTreeNode = treeNode.Parent.Parent.Parent;
                variableTreeNode = treeNode.Parent.Parent;
                arrayTreeNode = treeNode.Parent;
                disksTreeNode = treeNode;
            }
            else if(nodeOfInterest == NodeType.AllRemainingDisks || nodeOfInterest == NodeType.Disk ||
                    nodeOfInterest == NodeType.HotSpare || nodeOfInterest == NodeType.JbodDisk)
            {
                // All disk kinds sit at the same depth. Only the grandparent slot differs:
                // JbodArray for JBOD disks, Array for the rest.
                ArgumentNotNull(treeNode.Parent.Parent.Parent.Parent, "treeNode.Parent.Parent.Parent.Parent");
                controllerTreeNode = treeNode.Parent.Parent.Parent.Parent;
                variableTreeNode = treeNode.Parent.Parent.Parent;
                disksTreeNode = treeNode.Parent;
                diskTreeNode = treeNode;
                if (nodeOfInterest == Utilities.NodeType.JbodDisk)
                {
                    jbodArrayTreeNode = treeNode.Parent.Parent;
                }
                else
                {
                    arrayTreeNode = treeNode.Parent.Parent;
                }                
             }
            else if (nodeOfInterest == NodeType.GlobalHotSpares)
            {
                // GlobalHotSpares hangs directly under the variable node, one level higher than an
                // array's disk list.
                ArgumentNotNull(treeNode.Parent.Parent, "treeNode.Parent.Parent");
                controllerTreeNode = treeNode.Parent.Parent;
                variableTreeNode = treeNode.Parent;
                ghsTreeNode = treeNode;                
            }
            else if (nodeOfInterest == NodeType.GlobalHotSpare)
            {
                // Global hot spares have no array, so Array and JbodArray stay null.
                ArgumentNotNull(treeNode.Parent.Parent.Parent, "treeNode.Parent.Parent.Parent");
                controllerTreeNode = treeNode.Parent.Parent.Parent;
                variableTreeNode = treeNode.Parent.Parent;
                ghsTreeNode = treeNode.Parent;
                diskTreeNode = treeNode;
            }
            else
            {
                // Any other tag, including None, throws.
                throw new ArgumentException(Resources.ArrayBuilder_Error_InvalidParameter, "treeNode");                
            }


            //Try to find the appropriate TreeNode in the Ancestry
            //Double-check Node Hierarchy based on nodeToGet relationship
            switch (nodeToGet)
            {
                case NodeType.Self:
                    return treeNode;
                case NodeType.Disk:
                    return diskTreeNode;
                case NodeType.Array:
                    return arrayTreeNode;
                case NodeType.JbodArray:
                    return jbodArrayTreeNode;
                case NodeType.PhysicalDisks:
                    return disksTreeNode;
                case NodeType.LogicalDrive:
                    return logicalDriveTreeNode;
                case NodeType.LogicalDrives:
                    return logicalDrivesTreeNode;
                case NodeType.GlobalHotSpares:
                    return ghsTreeNode;
                case NodeType.Variable:
                    return variableTreeNode;
                case NodeType.Controller:
                    return controllerTreeNode;
                // Parent and Adjacent follow the real tree links, so they do not depend on the
                // fixed depths above.
                case NodeType.Parent:
                    if (treeNode.Parent == null)
                    {
                        return null;
                    }
                    else
                    {
                        return treeNode.Parent;
                    }
                // Same order as the XML version: previous sibling, then next, then parent.
                case NodeType.Adjacent:
                    if (treeNode.PrevNode != null)
                    {
                        return treeNode.PrevNode;
                    }
                    else if (treeNode.NextNode != null)
                    {
                        return treeNode.NextNode;
                    }
                    else
                    {
                        return treeNode.Parent;
                    }
                // Yields the node only when it is itself an AllRemainingDisks node; it never
                // searches up or down.
                case NodeType.AllRemainingDisks:
                    if (nodeOfInterest == NodeType.AllRemainingDisks)
                    {
                        return treeNode;
                    }
                    return null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// This function retrieves and return the Sibling to the XmlNode passed to it.
        /// </summary>
        /// <param name="node">The node whose sibling you would like</param>
        /// <returns>
        /// XmlNode
        /// </returns>
        internal static XmlNode GetSibling(XmlNode node)
        {
            if (node == null)
            {
                return null;
            }

            // Unlike the Adjacent lookup, this does not fall back to the parent, so an only child
            // gives null.
            if (node.PreviousSibling != null)
            {
                return node.PreviousSibling;
            }
            else if (node.NextSibling != null)
            {
                return node.NextSibling;
            }

            return null;
        }

        /// <summary>
        /// This function accepts a TreeNode and a Dictionary of XmlNodes and TreeNodes and returns the associated XmlNode
        /// of the passed TreeNode.
        /// </summary>
        /// <param name="treeToXml"></param>
        /// <param name="treeNode"></param>
        /// <param name="nodeToGet"></param>
        /// <returns></returns>
        internal static XmlNode GetXmlNodeFromTree(Dictionary<TreeNode, XmlNode> treeToXml, TreeNode treeNode, NodeType nodeToGet)
        {
            ArgumentNotNull(treeNode, "treeNode");
            ArgumentNotNull(treeToXml, "treeToXml");
            
            if (nodeToGet == Utilities.NodeType.None)
            {
                throw new ArgumentException(Resources.ArrayBuilder_Error_InvalidParameter, "nodeToGet");
            }
            
            XmlNode selectedXmlNode = null;
           
            // A tree node with no XML mapping returns null rather than throwing.
            if (!treeToXml.TryGetValue(treeNode, out selectedXmlNode))
            {
               return null;
            }


            return Utilities.GetSpecificXmlNode(selectedXmlNode, nodeToGet);
        }

        /// <summary>
        /// This function manages a Message Box that displays all Exception messages and stack 
        /// plus any Data exception data that may be available.
        /// </summary>
        /// <param name="ex">
        /// System.Exception Object
        /// </param>
        /// <param name="method">
        /// System.Reflection.MethodInfo.GetCurrentMethod()
        /// </param>
        internal static void ShowExceptionMessage(Exception ex,MethodBase method)
        {
            string stMsg = null;
            // Nothing is shown for a null exception.
            if (ex == null)
            {
                return;
            }
            //Create full message
            stMsg = "\n\nex object type:\t" + ex.GetType() +
                    "\n\nMessage:       \t" + ex.Message +
                    "\n\nStackTrace:    \t" + ex.StackTrace +
                    "\n\nData:          \t" + ex.Data +
                    "\n\nSource:        \t" + ex.Source +
                    "\n\nTargetSite:    \t" + ex.TargetSite +
                    "\n\nBaseException: \t" + ex.GetBaseException();
           

            //Get all available Method details
            if (method != null)
            {
                stMsg = stMsg + "\n\n Method name: " + method.Name;
                ParameterInfo[] parameters = method.GetParameters();
                if (parameters != null)
                {
                    stMsg += "\n Parameters: ";
                    foreach (ParameterInfo p in parameters)
                    {
                         stMsg = stMsg + "\n  Name: '" + p.Name + "'  \tType:   \t" + p.ParameterType;
                    }
                
                }
            }

           
            MessageBox.Show(stMsg, string.Empty, MessageBoxButtons.OK,
                            MessageBoxIcon.Error, MessageBoxDefaultButton.Button1,
                            MessageBoxOptions.ServiceNotification);
        }

        /// <summary>
        /// This function accepts the XmlNode of the the Controller element and set the title accordingly
        /// based on the associated xml attributes.
        /// </summary>
        /// <param name="controllerNode"></param>
        internal static string SetControllerNodeTitle(XmlNode controllerNode)
        {
            //Validate input
            if (controllerNode == null)
            {
                throw new ArgumentException(Resources.ArrayBuilder_Error_InvalidParameter, "controllerNode");
            }

            string name = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(controllerNode, "Name");
            string title = null;

            // When the Name lookup gives null, the method returns null and builds no title.
            if (name != null)
            {
                // SlotNumber takes precedence over ControllerMatch. For example, Name "c1" with
                // SlotNumber 3 gives "[c1] " plus the slot text and " 3".
                string slotNum = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(controllerNode, "SlotNumber");
                string controllerMatch = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(controllerNode, "ControllerMatch");

                //Determine controller type
                if (!string.IsNullOrEmpty(slotNum))
                {
                    // non-PCI controller
                    if (string.Compare(slotNum, CONTROLLER_MATCH_EMBEDDED, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        title = Resources.ArrayBuilder_Text_EmbeddedController;
                    }
                    else
                    {
                        title = Resources.ArrayBuilder_Text_ControllerInSlot + " " + slotNum;
                    }
                }
                else if (!string.IsNullOrEmpty(controllerMatch))
                {
                    // generic controller
                    if (string.Compare(controllerMatch, CONTROLLER_MATCH_ANY, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        string diskQty = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(controllerNode, "NumberOfDisks");
                        // Only DiskMatch Equal gives the equal-count text. Any other DiskMatch,
                        // including none, reads as "equal or greater".
                        string diskMatch = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(controllerNode, "DiskMatch");

                        //Check exact number of drives
                        if (string.Compare(diskMatch, DRIVE_MATCH_TYPE_EQUAL, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            title = Resources.ArrayBuilder_Text_AnyController + " " + Resources.ArrayBuilder_Text_EqDisks +
                                diskQty + " " + Resources.ArrayBuilder_Text_Disks.ToLower(CultureInfo.CurrentCulture);
                        }
                        else
                        {
                            title = Resources.ArrayBuilder_Text_AnyController + " " + Resources.ArrayBuilder_Text_EqOrGreaterDisks +
                                diskQty + " " + Resources.ArrayBuilder_Text_Disks.ToLower(CultureInfo.CurrentCulture);
                        }
                    }
                    else
                    { //all remaining controllers             
                        // Any non-empty ControllerMatch other than Any is titled as all remaining
                        // controllers. With neither attribute set, the title is just the bracketed
                        // name.
                        title = Resources.ArrayBuilder_Text_AllRemainingControllers;
                    }
                }
               
                //Add Controller Name to Title
                title = "[" + name + "] " + title;
            }
            return title;

        }

        /// <summary>
        /// This function determines the title for the Variable node type based on 
        /// the conditions selected in the Variable-based Configuration Condition.
        /// </summary>
        /// <param name="xmlNode"></param>
        /// <returns>
        /// string
        /// </returns>
        internal static string SetVariableNodeTitle(XmlNode xmlNode)
        {
            //Validate input


            if (xmlNode == null)
            {
                throw new ArgumentException(Resources.ArrayBuilder_Error_InvalidParameter, "xmlNode");
            }

            string varName = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(xmlNode, "VariableName");
            string title = string.Empty;

            // A condition with no variable name is the default condition. IsDefaultVariableNode
            // compares against this exact text.
            if (string.IsNullOrEmpty(varName))
            {
                title = Resources.ArrayBuilder_Text_WhereVariableNotSet;
            }
            else
            {
                string varValue = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(xmlNode, "VariableValue");
                string varOperator = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(xmlNode, "ComparisonOperator");
                string resStringOperator = IntegrationDevelopmentKit.IntegrationKitUtilities.GetLocalizedOperator(varOperator);                
                // IsNull takes no operand, so the value is left out of the title.
                if (string.Compare(varOperator, "IsNull", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    title = Resources.ArrayBuilder_Text_WhereVariable + " '" + varName + "' " + resStringOperator;
                }
                else
                {
                    title = Resources.ArrayBuilder_Text_WhereVariable + " '" + varName + "' " + resStringOperator + " '" + varValue + "'";
                }
            }
            return title;
        }

        /// <summary>
        /// This method accepts an array xml node and sets the appropriate title.
        /// </summary>
        /// <param name="arrayXmlNode"></param>
        /// <returns></returns>
        internal static string SetArrayNodeTitle(XmlNode arrayXmlNode)
        {
            //Validate input
            if (arrayXmlNode == null)
            {
                throw new ArgumentException(Resources.ArrayBuilder_Error_InvalidParameter, "arrayXmlNode");
            }

            // Name and RaidLevel are both required; either one missing or empty throws.
            string arrayName = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(arrayXmlNode, "Name");
            if (string.IsNullOrEmpty(arrayName))
            {
                throw new ArgumentException(Resources.ArrayBuilder_Error_InvalidParameter, "arrayName");
            }

            string arrayRaid = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(arrayXmlNode, "RaidLevel");
            if(string.IsNullOrEmpty(arrayRaid))
            {
                throw new ArgumentException(Resources.ArrayBuilder_Error_InvalidParameter, "arrayRaid");
            }
            
            string title = Resources.ArrayBuilder_Text_Array + " " + arrayName + " - ";

            // The switch is case-sensitive, whereas GetNodeType treats "none" in any case as a
            // JBOD array.
            switch (arrayRaid)
            {
                case "0":
                    title += Resources.ArrayBuilder_Text_Raid0;
                    break;
                case "1":
                    title += Resources.ArrayBuilder_Text_Raid1;
                    break;
                case "5":
                    title += Resources.ArrayBuilder_Text_Raid5;
                    break;
                case "6":
                    title += Resources.ArrayBuilder_Text_Raid6;
                    break;
                case "10":
                    title += Resources.ArrayBuilder_Text_Raid10;
                    break;
                case "50":
                    title += Resources.ArrayBuilder_Text_Raid50;
                    break;
                case "60":
                    title += Resources.ArrayBuilder_Text_Raid60;
                    break;
                case ARRAY_DYNAMIC:
                    title += Resources.ArrayBuilder_Text_RaidDynamic;
                    break;
                case ARRAY_NO_RAID:
                    // For a JBOD array the whole title is replaced, so the array name is dropped.
                    title = Resources.ArrayBuilder_Text_RaidNone;
                    break;
                // Unrecognised levels still get a title rather than throwing.
                default:
                    title += Resources.ArrayBuilder_Text_RaidUnknown;
                    break;
            }

            return title;

        }

        /// <summary>
        /// This function accepts the XmlNode of the LogicalDrive element and sets the title accordingly
        /// based on the associated xml attributes.
        /// </summary>
        /// <param name="logicalDriveNode"></param>
        /// <returns>
        /// string
        /// </returns>
        internal static string SetLogicalDriveNodeTitle (XmlNode logicalDriveNode)
        {
            if (logicalDriveNode == null)
            {
                throw new ArgumentException(Resources.ArrayBuilder_Error_InvalidParameter, "logicalDriveNode");
            }

            if (logicalDriveNode.ParentNode == null)
            {
                throw new ArgumentException(Resources.ArrayBuilder_Error_InvalidParameter, "logicalDriveNode");
            }
            
            //Make sure the parent holds LogicalDrive elements
            XmlNodeList tabPages = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlNodeList(logicalDriveNode.ParentNode, XPATH_LOGICAL_DRIVE_NODELIST);
            if (tabPages == null || tabPages.Count == 0)
            {
                throw new ArgumentException(Resources.ArrayBuilder_Error_InvalidParameter, "logicalDriveNode.Parent");
            }

            //set the prefix of the title
            string title = string.Empty;

            //Get the attributes of the LogicalDrive xml element 
            string numProperty = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(logicalDriveNode, "Number");
            string sizeProperty = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(logicalDriveNode, "Size");
            string typeProperty = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(logicalDriveNode, "Type");

            if (!string.IsNullOrEmpty(sizeProperty))
            {
                // Maximum and Remaining both get the remaining-space text.
                if (string.Compare(sizeProperty, MAXIMUM_SIZE, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    title = string.Format(Resources.ArrayBuilder_Text_LogicalDrive_RemainingSpace, numProperty);
                }
                else if (string.Compare(sizeProperty, REMAINING_SPACE, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    title = string.Format(Resources.ArrayBuilder_Text_LogicalDrive_RemainingSpace, numProperty);
                }
                else if (string.Compare(typeProperty, PERCENT_SIZE, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    title = string.Format(Resources.ArrayBuilder_Text_LogicalDrive_Percent, numProperty, sizeProperty);
                }
                else
                {
                    // Whole-number sizes are shown with group separators. For example, 1500 shows
                    // as "1,500" under en-US. Other text is shown as stored.
                    int sizeNumber = 0;
                    if (int.TryParse(sizeProperty, out sizeNumber))
                    {
                        sizeProperty = sizeNumber.ToString("n0", CultureInfo.CurrentCulture);
                    }

                    title = string.Format(Resources.ArrayBuilder_Text_LogicalDrive_GigabyteShort, numProperty, sizeProperty);
                }
            }
            else
            {
                title = Resources.ArrayBuilder_Text_LogicalDrive + " " + numProperty + " (" +
                        Resources.ArrayBuilder_Text_Unknown + ")";
            }

            return title;

        }

        /// <summary>
        /// This function sets the TreeNode title of a Physical Disk based on the type of Array this drive is used in.
        /// </summary>
        /// <param name="diskNode"></param>
        /// <returns></returns>
        internal static string SetDiskNodeTitle(XmlNode diskNode)
        {
            //Validate input
            
            if (diskNode == null)
            {
                throw new ArgumentException(Resources.ArrayBuilder_Error_InvalidParameter, "diskNode");
            }

            // The grandparent is taken as the container, which assumes Disk sits inside a Disks
            // element under an Array or GlobalHotSpares element.
            XmlNode arrayNode = diskNode.ParentNode.ParentNode;
            string strElementType;
            if (arrayNode != null)
            {
                strElementType = arrayNode.Name.ToString();
            }
                      
            string numProperty = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(diskNode, "Number");
            string useProperty = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(diskNode, "Usage");
            string title = string.Empty;           

            //We may have a "Usage=Standard" attribute that is READ/WRITE-ONLY that we should ignore
            if (!string.IsNullOrEmpty(numProperty))
            {
                // StartsWith, not equality, so any Number beginning with AllRemaining is titled as
                // all remaining disks.
                if (numProperty.StartsWith(ALL_REMAINING, 
                        StringComparison.OrdinalIgnoreCase))
                {                  

                   title = Resources.ArrayBuilder_Text_AllRemainingDisks;
                }
                else
                {
                    title = Resources.ArrayBuilder_Text_Disk + " " + numProperty;
                }
            }

            //Append hte usage type
            if (!string.IsNullOrEmpty(useProperty))
            {
                //Check what type of Array
                if (Utilities.GetNodeType(arrayNode) == NodeType.Array ||
                    Utilities.GetNodeType(arrayNode) == NodeType.JbodArray)
                {
                    // Inside an array only the HotSpare usage is shown; Standard and other usages
                    // add nothing.
                    if (string.Compare(useProperty, HOT_SPARE_DISK, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        useProperty = Resources.ArrayBuilder_Text_HotSpare;
                        title = title + " - " + useProperty;
                    }
                }
                else if (Utilities.GetNodeType(arrayNode) == NodeType.GlobalHotSpares)
                {
                    // Under global hot spares, any non-empty Usage shows the global hot spare
                    // text.
                    useProperty = Resources.ArrayBuilder_Text_GlobalHotSpare;
                    title = title + " - " + useProperty;
                } 
            }         

            return title;
        }

        /// <summary>
        /// This function returns a NodeType of the associated type 
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        internal static Utilities.NodeType GetNodeType(TreeNode node)
        {
            if (node.Tag != null)
            {
                Type typeObject;
                typeObject = node.Tag.GetType();

                // A Tag of another type, or no Tag, gives None instead of throwing, unlike the
                // direct casts used elsewhere in this class.
                if (string.Compare(typeObject.Name, "NodeType", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return (Utilities.NodeType)node.Tag;
                }
                else
                {
                    return NodeType.None;
                }
            }
            return NodeType.None;
        }

        /// <summary>
        /// This function returns a NodeType of the associated type.
        /// </summary>
        /// <param name="node">
        /// XmlNode
        /// </param>
        /// <returns>
        /// Utilities.NodeType
        /// </returns>
        internal static Utilities.NodeType GetNodeType(XmlNode node)
        {
            NodeType type = NodeType.None;

            // Element names are compared case-insensitively.
            if (string.Compare(node.Name, XMLNODE_CONTROLLER, StringComparison.OrdinalIgnoreCase) == 0)
            {
                type = NodeType.Controller;
            }
            else if (string.Compare(node.Name, XMLNODE_VARIABLE, StringComparison.OrdinalIgnoreCase) == 0)
            {
                type = NodeType.Variable;
            }
            else if (string.Compare(node.Name, XMLNODE_ARRAY, StringComparison.OrdinalIgnoreCase) == 0)
            {
                string raidLevel = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(node, "RaidLevel");
                // Only RaidLevel None, in any case, makes a JBOD array. A missing RaidLevel counts
                // as a RAID array.
                if (!string.IsNullOrEmpty(raidLevel) && string.Compare(raidLevel, ARRAY_NO_RAID, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    type = NodeType.JbodArray;
                }
                else
                {
                    type = NodeType.Array;                
                }
            }
            else if (string.Compare(node.Name, XMLNODE_GLOBALHOTSPARES, StringComparison.OrdinalIgnoreCase) == 0)
            {
                type = NodeType.GlobalHotSpares;
            }
            else if (string.Compare(node.Name, XMLNODE_LOGICALDRIVE, StringComparison.OrdinalIgnoreCase) == 0)
            {
                type = NodeType.LogicalDrive;
            }
            else if (string.Compare(node.Name, XMLNODE_DISK, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The disk type depends on the grandparent container, so a Disk must sit two
                // levels below its array or GlobalHotSpares element.
                if (Utilities.GetNodeType(node.ParentNode.ParentNode) == NodeType.GlobalHotSpares)
                {
                    type = NodeType.GlobalHotSpare;
                }
                else if (Utilities.GetNodeType(node.ParentNode.ParentNode) == NodeType.JbodArray)
                {
                    type = NodeType.JbodDisk;
                }
                else if (Utilities.GetNodeType(node.ParentNode.ParentNode) == NodeType.Array)
                {

                    string usageProperty = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(node, "Usage");
                    string numProperty = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(node, "Number");

                    // HotSpare usage is tested before AllRemaining, so a hot spare numbered
                    // AllRemaining is typed HotSpare.
                    if (!String.IsNullOrEmpty(usageProperty) && string.Compare(usageProperty, HOT_SPARE_DISK, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        type = NodeType.HotSpare;
                    }
                    else if (!string.IsNullOrEmpty(numProperty) &&
                        string.Compare(numProperty, ALL_REMAINING, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        type = NodeType.AllRemainingDisks;
                    }
                    else
                    {
                        type = NodeType.Disk;
                    }
                }
                else
                {
                    type = NodeType.Disk;
                }

            }
            else if (string.Compare(node.Name, XMLNODE_DISKS, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // A Disks list under GlobalHotSpares reports GlobalHotSpares, the same as its
                // parent. Every other Disks list is PhysicalDisks.
                if (Utilities.GetNodeType(node.ParentNode) == NodeType.GlobalHotSpares)
                {
                    type = NodeType.GlobalHotSpares;
                }
                else
                {
                    type = NodeType.PhysicalDisks;
                }
            }
            else
            {
                type = NodeType.None;
            }

            return type;
        }

        /// <summary>
        /// This function returns the Array node that has RAID type of None (JBOD Array).
        /// </summary>
        /// <param name="variableNode"></param>
        /// <returns></returns>
        internal static XmlNode GetNonRaidArrayNode(XmlNode variableNode)
        {
            if (variableNode == null)
            {
                throw new ArgumentException(Resources.ArrayBuilder_Error_InvalidParameter, "variableNode");
            }

            // Returns the first array below the node, in document order, whose RaidLevel is None
            // in any case. Returns null when there is none.
            XmlNodeList arrayNodes = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlNodeList(variableNode, XPATH_ARRAY_NODELIST);
            if (arrayNodes != null && arrayNodes.Count > 0)
            {               
                //Find the array node with a RaidLevel of type None
                foreach (XmlNode arrayNode in arrayNodes)
                {
                    if (string.Compare(IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(arrayNode, "RaidLevel"), 
                                       ARRAY_NO_RAID, 
                                       StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return arrayNode;
                    }
                }                                
            }
            return null;
        }

        /// <summary>
        /// This function returns the first ocurrence of a Logical Drive within the designated Array node.
        /// </summary>
        /// <param name="arrayNode"></param>
        /// <returns></returns>
        internal static XmlNode GetFirstLogicalDriveInArray(XmlNode arrayNode)
        {
            if (arrayNode == null)
            {
                throw new ArgumentException(Resources.ArrayBuilder_Error_InvalidParameter, "arrayNode");
            }
            XmlNode node = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlNode(arrayNode, XPATH_LOGICAL_DRIVE_NODELIST);
            if (node == null)
            {
                return null;
            }
            return node;
        }

        /// <summary>
        /// This method returns the node containing the Disk number "AllReamining" to signal that 
        /// the disk is part of the Array specified in the arrayNode argument.
        /// </summary>
        /// <param name="arrayNode"></param>
        /// <returns></returns>
        internal static XmlNode GetAllRemainingDisksNodeInArray(XmlNode arrayNode)
        {
            if (arrayNode == null)
            {
                throw new ArgumentException(Resources.ArrayBuilder_Error_InvalidParameter, "arrayNode");
            }
            XmlNode node = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlNode(arrayNode, XPATH_ALL_REMAINING_DISK_NODE);
            if (node == null)
            {
                return null;
            }
            return node;
        }

        /// <summary>
        /// This function returns the XmlNode of the Largest Logical Drive Size within an Array.
        /// </summary>
        /// <param name="arrayNode"></param>
        internal static XmlNode GetMaximumSizeLogicalDriveInArray(XmlNode arrayNode)
        {
            if (arrayNode == null)
            {
                throw new ArgumentException(Resources.ArrayBuilder_Error_InvalidParameter, "arrayNode");
            }
            // Matches Size='Maximum' exactly, which is case-sensitive in XPath. It does not
            // compare numeric sizes.
            XmlNode node = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlNode(arrayNode, XPATH_LOGICAL_DRIVE_DEFAULT_NODE);
            if (node == null)
            {
                return null;
            }

            return node;
        }

        /// <summary>
        /// This function determines if the configuration used by the tool supports the 
        /// LogicalDrivePercent options.
        /// </summary>
        /// <param name="configInfo"></param>
        /// <returns></returns>
        internal static bool IsLogicalDrivePercentSupported(XmlDocument configInfo)
        {
            XmlNode node = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlNode(configInfo, XPATH_ARRAYBUILDER_SUPPORTEDOPTION_LOGICALDRIVEPERCENT);
            // Percent sizes count as supported unless the option is present with Enabled "false"
            // in any case. A missing node or any other value means supported.
            if (node != null && string.Compare("false", IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(node, "Enabled"), StringComparison.OrdinalIgnoreCase) == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This function determines the maximum Global Hot Spare disks allowed for the current Hardware Configuration
        /// profile and returns the int value.  This value has been inputted by the RAID Configuration Manager.
        /// </summary>
        /// <param name="configInfo"></param>
        /// <returns></returns>
        internal static int? MaxGlobalHotSparesSupported(XmlDocument configInfo)
        {
            XmlNode node = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlNode(configInfo, XPATH_ARRAYBUILDER_SUPPORTEDOPTION_MAXGHSDISKS);
            if (node != null)
            {
                // Null means no limit is set: either the option is missing or Qty is not an
                // integer. Zero and negative numbers are passed through as given.
                string maxDisks = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(node, "Qty");
                int numDisks;
                if (int.TryParse(maxDisks, out numDisks))
                {
                    return numDisks;
                }
            }
            return null;
        }

        /// <summary>
        /// This function determines the maximum Hot Spare disks allowed for the current Hardware Configuration
        /// profile and returns the int value.  This value has been inputted by the RAID Configuration Manager.
        /// </summary>
        /// <param name="configInfo"></param>
        /// <returns></returns>
        internal static int? MaxHotSparesSupportedPerArray(XmlDocument configInfo)
        {
            XmlNode node = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlNode(configInfo, XPATH_ARRAYBUILDER_SUPPORTEDOPTION_MAXHOTSPAREDISKS);
            if (node != null)
            {
                // Same rule as the global hot spare limit: null when the option is missing or Qty
                // does not parse.
                string maxDisks = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(node, "Qty");
                int numDisks;
                if (int.TryParse(maxDisks, out numDisks))
                {
                    return numDisks;
                }
            }
            return null;
        }
        
        /// <summary>
        /// This function determines the maximum number of Logical Drives allowed for each Array within the current
        /// controller entry.  If the value has not yet been set by the RAID Configuration Manager, a null value is
        /// returned.
        /// </summary>
        /// <param name="configInfo"></param>
        /// <returns></returns>
        internal static int? MaxLogicalDrivesSupportedPerArray(XmlDocument configInfo)
        {            XmlNode node = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlNode(configInfo, XPATH_ARRAYBUILDER_SUPPORTEDOPTION_MAXLOGICALDRIVES);
            if (node != null)
            {
                // Same rule: null when the option is missing or Qty does not parse.
                string maxDrives = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(node, "Qty");
                int numDrives;
                if (int.TryParse(maxDrives, out numDrives))
                {
                    return numDrives;
                }
            }
            return null;
        }

        /// <summary>
        /// This function takes a controller node and changes its contents to be used in a process that 
        /// changes the allRemaining (dynamic) Disk element of a controller to a fixed or static content.
        /// The fixed content will used in place of the Disk Number of the element where all the remaining Disks are used
        /// after software has taken its share from this device.
        /// The fixed number of Disks used is kept here.
        /// </summary>
        /// <param name="controllerNode"></param>
        /// <returns></returns>
        internal static XmlNode ConvertAllRemainingDiskNodesOnController(XmlNode controllerNode)
        {
            ArgumentNotNull(controllerNode, "controllerNode");

            // Only controllers matched as Any with an Equal disk count are rewritten; every other
            // controller comes back unchanged.
            if (!IsControllerFixedDiskQty(controllerNode))
            {
                return controllerNode;
            }


            XmlNodeList variableNodes = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlNodeList(controllerNode, XPATH_VARIABLE_NODELIST);
            ArgumentNotNull(variableNodes, "variableNodes");
            // A fixed-count controller with no variable conditions throws.
            ArgumentNodeListCountGreaterThanZero(variableNodes, "variableNodes");

            
            for (int i = 0; i < variableNodes.Count; i++)
            {
                XmlNode diskNode = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlNode(variableNodes[i], XPATH_ALL_REMAINING_DISK_NODE);
                if (diskNode != null)
                {
                    //remove all attributes
                    diskNode.Attributes.RemoveAll();
                    XmlAttribute numberAttribute = diskNode.OwnerDocument.CreateAttribute("Number");
                    XmlAttribute usageAttribute = diskNode.OwnerDocument.CreateAttribute("Usage");

                    numberAttribute.Value = "1"; //Set as first disk
                    usageAttribute.Value = Utilities.STANDARD_DISK;
                    diskNode.Attributes.Append(numberAttribute);
                    diskNode.Attributes.Append(usageAttribute);                  
                }                       
            }
            return controllerNode;
        }

        /// <summary>
        /// This function determine the minimum number of disks in the controller defintion.
        /// NOTE: If no disk quantities are defined in the config file, the default of zero is kept.
        /// </summary>
        /// <param name="controllerNode"></param>
        /// <returns></returns>
        internal static int GetControllerMinimumDiskQty(XmlNode controllerNode)
        {
            ArgumentNotNull(controllerNode, "controllerNode");

            int numDisksInController = 0;
            // Only Any controllers carry NumberOfDisks. Any other match type, or a count that does
            // not parse, gives 0.
            if (string.Compare(IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(controllerNode, "ControllerMatch"),
                                CONTROLLER_MATCH_ANY, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (!Int32.TryParse(IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(controllerNode, "NumberOfDisks"),
                                   out numDisksInController))
                {
                    return 0;
                }
            }
            return numDisksInController;
        }

        /// <summary>
        /// This method determines the number of disk elements within the configuration condition that
        /// is the assumed to represent the minimum amount of disk elements assigned to this controller.
        /// The count includes hot spare disks.
        /// </summary>
        /// <param name="variableNode"></param>
        /// <returns></returns>
        internal static int GetVariableDiskQty(XmlNode variableNode)
        {
            // Counts every Disk below the condition, across all arrays and global hot spares. An
            // AllRemaining entry counts as one.
            XmlNodeList disks = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlNodeList(variableNode, XPATH_DISK_NODELIST);
             if (disks == null || disks.Count == 0)
             {
                 return 0;
             }
             return disks.Count;
        }

        /// <summary>
        /// This function determines the number of disks assigned to the Array within the Configuration Condition
        /// contained in the variableNode.
        /// </summary>
        /// <param name="variableNode"></param>
        /// <returns></returns>
        internal static int GetJbodDiskQty(XmlNode variableNode)
        {
            ArgumentNotNull(variableNode, "variableNode");
            // Counts the disks of every non-RAID array below the condition.
            XmlNodeList disks = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlNodeList(variableNode, XPATH_NON_RAID_ARRAY_DISKS_NODELIST); 
            if (disks == null || disks.Count == 0)
            {
                return 0;
            }
            return disks.Count;
        }

        /// <summary>
        /// This function determines the number of disks assigned to the arrayNode as HotSpare disks.
        /// </summary>
        /// <param name="arrayNode"></param>
        /// <returns></returns>
        internal static int GetArrayHotSpareDiskQty(XmlNode arrayNode)
        {
            ArgumentNotNull(arrayNode, "arrayNode");
            
            // Usage must be exactly 'HotSpare', because XPath compares case-sensitively, whereas
            // GetNodeType ignores case.
            XmlNodeList disks = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlNodeList(arrayNode, XPATH_HOT_SPARE_DISKS_NODELIST);
            if (disks == null || disks.Count == 0)
            {
                return 0;
            }
            return disks.Count;   
        }

        /// <summary>
        /// This function determines the number of disks assigned to the variableNode as global hot spares.
        /// </summary>
        /// <param name="variableNode"></param>
        /// <returns></returns>
        internal static int GetGlobalHotSpareDiskQty(XmlNode variableNode)
        {
            ArgumentNotNull(variableNode, "variableNode");
            
            XmlNodeList disks = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlNodeList(variableNode, XPATH_GLOBAL_HOT_SPARE_DISKS_NODELIST);
            if (disks == null || disks.Count == 0)
            {
                return 0;
            }
            return disks.Count;

        }

        /// <summary>
        /// This method determines the number of LogicalDrive xml nodes in the Array passed.
        /// </summary>
        /// <param name="arrayNode"></param>
        /// <returns></returns>
        internal static int GetArrayLogicalDriveQty(XmlNode arrayNode)
        {
            if (arrayNode == null)
            {
                throw new ArgumentException(Resources.ArrayBuilder_Error_InvalidParameter, "arrayNode");
            }
            XmlNodeList nodeList = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlNodeList(arrayNode, XPATH_LOGICAL_DRIVE_NODELIST);
            if (nodeList == null || nodeList.Count == 0)
            {
                return 0;
            }
            return nodeList.Count;
        }

        /// <summary>
        /// This method determines the total number of Disks within the passed Array.
        /// </summary>
        /// <param name="arrayNode"></param>
        /// <returns></returns>
        internal static int GetArrayTotalDiskQty(XmlNode arrayNode)
        {
            ArgumentNotNull(arrayNode, "arrayNode");

            // Includes hot spares; an AllRemaining entry counts as one disk.
            XmlNodeList nodeList = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlNodeList(arrayNode, XPATH_DISK_NODELIST);
            if (nodeList == null || nodeList.Count == 0)
            {
                return 0;
            }
            return nodeList.Count;
        }

        /// <summary>
        /// This method determines the number of RAID disks required for the specified array node.
        /// The number includes all disks that are not hot spare disks.
        /// 
        /// </summary>
        /// <param name="arrayNode"></param>
        /// <returns></returns>
        internal static int GetArrayRaidDiskQty(XmlNode arrayNode)
        {
            ArgumentNotNull(arrayNode, "arrayNode");

            // The array must have a Disks element; without one this throws.
            XmlNode arrayDisks = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlNode(arrayNode, XPATH_DISKS_NODE);
            ArgumentNotNull(arrayDisks, "arrayDisksNode");

            int numDisks = 0;
            // Every child except a hot spare counts once; an AllRemaining entry counts as a single
            // disk.
            foreach (XmlNode diskNode in arrayDisks.ChildNodes)
            {
                if (Utilities.GetNodeType(diskNode) != Utilities.NodeType.HotSpare)
                { 
                    if (IsAllRemainingDisksInArray(arrayNode))
                    {
                        numDisks++;
                    }
                    else
                    {
                        numDisks++;
                    }
                }
            }
            return numDisks;
        }

        /// <summary>
        /// This function determines the minimum number of disks per RAID level
        /// </summary>
        /// <param name="arrayType"></param>
        /// <returns></returns>
        internal static int GetRaidMinimumDiskQty(string arrayType)
        {
            //Validate input
            ArgumentNotNullOrEmpty(arrayType, "arrayType");

            switch (arrayType.ToUpperInvariant())
            {
                case "0":
                    return MIN_DRIVES_RAID_0;
                case "1":
                    return MIN_DRIVES_RAID_1;
                case "5":
                    return MIN_DRIVES_RAID_5;
                case "6":
                    return MIN_DRIVES_RAID_6;
                case "10":
                    return MIN_DRIVES_RAID_10;
                case "50":
                    return MIN_DRIVES_RAID_50;
                case "60":
                    return MIN_DRIVES_RAID_60;
                case ARRAY_DYNAMIC:
                    return MIN_DRIVES_RAID_DYNAMIC;
                case ARRAY_NO_RAID:
                    return MIN_DRIVES_RAID_NONE;
                // Unrecognised levels fall back to 0, so they never fail a minimum check.
                default:
                    return MIN_DRIVES_RAID_NONE;
            }
        }

        /// <summary>
        /// This method determines the minimum number of disks per RAID level
        /// </summary>
        /// <param name="arrayNode"></param>
        /// <returns></returns>
        internal static int GetRaidMinimumDiskQty(XmlNode arrayNode)
        {
            //Validate input
            ArgumentNotNull(arrayNode, "arrayNode");         

            // RaidLevel is required; a missing or empty value throws.
            string arrayType = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(arrayNode, "RaidLevel");
            ArgumentNotNullOrEmpty(arrayType, "arrayType");
            
            return GetRaidMinimumDiskQty(arrayType);            
        }

        /// <summary>
        /// This method determines if the tree node passed is equal to the string "All Remaining Controllers"
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        internal static bool IsAllRemainingControllersNode(TreeNode node)
        {
            // Goes by the displayed text built by SetControllerNodeTitle, so it depends on that
            // resource string appearing in the title.
            if (node != null && Utilities.GetNodeType(node) == Utilities.NodeType.Controller &&
                    node.Text.Contains(Resources.ArrayBuilder_Text_AllRemainingControllers))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// This function determines if the controller is configured for a set number of disks.
        /// </summary>
        /// <param name="controllerNode"></param>
        /// <returns></returns>
        internal static bool IsControllerFixedDiskQty(XmlNode controllerNode)
        {
            // Needs both ControllerMatch Any and DiskMatch Equal, compared case-insensitively;
            // EqualOrGreater is not a fixed count.
            if (controllerNode != null &&
                string.Compare(IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(controllerNode, "ControllerMatch"),
                               CONTROLLER_MATCH_ANY, StringComparison.OrdinalIgnoreCase) == 0 &&
                string.Compare(IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(controllerNode, "DiskMatch"),
                               DRIVE_MATCH_TYPE_EQUAL, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// This function determines if the configuration rule that contains this node (if any)
        /// is applied to all remaining controllers.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        internal static bool IsAllRemainingControllersInRule(XmlNode node)
        {
            ArgumentNotNull(node, "node");
            
            // Looks only below the node; the node itself is never tested, because .// selects
            // descendants.
            XmlNode allRemainingControllerNode = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlNode(node, XPATH_ALL_REMAINING_CONTROLLER_NODE);
            if (allRemainingControllerNode != null)
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Determines if the tree node argument being passed is set to default value
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        internal static bool IsDefaultVariableNode(TreeNode node)
        {
            // Direct cast of Tag, so a null or non-NodeType tag throws. The check relies on the
            // exact title SetVariableNodeTitle gives a condition with no variable name.
            if (node != null && (Utilities.NodeType)node.Tag == Utilities.NodeType.Variable &&
                    string.Compare(node.Text, Resources.ArrayBuilder_Text_WhereVariableNotSet, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// This method determines if the default (Variable Condition without a value) condition is already present 
        /// in the passed configuration.
        /// </summary>
        /// <param name="controllerNode"></param>
        internal static bool DefaultVariableConditionExists(XmlNode controllerNode)
        {
            ArgumentNotNull(controllerNode, "controllerNode");
            XmlNodeList nodeList = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlNodeList(controllerNode, XPATH_VARIABLE_NODELIST);

            if (nodeList != null && nodeList.Count > 0)
            {
                for(int i =0; i < nodeList.Count; i++)
                {
                    // A condition whose VariableName is missing or empty is the default condition.
                    string varName = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(nodeList[i], "VariableName");
                    if (string.IsNullOrEmpty(varName))
                    {
                        return true;
                    }
                }
            }
            return false;    
        }

        /// <summary>
        /// This function determines if the configuration variable (that contains this node) is applied to all remaining Disks. 
        /// </summary>
        /// <param name="variableNode"></param>
        /// <returns></returns>
        internal static bool IsAllRemainingDisksInVariableCondition(XmlNode variableNode)
        {
            ArgumentNotNull(variableNode, "variableNode");

            XmlNode allRemainingDisksNode = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlNode(variableNode, XPATH_ALL_REMAINING_DISK_NODE);
            if (allRemainingDisksNode != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// This method tests the config condition to see if removane of a Disk from an Array will leave the Array in a 
        /// valid state.
        /// </summary>
        /// <param name="arrayNode"></param>
        /// <param name="diskNode"></param>
        /// <returns></returns>
        internal static bool IsArrayValidAfterDeletingDisk(XmlNode arrayNode, XmlNode diskNode)
        { 
            ArgumentNotNull(arrayNode, "arrayNode");
            ArgumentNotNull(diskNode, "diskNode");

            // The count comes from the array as passed in. Deletion is allowed when that count is
            // above the minimum, so at least the minimum remains after one disk goes.
            NodeType disktype = Utilities.GetNodeType(diskNode);
            if (Utilities.GetNodeType(arrayNode) == Utilities.NodeType.JbodArray ||
                Utilities.GetNodeType(arrayNode) == Utilities.NodeType.GlobalHotSpares)
            {
                return true; //Jbod and Global Hot Spares are always valid
            }

            // Hot spares never count toward the minimum, so removing one cannot leave the RAID
            // short.
            if (disktype == NodeType.HotSpare ||
                disktype == NodeType.GlobalHotSpare)
            {
                return true;
            }

            //From here we're working with an Array containing disks, or an entry that
            //defines a Disk node to be used as an AllRemaining Disk node type
            string arrayType = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(arrayNode, "RaidLevel");
            ArgumentNotNullOrEmpty(arrayType, "arrayType");

            //walk the array structure to determine valid array
            int diskQty = GetArrayRaidDiskQty(arrayNode);           

            //Check with the specified tests
            int minDiskArrayQty = Utilities.GetRaidMinimumDiskQty(arrayType);
            //If valid amount of disks remain in the Array, then this deletion is okay
            if (diskQty > minDiskArrayQty)
            {
                //If an even amout of disks are specified (not including hotspares)
                //then check if after the removal the number of RAID eligigble disks remaining are
                //enough for the RAID type.
                if (Utilities.RaidRequiresEvenDiskQty(arrayType))
                {
                    if ((diskQty % 2) == 0 && ((diskQty - 2) < minDiskArrayQty))
                    {
                        //If there will not be enough disks left after deletion, this deletion is NOT okay
                        return false;
                    }
                }
                // SpanLength is converted before the level is checked, so a non-numeric value
                // throws even for levels without spans.
                int spanLength = System.Convert.ToInt32(IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(arrayNode, "SpanLength"));
                if (Utilities.RaidRequiresSpan(arrayNode))
                {
                    // Refused when the count is a whole number of spans and losing one span would
                    // go below the minimum. For example, RAID 50 with SpanLength 3 and 9 disks
                    // gives 9 - 3 = 6, which is not below 6, so the deletion is allowed.
                    if (diskQty % spanLength == 0 &&
                        ((diskQty - spanLength) < minDiskArrayQty))
                    {
                        return false;
                    }
                }
                return true;
            }

            //If all else fails this is a deletion that is not okay and will render the array invalid.      
            return false;
          
        }

        /// <summary>
        /// This method determines if the RAID requires an even amount of disks.
        /// </summary>
        /// <param name="arrayType"></param>
        /// <returns></returns>
        internal static bool RaidRequiresEvenDiskQty(string arrayType)
        {
            ArgumentNotNullOrEmpty(arrayType, "arrayType");

            // Only RAID 1 and 10 need an even count; the span levels 50 and 60 are handled by
            // RaidRequiresSpan.
            if (string.Compare(arrayType, "1", StringComparison.OrdinalIgnoreCase) == 0 ||
                string.Compare(arrayType, "10", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// This method determines if the RAID type requires an even amount of disks.
        /// </summary>
        /// <param name="arrayNode"></param>
        /// <returns></returns>
        internal static bool RaidRequiresEvenDiskQty(XmlNode arrayNode)
        {
            ArgumentNotNull(arrayNode, "arrayNode");

            // JBOD and global hot spare containers have no RaidLevel to check, so they return
            // false before the attribute is required.
            if (Utilities.GetNodeType(arrayNode) == Utilities.NodeType.JbodArray ||
                Utilities.GetNodeType(arrayNode) == Utilities.NodeType.GlobalHotSpares)
            {
                return false;
            }
            string arrayType = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(arrayNode, "RaidLevel");
            ArgumentNotNullOrEmpty(arrayType, "arrayType");
            
            return Utilities.RaidRequiresEvenDiskQty(arrayType);
        }

        /// <summary>
        /// This method determines if the RAID type requires sub RAIDS and therefore requires even disk numbers.
        /// </summary>
        /// <param name="arrayType"></param>
        /// <returns></returns>
        internal static bool RaidRequiresSpan(string arrayType)
        {
            ArgumentNotNullOrEmpty(arrayType, "arrayType");

            if (string.Compare(arrayType, "50", StringComparison.OrdinalIgnoreCase) == 0 ||
                string.Compare(arrayType, "60", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

       /// <summary>
       /// This method determines if the RAID type requires sub RAIDS and therefore requires even disk numbers.
       /// This method is different that the Utilties.RaidRequriesEvenDiskQty method since JBOD and GHS liste type aren't
       /// validated in the same way since they have no RAID definitions.
       /// </summary>
       /// <param name="arrayNode"></param>
       /// <returns></returns>
        internal static bool RaidRequiresSpan(XmlNode arrayNode)
        {
            ArgumentNotNull(arrayNode, "arrayNode");

            // Same guard as RaidRequiresEvenDiskQty: JBOD and global hot spare containers return
            // false before RaidLevel is read.
            if (Utilities.GetNodeType(arrayNode) == Utilities.NodeType.JbodArray ||
                Utilities.GetNodeType(arrayNode) == Utilities.NodeType.GlobalHotSpares)
            {
                return false;
            }
            string arrayType = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(arrayNode, "RaidLevel");
            ArgumentNotNullOrEmpty(arrayType, "arrayType");
            return Utilities.RaidRequiresSpan(arrayType);
        }

        /// <summary>
        /// This method determines if the RAID in the supplied array node is valid.
        /// The validity is check on a count of Disks that are actually part of the RAID volume,
        /// all other disks are NOT counted.  The name of the function might be bettter as, "IsRaidValidForDiskCount".
        /// </summary>
        /// <param name="arrayNode"></param>
        /// <returns></returns>
        internal static bool IsRaidValid(XmlNode arrayNode)
        {
            ArgumentNotNull(arrayNode, "arrayNode");

            if (Utilities.GetNodeType(arrayNode) == Utilities.NodeType.JbodArray ||
                Utilities.GetNodeType(arrayNode) == Utilities.NodeType.GlobalHotSpares)
            {
                return true;
            }
            // An AllRemaining disk leaves the count open-ended, so the array passes without a
            // count check.
            if (IsAllRemainingDisksInArray(arrayNode))
            {
                return true;
            }
            string arrayType = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(arrayNode, "RaidLevel");
            ArgumentNotNullOrEmpty(arrayType, "arrayType");

            // Hot spares are left out of the count. For example, RAID 10 with 5 such disks meets
            // the minimum of 4 but fails the even test, while RAID 5 with 3 passes.
            int numDrives = GetArrayRaidDiskQty(arrayNode);
            ArgumentNotNegative(numDrives, "numDrives");
            
           
            //Check number of drives is greater than minimum per type
            if (numDrives >= GetRaidMinimumDiskQty(arrayType))
            {
                //Check if this Array configuration requires an equal amount of drives per RAID set
                //and that the drive amount is indeed of even number (not including HotSpares)
                if (Utilities.RaidRequiresEvenDiskQty(arrayType))
                {                  
                    //Does this violate the RAID spec?
                    if ((numDrives % 2) != 0)
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// This method determins if there is a disk element in the xmlNode passed signifies that 
        /// that is set to a behavior of AllReamining setting which denotes that all remaining
        /// drives (after other drives have been assigned).
        /// </summary>
        /// <param name="arrayNode"></param>
        /// <returns>
        /// bool - True if an all remaining disk element was found, else false
        /// </returns>
        internal static bool IsAllRemainingDisksInArray(XmlNode arrayNode)
        {
            ArgumentNotNull(arrayNode, "arrayNode");

            XmlNode node = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlNode(arrayNode, XPATH_ALL_REMAINING_DISK_NODE);
            if (node == null)
            {
                return false;
            }
            return true;
        }
   
        /// <summary>
        /// This method determines if the arrayNode is the last array node in the Configuration Condition.
        /// </summary>
        /// <param name="arrayNode"></param>
        /// <returns></returns>
        internal static bool IsLastArrayInVariable(XmlNode arrayNode)
        {
            ArgumentNotNull(arrayNode, "arrayNode");

            // True when there is no next sibling, or when the next sibling has RaidLevel exactly
            // "None". A RAID array followed only by the JBOD array therefore counts as last.
            if ((arrayNode.NextSibling != null) && (IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(arrayNode.NextSibling, 
                    "RaidLevel") == ARRAY_NO_RAID) || (arrayNode.NextSibling == null))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Determines if the tree node passed is equal to the string "Max Size/Remaining Space"
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        internal static bool IsDefaultLogicalDriveNode(TreeNode node)
        {
            // Goes by tree text containing the maximum-size resource, not by the XML Size
            // attribute.
            if (node != null && Utilities.GetNodeType(node) == Utilities.NodeType.LogicalDrive &&
                    node.Text.Contains(Resources.ArrayBuilder_Text_LogicalDrive_Maximum))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Determines if the tree node passed is equal to the string "All Remaining Disks"
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        internal static bool IsAllRemainingDisksNode(TreeNode node)
        {
            // Whole-text, case-insensitive match, so a disk title with a suffix such as the hot
            // spare text does not match.
            if (node != null && string.Compare(node.Text, 
                            Resources.ArrayBuilder_Text_AllRemainingDisks, 
                            StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Determines if the Xml Node passed is signifies All Remaining Disks.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        internal static bool IsAllRemainingDisksNode(XmlNode node)
        {
            
            if (node != null)
            {
                string numProperty = IntegrationDevelopmentKit.IntegrationKitUtilities.GetXmlAttribute(node, "Number");
                // Exact match ignoring case, whereas SetDiskNodeTitle accepts any Number that
                // starts with AllRemaining.
                if (string.Compare(numProperty, ALL_REMAINING, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }
            return false;
        }
   
        /// <summary>
        /// Determines if this node is a physical drive node
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        internal static bool IsPhysicalDisk(TreeNode node)
        {
            ArgumentNotNull(node, "node");

            // Direct cast, so the Tag must hold a NodeType.
            NodeType type = (NodeType)node.Tag;
            if (type == NodeType.Disk || type == NodeType.JbodDisk || type == NodeType.HotSpare 
                || type == NodeType.AllRemainingDisks || type == NodeType.GlobalHotSpare)
            {
                return true;
            }

            return false;
        }
 
        /// <summary>
        /// Verififes a value is an object is not null
        /// </summary>
        /// <param name="value">Reference to parameter value</param>
        /// <param name="parameterName">The name of the parameter being tested</param>
        static public void ArgumentNotNull(Object value, String parameterName)
        {
            if (value == null)
                throw new ArgumentNullException(parameterName);
        }

        /// <summary>
        /// Verifies a string is not null or empty
        /// </summary>
        /// <param name="value">The string to check</param>
        /// <param name="parameterName">The name of the parameter being tested</param>
        static public void ArgumentNotNullOrEmpty(String value, String parameterName)
        {
            // Null and empty are reported with different exception types: ArgumentNullException
            // for null and ArgumentException for an empty string.
            if (value == null)
                throw new ArgumentNullException(parameterName);
            if (String.IsNullOrEmpty(value))
                throw new ArgumentException(String.Format("'{0}' cannot be empty.", parameterName), parameterName);
        }

        /// <summary>
        /// Verifies a number is greater than zero
        /// </summary>
        /// <param name="value">The value to test</param>
        /// <param name="parameterName">The name of the parameter being tested</param>
        static public void ArgumentGreaterThanZero(Int32 value, String parameterName)
        {
            if (value < 1)
                throw new ArgumentException(String.Format("'{0}' must be greater than 0.", parameterName), parameterName);
        }

        /// <summary>
        /// Verifies a number is not negative
        /// </summary>
        /// <param name="value">The value to test</param>
        /// <param name="parameterName">The name of the parameter being tested</param>
        static public void ArgumentNotNegative(Int32 value, String parameterName)
        {
            if (value < 0)
                throw new ArgumentException(String.Format("'{0}' must be greater than or equal to zero.", parameterName), parameterName);
        }

        /// <summary>
        /// Verifies a XmlNodeList has at least one XmlNode in it
        /// </summary>
        /// <param name="value">The value to test</param>
        /// <param name="parameterName">The name of the parameter being tested</param>
        static public void ArgumentNodeListCountGreaterThanZero(XmlNodeList value, String parameterName)
        {
            if (value == null)
                throw new ArgumentNullException(parameterName);
            if (value.Count < 1)
                throw new ArgumentException(String.Format("'{0}' count must be greater than 0.", parameterName), parameterName);
        }

        #endregion
    }
}
