namespace Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using System.Xml;
    using Microsoft.ConfigurationManagement.IntegrationDevelopmentKit;

	public partial class ArrayBuilderDialog : Form
	{
		private void toolStripExport_Click(object sender, EventArgs e)
		{
			// The check runs before the save dialog opens, so empty content never reaches the file
			// picker.
			Utilities.ArgumentNotNullOrEmpty(this.StringContent, "StringContent");
			if (DialogResult.OK == this.saveFileDialog1.ShowDialog())
			{
				StreamWriter write = new StreamWriter(this.saveFileDialog1.FileName);
				if (write != null)
				{
					write.Write(this.StringContent);
					write.Close();
				}
			}
		}

		private void toolStripViewXml_Click(object sender, EventArgs e)
		{
			var editor = new TextEditor()
			{
				Text = "Array Builder Configuration",
				ActionType = "readonly",
				TopMost = true,
				EditText = this.StringContent,
			};

			editor.ShowDialog();
		}

		private void toolStripExpandAll_Click(object sender, EventArgs e)
		{
			if (this.treeView1.SelectedNode == null)
			{
				return;
			}

			this.treeView1.SelectedNode.ExpandAll();
		}

		private void toolStripCollapseAll_Click(object sender, EventArgs e)
		{
			if (this.treeView1.SelectedNode == null)
			{
				return;
			}

			// This collapses the whole tree, not only the selected node, though a selection is
			// still required.
			this.treeView1.CollapseAll();
		}

		/// <summary>
		/// Generically sets the buttons on the page.  Used to make sure the buttons are always accurate during navigation.
		/// </summary>
		/// <param name="node">The currently selected node.  If this is null, we'll use the first node in the tree, if it exists.(Should always exist anyway)</param>
		private void SetTreeView(TreeNode node)
		{
			// Index 0 needs at least one root node.
			if ((node == null) && (this.treeView1.Nodes != null))
			{
				node = this.treeView1.Nodes[0];
			}

			// Everything is disabled first, so each Set* call only enables what fits the node and
			// nothing stale stays enabled.
			this.DisableAllNodeRelatedMenuButtons();

			this.SetMoveButtons(node);
			this.SetControllerButtons(node);
			this.SetVariableButtons(node);
			this.SetArrayButtons(node);
			this.SetLogicalDriveButtons(node);
			this.SetDiskButtons(node);

			this.treeView1.SelectedNode = node;
		}

		/// <summary>
		/// Sets the tree to point at a specific node.  Used for when the tree changes. Never called when initially loading.
		/// </summary>
		/// <param name="node">Must be an xml node that was stored in the dictionary.</param>
		private void SelectTreeNode(XmlNode node)
		{
			Utilities.ArgumentNotNull(node, "node");

			TreeNode tn = null;
			if (!this.xmlToTreeNode.TryGetValue(node, out tn))
			{
				return;
			}

			if (tn == null)
			{
				return;
			}

			// The clicked node stays selected; tn then moves to the enclosing container, whose
			// children are expanded.
			this.treeView1.SelectedNode = tn;
			if (node.ParentNode != null)
			{
				Utilities.NodeType typeOfNode = Utilities.GetNodeType(node);

				switch (typeOfNode)
				{
					case Utilities.NodeType.Disk:
					case Utilities.NodeType.HotSpare:
					case Utilities.NodeType.AllRemainingDisks:
						tn = Utilities.GetSpecificTreeNode(tn, Utilities.NodeType.Array);
						break;

					case Utilities.NodeType.JbodDisk:
						tn = Utilities.GetSpecificTreeNode(tn, Utilities.NodeType.JbodArray);
						break;

					case Utilities.NodeType.GlobalHotSpare:
						tn = Utilities.GetSpecificTreeNode(tn, Utilities.NodeType.GlobalHotSpares);
						break;

					case Utilities.NodeType.Controller:
						tn = Utilities.GetSpecificTreeNode(tn, Utilities.NodeType.Controller);
						break;

					default:
						tn = Utilities.GetSpecificTreeNode(tn, Utilities.NodeType.Variable);
						break;
				}
			}

			if (tn == null)
			{
				// Without a container, only the buttons are refreshed.
				this.SetTreeView(this.treeView1.SelectedNode);
				return;
			}

			if (tn.Nodes != null)
			{
				for (int i = 0; i < tn.Nodes.Count; i++)
				{
					tn.Nodes[i].Expand();
					tn.Nodes[i].EnsureVisible();
				}
			}
			else
			{
				tn.Expand();
				tn.EnsureVisible();
			}

			// SelectedNode is still the node chosen above, not the container.
			this.SetTreeView(this.treeView1.SelectedNode);
			this.treeView1.Focus();
		}

		// Controller Functions

		/// <summary>
		/// Calls the modal dialog from the UI
		/// </summary>
		private void AddController()
		{
			TreeNode tn = this.treeView1.SelectedNode;

			if (!this.IsTreeNodeSelected(tn))
			{
				return;
			}

			ControllerSettingsDialog cs = new ControllerSettingsDialog();

			this.SetupControllerConfigurationDialog(cs, null);

			DialogResult dr = cs.ShowDialog();

			// The loop re-reads the dialog's result after each re-show. An invalid entry reopens
			// the same dialog with the user's input intact, and only a valid OK or a Cancel ends
			// it.
			while (dr != DialogResult.Cancel)
			{
				dr = cs.DialogResult;

				if (dr == DialogResult.OK)
				{
					if (!this.IsControllerConfigurationValid(cs, null))
					{
						cs.ShowDialog();
					}
					else
					{
						XmlNode controllerNode = this.SetControllerSettings(cs, null);
						Utilities.ArgumentNotNull(controllerNode, "controllerNode");

						XmlNode rootNode = this.XmlContent.GetXmlNode("//Controllers");
						Utilities.ArgumentNotNull(rootNode, "rootNode");

						// When the rule holds an AllRemaining controller, the new one is inserted
						// after the selected controller or before the last child, so the last
						// child keeps its position.
						if (rootNode.HasChildNodes && Utilities.IsAllRemainingControllersInRule(rootNode))
						{
							Utilities.NodeType nt = Utilities.GetNodeType(tn);

							if (nt == Utilities.NodeType.Controller)
							{
								XmlNode nextNode = Utilities.GetXmlNodeFromTree(this.treeNodeToXml, tn, Utilities.NodeType.Self);
								if (nextNode != null)
								{
									rootNode.InsertAfter(controllerNode, nextNode);
								}
								else
								{
									rootNode.InsertBefore(controllerNode, rootNode.LastChild);
								}
							}
							else
							{
								rootNode.InsertBefore(controllerNode, rootNode.LastChild);
							}
						}
						else
						{
							rootNode.AppendChild(controllerNode);
						}

						// Names follow document order, so renumbering must come after the
						// insertion.
						rootNode = this.RenumberControllers(rootNode);

						// Forcing Cancel ends the loop once the change has been written.
						dr = DialogResult.Cancel;

						cs.Close();

						// The tree is rebuilt from the XML, so the new node can be selected only
						// after reloading.
						this.LoadTreeView();
						this.SelectTreeNode(controllerNode);
					}
				}
			}
		}

		/// <summary>
		/// Opens the modal dialog for editing a controller.
		/// </summary>
		private void EditController()
		{
			TreeNode tn = this.treeView1.SelectedNode;

			if (!this.IsTreeNodeSelected(tn))
			{
				return;
			}

			ControllerSettingsDialog cs = new ControllerSettingsDialog();

			// Only the controller matching settings are editable when editing.
			cs.IsNonControllerSettingsEnabled = false;

			XmlNode controllerNode = Utilities.GetXmlNodeFromTree(this.treeNodeToXml, tn, Utilities.NodeType.Self);
			Utilities.ArgumentNotNull(controllerNode, "controllerNode");

			this.SetupControllerConfigurationDialog(cs, controllerNode);

			DialogResult dr = cs.ShowDialog();

			while (dr != DialogResult.Cancel)
			{
				dr = cs.DialogResult;

				if (dr == DialogResult.OK)
				{
					if (!this.IsControllerConfigurationValid(cs, controllerNode))
					{
						cs.ShowDialog();
					}
					else
					{
						XmlNode newControllerNode = this.SetControllerSettings(cs, controllerNode);
						Utilities.ArgumentNotNull(newControllerNode, "newControllerNode");

						Utilities.ArgumentNotNull(controllerNode.ParentNode, "controllerNode.ParentNode");
						XmlNode controllerParent = controllerNode.ParentNode;
						controllerParent.ReplaceChild(newControllerNode, controllerNode);

						dr = DialogResult.Cancel;

						cs.Close();

						controllerParent = this.RenumberControllers(controllerParent);

						this.LoadTreeView();
						this.SelectTreeNode(controllerNode);

						// The changed flag is set only by edits here, not by additions.
						this.TextWasChanged = true;
					}
				}
			}
		}

		/// <summary>
		/// Deletes a controller node.  Inserts a new "default" controller if this is the last controller in the config.
		/// </summary>
		private void DeleteController()
		{
			TreeNode tn = this.treeView1.SelectedNode;

			if (tn == null)
			{
				this.StatusMessage = Properties.Resources.ArrayBuilder_Error_TreeNodeNotSelected;
				return;
			}

			// Since we're going to remove the treenode, we have to save these values
			int nodeIndex = tn.Index;
			Utilities.ArgumentNotNegative(nodeIndex, "nodeIndex");

			DialogResult dr = Utilities.GetUserResponseYesNo(Properties.Resources.ArrayBuilder_Confirm_DeleteController, Properties.Resources.Text_Warning);
			if (dr == DialogResult.Yes)
			{
				// Get the node and delete it.
				XmlNode controllerNode = Utilities.GetXmlNodeFromTree(this.treeNodeToXml, tn, Utilities.NodeType.Self);
				Utilities.ArgumentNotNull(controllerNode, "controllerNode");
				Utilities.ArgumentNotNull(controllerNode.ParentNode, "controllerNode.ParentNode");

				XmlNode rootNode = controllerNode.ParentNode;

				if (rootNode != null)
				{
					rootNode.RemoveChild(controllerNode);

					// Removing the last controller inserts a default one and returns early, so no
					// selection follows.
					if (!rootNode.HasChildNodes)
					{
						// Insert default controller.
						this.LoadDefaultController();
						this.LoadTreeView();

						MessageBox.Show(Properties.Resources.ArrayBuilder_Notify_InsertedDefaultController);
						return;
					}
					else
					{
						rootNode = this.RenumberControllers(rootNode);
					}

					this.LoadTreeView();

					// Find something to select after deletion.
					if (nodeIndex > 0)
					{
						Utilities.ArgumentNotNull(rootNode.ChildNodes[nodeIndex - 1], "rootNode.ChildNodes[nodeIndex - 1]");
						this.SelectTreeNode(rootNode.ChildNodes[nodeIndex - 1]);
					}
					else
					{
						Utilities.ArgumentNotNull(rootNode.FirstChild, "rootNode.FirstChild");
						this.SelectTreeNode(rootNode.FirstChild);
					}
				}
			}
		}

		/// <summary>
		/// Setup method for the controller configuration dialog.
		/// </summary>
		/// <param name="cs">The dialog box.  Cannot be null.</param>
		/// <param name="controllerNode">The node that holds the controller information.  If null, signifies that we're adding a new controller.</param>
		private void SetupControllerConfigurationDialog(ControllerSettingsDialog cs, XmlNode controllerNode)
		{
			Utilities.ArgumentNotNull(cs, "cs");
			Utilities.ArgumentNotNull(this.XmlContent, "XmlContent");

			XmlNode arrayRuleNode = this.XmlContent.GetXmlNode("//ArrayConfigurationRule");

			XmlNode oemOptions = this.GetOemOptionsNode("ControllerOptions", null);
			XmlNode oemOptionsValues = null;

			if (controllerNode != null)
			{
				string match = controllerNode.GetXmlAttribute("ControllerMatch");
				Utilities.ArgumentNotNullOrEmpty(match, "controllerMatch");

				XmlNode embeddedController = this.XmlContent.GetXmlNode("//Controller[@SlotNumber='Embedded']");

				// The Embedded choice is enabled only while no controller claims the Embedded
				// slot, or when this controller is that one.
				if (string.Compare(match, "AllRemaining", StringComparison.OrdinalIgnoreCase) == 0)
				{
					cs.IsMatchAllRemainingSelected = true;
					cs.IsMatchAllRemainingEnabled = true;

					if (embeddedController == null)
					{
						cs.IsMatchEmbeddedEnabled = true;
					}
					else
					{
						cs.IsMatchEmbeddedEnabled = false;
					}
				}
				else
				{
					// AllRemaining can be chosen only if the rule has none yet, or if this
					// controller is it.
					if (Utilities.IsAllRemainingControllersInRule(arrayRuleNode))
					{
						cs.IsMatchAllRemainingEnabled = false;
					}
					else
					{
						cs.IsMatchAllRemainingEnabled = true;
					}

					string slot = controllerNode.GetXmlAttribute("SlotNumber");

					if (string.Compare(slot, "Embedded", StringComparison.OrdinalIgnoreCase) == 0)
					{
						cs.IsMatchEmbeddedSelected = true;

						cs.IsMatchEmbeddedEnabled = true;
					}
					else
					{
						cs.SlotNumber = slot;
						cs.IsMatchSlotSelected = true;

						if (embeddedController == null)
						{
							cs.IsMatchEmbeddedEnabled = true;
						}
						else
						{
							cs.IsMatchEmbeddedEnabled = false;
						}
					}

					if (string.Compare(match, "Any", StringComparison.OrdinalIgnoreCase) == 0)
					{
						cs.IsMatchAnySelected = true;

						string diskMatch = controllerNode.GetXmlAttribute("DiskMatch");
						string diskQuantity = controllerNode.GetXmlAttribute("NumberOfDisks");

						// In all cases, make sure we are using strings that are localized within the dropdown.
						if (string.Compare(diskMatch, "Equal", StringComparison.OrdinalIgnoreCase) == 0)
						{
							cs.DiskMatchType = IntegrationKitUtilities.GetLocalizedOperator("Exactly");
						}
						else if (string.Compare(diskMatch, "EqualOrGreater", StringComparison.OrdinalIgnoreCase) == 0)
						{
							cs.DiskMatchType = IntegrationKitUtilities.GetLocalizedOperator("AtLeast");
						}

						// A quantity that does not parse as a number is not copied into the
						// dialog.
						if (decimal.TryParse(diskQuantity, out decimal tmp))
						{
							cs.DiskQuantity = diskQuantity;
						}
					}
				}

				oemOptionsValues = this.GetOemOptionsNode("ControllerOptions", controllerNode);
			}
			else
			{
				// Potentially all we need to do here is show/hide a setting.
				if (Utilities.IsAllRemainingControllersInRule(arrayRuleNode))
				{
					cs.IsMatchAllRemainingEnabled = false;
				}
				else
				{
					// A new controller defaults to AllRemaining whenever the rule has none.
					cs.IsMatchAllRemainingSelected = true;
					cs.IsMatchAllRemainingEnabled = true;
				}

				XmlNode embeddedController = this.XmlContent.GetXmlNode("//Controller[@SlotNumber='Embedded']");

				if (embeddedController != null)
				{
					cs.IsMatchEmbeddedEnabled = false;
				}
				else
				{
					cs.IsMatchEmbeddedEnabled = true;
				}
			}

			if (oemOptions != null)
			{
				cs.OemOptionsNode = oemOptions;

				if (oemOptionsValues != null)
				{
					cs.OptionsValues = oemOptionsValues;
				}
				else
				{
					// For a new controller, the options grid shows options without values.
					cs.OptionsValues = null;
				}

				cs.IsOptionsGridEnabled = true;
			}
			else
			{
				cs.IsOptionsGridEnabled = false;
			}
		}

		/// <summary>
		/// Checks if the information in the controller configuration dialog box is valid.
		/// Also has special cases for sending notifications to the user when there are inconsistencies.
		/// </summary>
		/// <param name="cs">The dialog box that has information in it.  Cannot be null.</param>
		/// <param name="controllerNode">The node that holds the controller information.  If null, signifies that we're adding a new controller.</param>
		/// <returns>If the configuration specified is valid.</returns>
		private bool IsControllerConfigurationValid(ControllerSettingsDialog cs, XmlNode controllerNode)
		{
			Utilities.ArgumentNotNull(cs, "cs");
			Utilities.ArgumentNotNull(this.XmlContent, "XmlContent");
			XmlNode duplicate;

			if (cs.IsMatchEmbeddedSelected)
			{
				// Finding the node being edited does not count as a duplicate, so an edit may keep
				// its own values. Checks follow the selected mode, and when no mode is selected
				// the result is false.
				if ((duplicate = this.XmlContent.GetXmlNode("//Controller[@SlotNumber='Embedded']")) != null && duplicate != controllerNode)
				{
					this.StatusMessage = Properties.Resources.ArrayBuilder_Error_CannotAddControllerDuplicateConfig;
					return false;
				}

				return true;
			}

			if (cs.IsMatchSlotSelected)
			{
				if ((duplicate = this.XmlContent.GetXmlNode("//Controller[@SlotNumber=" + ToXPathLiteral(cs.SlotNumber) + "]")) != null && duplicate != controllerNode)
				{
					this.StatusMessage = Properties.Resources.ArrayBuilder_Error_CannotAddControllerDuplicateConfig;
					return false;
				}

				return true;
			}

			if (cs.IsMatchAnySelected)
			{
				// Only the exact string "0" is rejected here.
				if (string.Compare(cs.DiskQuantity, "0", StringComparison.OrdinalIgnoreCase) == 0)
				{
					this.StatusMessage = Properties.Resources.ArrayBuilder_Error_CannotAddControllerWithNoDisks;
					return false;
				}

				// If the dropdown text matches neither localized operator, diskMatch stays empty.
				// The duplicate query then looks for DiskMatch=''.
				string diskMatch = string.Empty;

				if (string.Compare(cs.DiskMatchType, IntegrationKitUtilities.GetLocalizedOperator("Exactly"), StringComparison.OrdinalIgnoreCase) == 0)
				{
					diskMatch = "Equal";
				}
				else if (string.Compare(cs.DiskMatchType, IntegrationKitUtilities.GetLocalizedOperator("AtLeast"), StringComparison.OrdinalIgnoreCase) == 0)
				{
					diskMatch = "EqualOrGreater";
				}

				if ((duplicate = this.XmlContent.GetXmlNode("//Controller[(@NumberOfDisks=" + ToXPathLiteral(cs.DiskQuantity) + ") and (@DiskMatch='" + diskMatch + "')]")) != null && duplicate != controllerNode)
				{
					this.StatusMessage = Properties.Resources.ArrayBuilder_Error_CannotAddControllerDuplicateConfig;

					return false;
				}

				// If we are editing a controller, make sure we warn the user that they might lose information
				// if the number of disks changes.
				if (controllerNode != null)
				{
					// The warning is shown on every edit in Any mode, even if the count is
					// unchanged. Answering No returns false, which reopens the dialog.
					if (Utilities.GetUserResponseYesNo(Properties.Resources.ArrayBuilder_Notify_ControllerChangeRequiresDisks, Properties.Resources.Text_Warning) == DialogResult.No)
					{
						return false;
					}
				}

				return true;
			}

			// AllRemaining may occur only once in the configuration.
			if (cs.IsMatchAllRemainingSelected)
			{
				if ((duplicate = this.XmlContent.GetXmlNode("//Controller[@ControllerMatch='AllRemaining']")) != null && duplicate != controllerNode)
				{
					this.StatusMessage = Properties.Resources.ArrayBuilder_Error_CannotAddController_AllRemainingExists;
					return false;
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Quotes a value so that it can be used as a literal inside an XPath expression.
		/// </summary>
		/// <param name="value">The value to quote.</param>
		/// <returns>An XPath string literal holding the value.</returns>
		private static string ToXPathLiteral(string value)
		{
			// XPath 1.0 literals have no escape character. A value is wrapped in whichever quote
			// kind it does not contain, and a null value becomes the empty literal ''.
			if (value == null)
			{
				return "''";
			}

			if (!value.Contains("'"))
			{
				return "'" + value + "'";
			}

			if (!value.Contains("\""))
			{
				return "\"" + value + "\"";
			}

			// Neither quote kind is safe here, so the value is split at each single quote and
			// rebuilt with concat(). For example, a'b"c becomes concat('a',"'",'b"c').
			return "concat('" + value.Replace("'", "',\"'\",'") + "')";
		}

		/// <summary>
		/// Given the information in the dialog box, sets the node's values based on these.
		/// </summary>
		/// <param name="cs">The dialog box.  Cannot be null.</param>
		/// <param name="controllerNode">The node that holds the controller information.  If null, signifies that we're adding a new controller.</param>
		/// <returns>The node with the controller information set.</returns>
		private XmlNode SetControllerSettings(ControllerSettingsDialog cs, XmlNode controllerNode)
		{
			Utilities.ArgumentNotNull(cs, "cs");
			Utilities.ArgumentNotNull(this.XmlContent, "XmlContent");

			if (controllerNode == null)
			{
				XmlNode rootNode = this.XmlContent.GetXmlNode("//ArrayConfigurationRule");
				Utilities.ArgumentNotNull(rootNode, "rootNode");

				// Add Controller
				XmlElement newControllerNode = this.XmlContent.CreateElement("Controller");
				controllerNode = newControllerNode;

				controllerNode = this.CleanControllerAttributes(controllerNode);

				XmlElement variableConditionNode = this.XmlContent.CreateElement("VariableConditions");
				controllerNode.AppendChild(variableConditionNode);

				XmlNode variableNode = controllerNode.GetXmlNode(".//VariableConditions");

				int diskQty;
				if (!int.TryParse(cs.DiskQuantity, out diskQty))
				{
					diskQty = 0;
				}

				controllerNode = this.SetControllerAttributes(controllerNode, cs, false);
				Utilities.ArgumentNotNull(controllerNode, "controllerNode");

				if (cs.IsVariableMatchingSelected)
				{
					controllerNode = this.AddVariableCondition(controllerNode, cs.VariableName, cs.VariableValue, cs.VariableComparisonSelectedType);
					Utilities.ArgumentNotNull(controllerNode, "controllerNode");
				}

				// A condition with no name or value is always appended after any named one, so it
				// ends up last.
				controllerNode = this.AddVariableCondition(controllerNode, null, null, null);
				Utilities.ArgumentNotNull(controllerNode, "controllerNode");
			}
			else
			{
				// On edit, attributes are rewritten first, then each variable condition's disks
				// are adjusted to the new count.
				controllerNode = this.SetControllerAttributes(controllerNode, cs, true);
				Utilities.ArgumentNotNull(controllerNode, "controllerNode");

				// Configure disks
				controllerNode = this.AdjustDisksOnController(controllerNode);
				Utilities.ArgumentNotNull(controllerNode, "controllerNode");
			}

			XmlNode optionsNode = cs.OptionsValues;

			// With no options values from the dialog, any existing options on the node are left as
			// they are.
			if (optionsNode != null)
			{
				controllerNode = this.SetOemOptionsNode("ControllerOptions", controllerNode, optionsNode);
				Utilities.ArgumentNotNull(controllerNode, "controllerNode");
			}

			return controllerNode;
		}

		/// <summary>
		/// Sets the attribute values of a controller node, based on the information in the dialog box.
		/// </summary>
		/// <param name="controllerNode">The node to set the values of.  Cannot be null.</param>
		/// <param name="cs">The dialog box.  Cannot be null.</param>
		/// <param name="isExisting">If the controller node is already there, we need to do some special checks.</param>
		/// <returns>The node with the attributes set.</returns>
		private XmlNode SetControllerAttributes(XmlNode controllerNode, ControllerSettingsDialog cs, bool isExisting)
		{
			Utilities.ArgumentNotNull(controllerNode, "controllerNode");
			Utilities.ArgumentNotNull(cs, "cs");

			// Cleaning first empties attributes left from a previous mode, such as SlotNumber
			// after switching to Any. Attributes a mode does not set stay as empty strings.
			controllerNode = this.CleanControllerAttributes(controllerNode);
			Utilities.ArgumentNotNull(controllerNode, "controllerNode");

			// This is a placeholder. RenumberControllers overwrites it once the node sits in its
			// final position.
			controllerNode.Attributes["Name"].Value = "1";

			if (cs.IsMatchEmbeddedSelected)
			{
				controllerNode.Attributes["ControllerMatch"].Value = "Slot";
				controllerNode.Attributes["SlotNumber"].Value = "Embedded";
			}
			else if (cs.IsMatchSlotSelected)
			{
				controllerNode.Attributes["ControllerMatch"].Value = "Slot";
				controllerNode.Attributes["SlotNumber"].Value = cs.SlotNumber;
			}
			else if (cs.IsMatchAnySelected)
			{
				controllerNode.Attributes["ControllerMatch"].Value = "Any";
				controllerNode.Attributes["NumberOfDisks"].Value = cs.DiskQuantity;

				if (string.Compare(cs.DiskMatchType, IntegrationKitUtilities.GetLocalizedOperator("Exactly"), StringComparison.OrdinalIgnoreCase) == 0)
				{
					controllerNode.Attributes["DiskMatch"].Value = "Equal";
				}
				else if (string.Compare(cs.DiskMatchType, IntegrationKitUtilities.GetLocalizedOperator("AtLeast"), StringComparison.OrdinalIgnoreCase) == 0)
				{
					controllerNode.Attributes["DiskMatch"].Value = "EqualOrGreater";
				}
			}
			else if (cs.IsMatchAllRemainingSelected)
			{
				controllerNode.Attributes["ControllerMatch"].Value = "AllRemaining";
			}

			return controllerNode;
		}

		/// <summary>
		/// Removes and recreates all attributes for a controller node.
		/// </summary>
		/// <param name="controllerNode">Node to remove attributes from.</param>
		/// <returns>Controller node, with bare attributes.</returns>
		private XmlNode CleanControllerAttributes(XmlNode controllerNode)
		{
			// Attributes are recreated in a fixed set so that the Attributes["..."] lookups
			// elsewhere never return null. Any other attribute on the node is dropped.
			controllerNode.Attributes.RemoveAll();

			XmlAttribute name                 = this.XmlContent.CreateAttribute("Name");
			XmlAttribute diskMatch            = this.XmlContent.CreateAttribute("DiskMatch");
			XmlAttribute numberOfDisks        = this.XmlContent.CreateAttribute("NumberOfDisks");
			XmlAttribute controllerMatch      = this.XmlContent.CreateAttribute("ControllerMatch");
			XmlAttribute slotNumber           = this.XmlContent.CreateAttribute("SlotNumber");

			controllerNode.Attributes.Append(name);
			controllerNode.Attributes.Append(diskMatch);
			controllerNode.Attributes.Append(numberOfDisks);
			controllerNode.Attributes.Append(controllerMatch);
			controllerNode.Attributes.Append(slotNumber);

			return controllerNode;
		}

		/// <summary>
		/// This checks all variable conditions beneath the controller, and determines if there is a discrepancy between how many
		/// disks are allowed on the controller, and the ones contained in the variable node. 
		///
		/// If there is a discrepancy that indicates that there are not enough disks, logic must be used to try to add
		/// disks in the appropriate way, pulling resources from global hot spares, array hot spares, and jbod
		///
		/// If there is a discrepancy that indicates that there are too many disks, logic must also be used to appropriately
		/// remove disks sequentially.
		/// </summary>
		/// <param name="controllerNode">Controller node whose Variable Conditions will be corrected.</param>
		/// <returns>The controllerNode passed in, but correctly configured to work with what is set in the controller.</returns>
		private XmlNode AdjustDisksOnController(XmlNode controllerNode)
		{
			Utilities.ArgumentNotNull(controllerNode, "controllerNode");

			int minDiskQty = Utilities.GetControllerMinimumDiskQty(controllerNode);
			// A minimum below 1 leaves the controller untouched, with no status message.
			if (minDiskQty < 1)
			{
				// This indicates that the xml was set incorrectly. If this happens, we have a really big problem.
				return controllerNode;
			}

			// This runs before any counting, so every quantity below is read from the converted
			// node.
			controllerNode = Utilities.ConvertAllRemainingDiskNodesOnController(controllerNode);
			Utilities.ArgumentNotNull(controllerNode, "controllerNode");

			bool hasAddedDisks = false;
			bool hasRemovedDisks = false;

			XmlNodeList variableNodes = controllerNode.GetXmlNodeList(".//VariableCondition");
			Utilities.ArgumentNotNull(variableNodes, "variableNodes");
			// At least one VariableCondition is required. Each one is brought to exactly
			// minDiskQty disks independently.
			Utilities.ArgumentNodeListCountGreaterThanZero(variableNodes, "variableNodes");

			// Go through each variable node and verify that the number of disks there are what are allowed.
			// We'll either need to add disks or remove disks, using jbod, and global hot spare as needed.
			for (int i = 0; i < variableNodes.Count; i++)
			{
				XmlNode jbodNode = variableNodes[i].GetXmlNode(".//Array[@RaidLevel='None']");
				Utilities.ArgumentNotNull(jbodNode, "jbodNode");

				int varDiskQty = Utilities.GetVariableDiskQty(variableNodes[i]);

				// Missing disks all go to the JBOD array. Users then move them into arrays or hot
				// spares themselves.
				if (varDiskQty < minDiskQty)
				{
					// add disks to jbod
					// We could have done some crazy logic here to check if we should pull from global hotspare, etc.
					// but it's really not needed.  When you add disks, you add them to the bit bucket, and add them to
					// arrays and hotspares as the user sees fit.
					this.PushJbodDisk(jbodNode, minDiskQty - varDiskQty);
					hasAddedDisks = true;
					continue;
				}
				else if (varDiskQty > minDiskQty)
				{
					int extraDisks = varDiskQty - minDiskQty;

					int jbodQty = Utilities.GetJbodDiskQty(variableNodes[i]);
					if (jbodQty >= extraDisks)
					{
						if (!this.PopJbodDisk(variableNodes[i], extraDisks))
						{
							this.StatusMessage = Properties.Resources.ArrayBuilder_Error_DeleteDisks_NoMoreDisksEvenQty;
							return controllerNode;
						}

						hasRemovedDisks = true;
						continue;
					}
					else if (jbodQty > 0)
					{
						extraDisks -= jbodQty;
						if (!this.PopJbodDisk(variableNodes[i], jbodQty))
						{
							this.StatusMessage = Properties.Resources.ArrayBuilder_Error_DeleteDisks_NoMoreDisksEvenQty;
							return controllerNode;
						}

						hasRemovedDisks = true;
					}

					// Disks are removed in a fixed order: JBOD first, then global hot spares, then
					// array hot spares, and whole arrays last. For example, with minimum 4 and 7
					// present, 3 are extra; 1 JBOD disk leaves 2, and 1 global hot spare leaves 1
					// for the array hot spares.
					int globalHotSpareQty = Utilities.GetGlobalHotSpareDiskQty(variableNodes[i]);
					if (globalHotSpareQty >= extraDisks)
					{
						if (!this.PopGlobalHotSpare(variableNodes[i], extraDisks))
						{
							this.StatusMessage = Properties.Resources.ArrayBuilder_Error_DeleteDisks_NoMoreDisksEvenQty;
							return controllerNode;
						}

						hasRemovedDisks = true;
						continue;
					}
					else if (globalHotSpareQty > 0)
					{
						extraDisks -= globalHotSpareQty;
						if (!this.PopGlobalHotSpare(variableNodes[i], globalHotSpareQty))
						{
							this.StatusMessage = Properties.Resources.ArrayBuilder_Error_DeleteDisks_NoMoreDisksEvenQty;
							return controllerNode;
						}

						hasRemovedDisks = true;
					}

					XmlNode arraysNode = variableNodes[i].GetXmlNode(".//Arrays");
					Utilities.ArgumentNotNull(arraysNode, "arraysNode");

					for (int j = 0; j < arraysNode.ChildNodes.Count; j++)
					{
						int arrayHotSpareDisks = Utilities.GetArrayHotSpareDiskQty(arraysNode.ChildNodes[j]);
						if (arrayHotSpareDisks >= extraDisks)
						{
							if (!this.PopArrayHotSpareDisk(arraysNode.ChildNodes[j], extraDisks))
							{
								this.StatusMessage = Properties.Resources.ArrayBuilder_Error_DeleteDisks_NoMoreDisksEvenQty;
								return controllerNode;
							}

							hasRemovedDisks = true;
							extraDisks = 0;
							break;
						}
						else if (arrayHotSpareDisks > 0)
						{
							extraDisks -= arrayHotSpareDisks;
							if (!this.PopArrayHotSpareDisk(arraysNode.ChildNodes[j], arrayHotSpareDisks))
							{
								this.StatusMessage = Properties.Resources.ArrayBuilder_Error_DeleteDisks_NoMoreDisksEvenQty;
								return controllerNode;
							}

							hasRemovedDisks = true;
						}
					}

					if (extraDisks == 0)
					{
						continue;
					}

					Utilities.ArgumentNotNull(arraysNode, "arraysNode");

					// At this point hot spares and JBOD could not cover the excess. With fewer
					// than two arrays, the backward walk below has nothing to visit.
					if (!arraysNode.HasChildNodes || (arraysNode.ChildNodes.Count < 2))
					{
						throw new InvalidOperationException("Ran out of drives to remove from the variable condition.");
					}

					// This starts at the second-to-last array and walks back toward the first.
					// RAID-less arrays are skipped, so only real arrays are dissolved.
					int indexOn = arraysNode.ChildNodes.Count - 2;

					// Go in top down order for logic reasons
					for (int j = indexOn; j > -1; j--)
					{
						string arrayRaid = arraysNode.ChildNodes[j].GetXmlAttribute("RaidLevel");
						Utilities.ArgumentNotNullOrEmpty(arrayRaid, "arrayRaid");

						if (string.Compare(arrayRaid, "None", StringComparison.OrdinalIgnoreCase) != 0)
						{
							// Delete Node 1
							// delete all disks in it
							int totalArrayDisks = Utilities.GetArrayTotalDiskQty(arraysNode.ChildNodes[j]);

							// Delete node
							arraysNode.RemoveChild(arraysNode.ChildNodes[j]);

							// A removed array may hold more disks than are still owed. For
							// example, removing a 5-disk array when 3 are extra pushes 2 back as
							// JBOD disks, and nothing further is owed.
							if (totalArrayDisks > extraDisks)
							{
								// if we have extra drives, push them to jbod, inside the conditional, then break;
								if (!this.PushJbodDisk(arraysNode, totalArrayDisks - extraDisks))
								{
									this.StatusMessage = Properties.Resources.ArrayBuilder_Error_DeleteDisks_NoMoreDisksEvenQty;
									return controllerNode;
								}

								extraDisks = 0;
							}
							else
							{
								extraDisks -= totalArrayDisks;
							}

							if (extraDisks == 0)
							{
								break;
							}
						}
					}

					if (extraDisks > 0)
					{
						// This should not happen.
						throw new InvalidOperationException("Ran out of drives to remove from the variable condition.");
					}
				}

				// This is reached only when the counts already matched, or when removal went past
				// the global hot spares. Every continue above skips it.
				this.ReorderDisksWithinVariableCondition(variableNodes[i]);

				Utilities.ArgumentNotNull(variableNodes[i], "variableNodes[" + i + "]");
			}

			// An addition message takes priority over a removal message when both happened across
			// conditions.
			if (hasAddedDisks)
			{
				this.StatusMessage = Properties.Resources.ArrayBuilder_Notify_AddedDisksToMeetController;
			}
			else if (hasRemovedDisks)
			{
				this.StatusMessage = Properties.Resources.ArrayBuilder_Notify_RemovedDisksToMeetController;
			}

			return controllerNode;
		}

		/// <summary>
		/// Uses the current order of the controllers to number them.
		/// </summary>
		/// <param name="controllersNode">XML Node that has a tag Controllers that holds a Name attribute on every child.</param>
		/// <returns>The new node, configured with the correct order.</returns>
		private XmlNode RenumberControllers(XmlNode controllersNode)
		{
			Utilities.ArgumentNotNull(controllersNode, "controllersNode");

			// Names are 1-based in document order, so three children get "1", "2" and "3". Every
			// child needs a Name attribute.
			for (int i = 0; i < controllersNode.ChildNodes.Count; i++)
			{
				string name = (i + 1).ToString();
				controllersNode.ChildNodes[i].Attributes["Name"].Value = name;
			}

			return controllersNode;
		}

		// Variable Condition Functions

		/// <summary>
		/// Calls the modal dialog from the UI
		/// </summary>
		private void NewVariableCondition()
		{
			TreeNode tn = this.treeView1.SelectedNode;
			if (tn == null)
			{
				this.StatusMessage = Properties.Resources.ArrayBuilder_Error_TreeNodeNotSelected;
				return;
			}

			XmlNode controllerNode = Utilities.GetXmlNodeFromTree(this.treeNodeToXml, tn, Utilities.NodeType.Controller);
			Utilities.ArgumentNotNull(controllerNode, "controllerNode");

			XmlNode variablesNode = controllerNode.GetXmlNode(".//VariableConditions");
			if (variablesNode == null)
			{
				// The VariableConditions container is created on demand, so the new condition
				// always has a parent.
				XmlElement varNode = this.XmlContent.CreateElement("VariableConditions");

				controllerNode.AppendChild(varNode);
				variablesNode = controllerNode.GetXmlNode(".//VariableConditions");
			}

			ControllerSettingsDialog cs = new ControllerSettingsDialog();

			this.SetupVariableConfigurationDialog(cs, null);

			DialogResult dr = cs.ShowDialog();

			while (dr != DialogResult.Cancel)
			{
				dr = cs.DialogResult;

				if (dr == DialogResult.OK)
				{
					if (!this.IsVariableConfigurationValid(cs, null, controllerNode))
					{
						cs.ShowDialog();
					}
					else
					{
						controllerNode = this.SetVariableSettings(cs, null, controllerNode);
						Utilities.ArgumentNotNull(controllerNode, "controllerNode");

						dr = DialogResult.Cancel;

						cs.Close();

						this.LoadTreeView();
						this.SelectTreeNode(controllerNode);
					}
				}
			}
		}
	}
}
