/*
 * Tests the Array Builder dialog by calling its private event handlers through reflection, on an
 * STA thread of its own, while a Windows Forms timer answers the child dialogs and message boxes
 * those handlers open. Each test gives Run a rule XML, empty for a new rule, and a script. The
 * script selects tree nodes by XPath over the dialog's XmlContent, queues answers with Expect or
 * Answer, clicks handlers and asserts on the XML and the status message. The timer consumes the
 * queued answers in order and cancels and records any window that does not match. Run returns the
 * dialog result, and on OK it also returns the saved XML, rule name and version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Microsoft.ConfigurationManagement.IntegrationDevelopmentKit;
using Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder;
using Xunit;

namespace Calranex.Integration.Tests
{
    /// <summary>
    /// The Array Builder dialog, shown as the Profiles Manager shows it and driven through its own handlers (under Xvfb).
    /// The dialogs and message boxes its handlers open are answered in the order a test queues the answers.
    /// </summary>
    public class ArrayBuilderTests
    {
        #region Jobs
        [Fact]
        public void AnEmptyRuleGetsTheDefaultControllerAndOkReturnsItsXml()
        {
            // An empty string stands for a new rule. The script's assertions run inside the
            // dialog's modal loop, and the XML assertions below run after ShowDialog has returned
            // OK.
            Result result = Run(string.Empty, s =>
            {
                ArrayBuilderDialog d = s.Dialog;
                Assert.Equal(Text("ArrayBuilder_Text_ArrayConfigurationRule"), d.RuleName);
                // The one default node is controller 1, and the saved XML below shows it is
                // matched by the Embedded slot.
                Assert.Equal("[1] " + Text("ArrayBuilder_Text_EmbeddedController"), s.Field<TreeView>("treeView1").Nodes[0].Text);

                // OK is refused until the error handling is chosen, and with an empty or taken rule name
                s.Click(d, "buttonOK_Click");
                // Nothing in the error-handling combo has been chosen yet, so this first OK sets
                // the status message and leaves the dialog open.
                Assert.Equal(Text("ArrayBuilder_Error_ControllerConfigDialogErrors"), d.StatusMessage);
                s.Field<ComboBox>("comboBox1").SelectedItem = Text("ArrayBuilder_Control_RuleFailOnFirst");
                TextBox name = s.Field<TextBox>("textBoxRuleName");
                // "Existing rule" is in the RaidProfileNameList that Run sets, so it counts as a
                // taken name, and the empty string is a blank one.
                foreach (string refused in new[] { "Existing rule", string.Empty })
                {
                    name.Text = refused;
                    // The status message is cleared before each click, so the assertion proves
                    // that this click set it, not an earlier one.
                    d.StatusMessage = string.Empty;
                    s.Click(d, "buttonOK_Click");
                    Assert.Equal(Text("ArrayBuilder_Error_ControllerConfigDialogErrors"), d.StatusMessage);
                    Assert.True(d.Visible);
                }

                // The loop ends on the empty name, so the error provider on the name box holds the
                // blank-name message.
                Assert.Equal(Text("ArrayBuilder_Error_RuleNameCannotBeBlank"), s.Field<ErrorProvider>("epRuleName").GetError(name));
                name.Text = "Web servers";
                s.Click(d, "buttonOK_Click");
            });

            // These fields are filled only when ShowDialog returns OK.
            Assert.Equal(DialogResult.OK, result.DialogResult);
            Assert.Equal("Web servers", result.RuleName);
            Assert.Equal("1.0", result.Version);
            // Result.Rule parses the saved StringContent. The vendor name comes from the vendor
            // file, ActionOnFailure from the combo choice, and the default condition has an empty
            // VariableName. That condition holds a non-RAID array with an AllRemaining disk and a
            // logical drive of Maximum size.
            XmlDocument rule = result.Rule;
            Assert.Equal("1.0", Attr(rule, "/ArrayConfigurationFile", "SchemaVersion"));
            Assert.Equal("Calranex", rule.SelectSingleNode("/ArrayConfigurationFile/VendorInfo/Name").InnerText);
            Assert.Equal("FailOnFirst", Attr(rule, "//ArrayConfigurationRule", "ActionOnFailure"));
            Assert.Equal("Web servers", rule.SelectSingleNode("//ArrayConfigurationRule/RuleName").InnerText);
            Assert.Equal("Embedded", Attr(rule, "//Controllers/Controller", "SlotNumber"));
            Assert.Equal("None", Attr(rule, "//Controller/VariableConditions/VariableCondition[@VariableName='']/Arrays/Array", "RaidLevel"));
            Assert.Equal("AllRemaining", Attr(rule, "//Array/Disks/Disk", "Number"));
            Assert.Equal("Maximum", Attr(rule, "//Array/LogicalDrives/LogicalDrive", "Size"));
        }

        [Fact]
        public void ControllersAreAddedEditedMovedAndDeleted()
        {
            Run(string.Empty, s =>
            {
                ArrayBuilderDialog d = s.Dialog;

                // editing without a change is accepted at once; a change is applied
                s.Select("//Controller");
                // Each window must be queued before the click that opens it. The handler shows it
                // modally, so Click returns only after the timer, ticking inside that modal loop,
                // has run the queued action.
                s.Expect<ControllerSettingsDialog>(cs => s.Click(cs, "buttonOK_Click"));
                s.Click(d, "toolStripControllersEdit_Click");
                // This second edit switches the controller to slot matching with slot 2, which the
                // next assertion reads back from SlotNumber.
                s.Expect<ControllerSettingsDialog>(cs => { cs.IsMatchSlotSelected = true; cs.SlotNumber = "2"; s.Click(cs, "buttonOK_Click"); });
                s.Click(d, "toolStripControllersEdit_Click");
                Assert.Equal("2", s.Attr("//Controller", "SlotNumber"));

                // new controllers: embedded with a variable condition (while a condition of the other controller is selected),
                // any controller with exactly 4 disks, all remaining controllers (the dialog's first choice)
                s.Select("//VariableCondition");
                s.Expect<ControllerSettingsDialog>(cs =>
                {
                    // The edit of the embedded controller comes from the dialog flags set here,
                    // and it is added while a condition of controller 1 is selected.
                    cs.IsMatchEmbeddedSelected = true;
                    cs.IsVariableMatchingSelected = true;
                    cs.VariableName = "Model";
                    cs.VariableComparisonSelectedType = "Equals";
                    cs.VariableValue = "C240";
                    s.Click(cs, "buttonOK_Click");
                });
                s.Click(d, "toolStripControllersNew_Click");
                s.Expect<ControllerSettingsDialog>(cs =>
                {
                    cs.IsMatchAnySelected = true;
                    // The disk match is given the localized operator text, the same text the
                    // dialog's combo is compared against through IntegrationKitUtilities.
                    cs.DiskMatchType = IntegrationKitUtilities.GetLocalizedOperator("Exactly");
                    cs.DiskQuantity = "4";
                    s.Click(cs, "buttonOK_Click");
                });
                s.Click(d, "toolStripControllersNew_Click");
                // With no field changed, the dialog's first choice stands, and the assertion below
                // shows that choice as AllRemaining.
                s.Expect<ControllerSettingsDialog>(cs => s.Click(cs, "buttonOK_Click"));
                s.Click(d, "toolStripControllersNew_Click");

                // Attr returns null for a missing attribute and the concatenation turns it into an
                // empty string, so "Any:" fits a SlotNumber that is empty or absent. The order is
                // the edited controller first, then the new ones in the order they were added.
                Assert.Equal(new[] { "Slot:2", "Slot:Embedded", "Any:", "AllRemaining:" }, s.Nodes("//Controller").Select(c => Attr(c, "ControllerMatch") + ":" + Attr(c, "SlotNumber")));
                Assert.Equal(new[] { "1", "2", "3", "4" }, s.Nodes("//Controller").Select(c => Attr(c, "Name")));
                // The new embedded controller gets the Model condition ahead of its own default
                // condition, whose name is empty.
                Assert.Equal(new[] { "Model", string.Empty }, s.Nodes("//Controller[@SlotNumber='Embedded']//VariableCondition").Select(v => Attr(v, "VariableName")));
                Assert.Equal("Equals", s.Attr("//VariableCondition[@VariableName='Model']", "ComparisonOperator"));
                Assert.Equal("Yes", s.Attr("//Controller[@SlotNumber='Embedded']/ControllerOptions/Option[@Name='ClearConfiguration']", "Value"));
                // "Exactly 4 disks" gives the new controller four disks in its non-RAID array.
                Assert.Equal(4, s.Nodes("//Controller[@ControllerMatch='Any']//Array[@RaidLevel='None']/Disks/Disk").Count());

                // a second controller in slot 2 is refused and the dialog comes back
                s.Expect<ControllerSettingsDialog>(cs => { cs.IsMatchSlotSelected = true; cs.SlotNumber = "2"; s.Click(cs, "buttonOK_Click"); });
                // Two answers are queued for one click. The first OK is refused and the settings
                // dialog opens again, so the second answer cancels it.
                s.Expect<ControllerSettingsDialog>(cs => s.Click(cs, "buttonCancel_Click"));
                s.Click(d, "toolStripControllersNew_Click");
                Assert.Equal(Text("ArrayBuilder_Error_CannotAddControllerDuplicateConfig"), d.StatusMessage);
                Assert.Equal(4, s.Nodes("//Controller").Count());

                // the disk count of the "any" controller changes (confirmed): its non-RAID disks follow, its options stay
                s.Select("//Controller[@ControllerMatch='Any']");
                // The order of the queue matters here. The settings dialog comes first and then
                // the confirmation message box that the changed disk count raises.
                s.Expect<ControllerSettingsDialog>(cs => { cs.DiskQuantity = "6"; s.Click(cs, "buttonOK_Click"); });
                s.Answer(DialogResult.Yes);
                s.Click(d, "toolStripControllersEdit_Click");
                Assert.Equal("6", s.Attr("//Controller[@ControllerMatch='Any']", "NumberOfDisks"));
                Assert.Equal(6, s.Nodes("//Controller[@ControllerMatch='Any']//Array[@RaidLevel='None']/Disks/Disk").Count());
                // The controller's ClearConfiguration option keeps the value "Yes" that it was
                // created with.
                Assert.Equal("Yes", s.Attr("//Controller[@ControllerMatch='Any']/ControllerOptions/Option", "Value"));

                // move up and down, then delete (confirmed); the rest are renumbered
                s.Select("//Controller[@SlotNumber='Embedded']");
                // The embedded controller is named "2", so moving it up makes it "1", and moving
                // it down gives back "2".
                s.Click(d, "toolStripMoveUp_Click");
                Assert.Equal("1", s.Attr("//Controller[@SlotNumber='Embedded']", "Name"));
                s.Click(d, "toolStripMoveDown_Click");
                Assert.Equal("2", s.Attr("//Controller[@SlotNumber='Embedded']", "Name"));
                s.Select("//Controller[@SlotNumber='2']");
                s.Answer(DialogResult.Yes);
                s.Click(d, "toolStripControllersDelete_Click");
                // Deleting slot 2 leaves three controllers renamed 1 to 3. The Any and
                // AllRemaining controllers show ":2" and ":3" because they have no slot value.
                Assert.Equal(new[] { "Embedded:1", ":2", ":3" }, s.Nodes("//Controller").Select(c => Attr(c, "SlotNumber") + ":" + Attr(c, "Name")));
                // Close cancels the dialog, so Run keeps no XML, and only the live XmlContent was
                // checked.
                s.Close();
            });

            // an "exactly 4 disks" controller cut to 2: its non-RAID disk and then the array's hot spare go
            string rule = Rule("<Controller Name='1' ControllerMatch='Any' NumberOfDisks='4' DiskMatch='Equal' SlotNumber=''>" + Condition(
                Array("A", "1", "<Disk Number='1' Usage='Standard'/><Disk Number='2' Usage='Standard'/><Disk Number='3' Usage='HotSpare'/>") + Array("B", "None", "<Disk Number='4' Usage='Standard'/>")) + "</Controller>");
            // The controller has four disks: two standard disks and a hot spare in RAID 1 array A,
            // and one disk in non-RAID array B. Cut to two, only A's two standard disks are left.
            Run(rule, s =>
            {
                s.Select("//Controller");
                s.Expect<ControllerSettingsDialog>(cs => { cs.DiskQuantity = "2"; s.Click(cs, "buttonOK_Click"); });
                s.Answer(DialogResult.Yes);
                s.Click(s.Dialog, "toolStripControllersEdit_Click");
                // Disk's grandparent is the Array element (Disk, then Disks, then Array), so each
                // entry pairs the array's RAID level with the disk's usage.
                Assert.Equal(new[] { "1:Standard", "1:Standard" }, s.Nodes("//Disk").Select(x => Attr(x.ParentNode.ParentNode, "RaidLevel") + ":" + Attr(x, "Usage")));
                s.Close();
            });
        }

        [Fact]
        public void VariableConditionsAreAddedEditedMovedAndDeleted()
        {
            Run(string.Empty, s =>
            {
                ArrayBuilderDialog d = s.Dialog;
                s.Select("//Controller");
                // SetCondition fills in the condition and clicks OK inside the queued action. The
                // new conditions are listed in creation order, ahead of the default empty one.
                s.Expect<ControllerSettingsDialog>(cs => SetCondition(s, cs, "Role", "Equals", "Web"));
                s.Click(d, "toolStripVariablesNew_Click");
                s.Select("//Controller");
                s.Expect<ControllerSettingsDialog>(cs => SetCondition(s, cs, "Model", "BeginsWith", "C2"));
                s.Click(d, "toolStripVariablesNew_Click");
                Assert.Equal(new[] { "Role", "Model", string.Empty }, s.Nodes("//VariableCondition").Select(v => Attr(v, "VariableName")));

                // editing without a change is accepted at once and keeps the condition selected; a change is applied
                s.Select("//VariableCondition[@VariableName='Role']");
                s.Expect<ControllerSettingsDialog>(cs => s.Click(cs, "buttonOK_Click"));
                s.Click(d, "toolStripVariablesEdit_Click");
                // Assert.Same compares the TreeNode mapped from the Role condition with the tree's
                // selected node, so the unchanged edit kept that selection.
                Assert.Same(s.TreeNode("//VariableCondition[@VariableName='Role']"), s.Field<TreeView>("treeView1").SelectedNode);
                s.Expect<ControllerSettingsDialog>(cs => { cs.VariableValue = "Db"; s.Click(cs, "buttonOK_Click"); });
                s.Click(d, "toolStripVariablesEdit_Click");
                Assert.Equal("Db", s.Attr("//VariableCondition[@VariableName='Role']", "VariableValue"));

                // a change that copies another condition is refused and the dialog comes back
                s.Expect<ControllerSettingsDialog>(cs => SetCondition(s, cs, "Model", "BeginsWith", "C2"));
                s.Expect<ControllerSettingsDialog>(cs => s.Click(cs, "buttonCancel_Click"));
                s.Click(d, "toolStripVariablesEdit_Click");
                Assert.Equal(Text("ArrayBuilder_Error_CannotAddVariableDuplicateConfig"), d.StatusMessage);

                s.Select("//VariableCondition[@VariableName='Model']");
                // Model is moved above Role and then back again, which the two assertions check
                // against the order of the XML nodes.
                s.Click(d, "toolStripMoveUp_Click");
                Assert.Equal(new[] { "Model", "Role", string.Empty }, s.Nodes("//VariableCondition").Select(v => Attr(v, "VariableName")));
                s.Click(d, "toolStripMoveDown_Click");
                Assert.Equal(new[] { "Role", "Model", string.Empty }, s.Nodes("//VariableCondition").Select(v => Attr(v, "VariableName")));

                // delete (confirmed); the default condition stays
                s.Answer(DialogResult.Yes);
                s.Click(d, "toolStripVariablesDelete_Click");
                s.Select("//VariableCondition[@VariableName='']");
                // No answer is queued here, so the refused delete of the default condition must
                // open no window, or CheckAnswered fails.
                s.Click(d, "toolStripVariablesDelete_Click");
                Assert.Equal(Text("ArrayBuilder_Error_CannotDeleteDefaultVariable"), d.StatusMessage);
                Assert.Equal(new[] { "Role", string.Empty }, s.Nodes("//VariableCondition").Select(v => Attr(v, "VariableName")));
                s.Close();
            });
        }

        [Fact]
        public void ArraysOfEachRaidLevelAreAddedEditedAndDeleted()
        {
            Run(string.Empty, s =>
            {
                ArrayBuilderDialog d = s.Dialog;
                // Each AddArray adds to the default condition. Passing "3" as the span length for
                // RAID 50 gives 3 × SpanDepth 2 = 6 disks.
                AddArray(s, "5", null, false);
                AddArray(s, "0", null, false);
                AddArray(s, "1", null, true);
                AddArray(s, "10", null, false);
                AddArray(s, "50", "3", true);

                // The new arrays are named A to E in the order they were added, with 3, 2, 2, 4
                // and 6 disks. The non-RAID array F, with its one AllRemaining disk, comes last.
                Assert.Equal(new[] { "A:5:3", "B:0:2", "C:1:2", "D:10:4", "E:50:6", "F:None:1" },
                    s.Nodes("//Array").Select(a => Attr(a, "Name") + ":" + Attr(a, "RaidLevel") + ":" + a.SelectNodes("Disks/Disk").Count));
                Assert.Equal("3", s.Attr("//Array[@RaidLevel='50']", "SpanLength"));
                Assert.Equal("2", s.Attr("//Array[@RaidLevel='50']", "SpanDepth"));
                // RAID 1 array C and RAID 50 array E were both added as bootable, but only E, the
                // later one, is still True.
                Assert.Equal(new[] { "False", "False", "False", "False", "True" }, s.Nodes("//Array[@RaidLevel!='None']").Select(a => Attr(a, "IsBootable")));

                // RAID 5 to 6 takes one more disk; RAID 6 to 0 gives two back (confirmed)
                s.Select("//Array[@RaidLevel='5']");
                // No message box is queued for the change from 5 to 6, and the array's disks go
                // from 3 to 4. The change from 6 to 0 is confirmed and goes from 4 back to 2.
                s.Expect<ArraySettingsDialog>(a => { Assert.Equal("5", a.ArrayLevelSelected); a.ArrayLevelSelected = "6"; s.Click(a, "buttonOK_Click"); });
                s.Click(d, "toolStripArrayEdit_Click");
                Assert.Equal(4, s.Nodes("//Array[@Name='A']/Disks/Disk").Count());
                s.Expect<ArraySettingsDialog>(a => { a.ArrayLevelSelected = "0"; s.Click(a, "buttonOK_Click"); });
                s.Answer(DialogResult.Yes);
                s.Click(d, "toolStripArrayEdit_Click");
                Assert.Equal("0", s.Attr("//Array[@Name='A']", "RaidLevel"));
                Assert.Equal(2, s.Nodes("//Array[@Name='A']/Disks/Disk").Count());

                s.Select("//Array[@RaidLevel='10']");
                // The deletion of RAID 10 array D is confirmed, which leaves five of the six
                // arrays.
                s.Answer(DialogResult.Yes);
                s.Click(d, "toolStripArrayDelete_Click");
                Assert.Empty(s.Nodes("//Array[@RaidLevel='10']"));
                Assert.Equal(5, s.Nodes("//Array").Count());
                s.Close();
            });
        }

        [Fact]
        public void LogicalDrivesAreSizedEditedAndDeleted()
        {
            Run(string.Empty, s =>
            {
                ArrayBuilderDialog d = s.Dialog;
                AddArray(s, "5", null, false);
                string drives = "//Array[@Name='A']/LogicalDrives/LogicalDrive";

                // the only drive of an array stays
                s.Select(drives);
                // No answer is queued, so deleting the array's only drive is refused without
                // opening a message box.
                s.Click(d, "toolStripLogicalDriveDelete_Click");
                Assert.Equal(Text("ArrayBuilder_Error_CannotDeleteDefaultLogicalDrive"), d.StatusMessage);

                s.Select("//Array[@Name='A']");
                // The new-drive dialog starts with exact size selected, and 100 is saved as Size
                // 100 of Type GB. The percentage choice after it saves Type Percent.
                s.Expect<LogicalDriveSettingsDialog>(l => { Assert.True(l.UsesExactSize); l.DriveSize = "100"; s.Click(l, "buttonOK_Click"); });
                s.Click(d, "toolStripLogicalDriveNew_Click");
                s.Select("//Array[@Name='A']");
                s.Expect<LogicalDriveSettingsDialog>(l => { l.UsesPercentage = true; l.DrivePercent = "25"; s.Click(l, "buttonOK_Click"); });
                s.Click(d, "toolStripLogicalDriveNew_Click");
                // New drives are numbered ahead of the Maximum drive, which is renumbered 3 behind
                // them.
                Assert.Equal(new[] { "1:100:GB", "2:25:Percent", "3:Maximum:GB" }, s.Nodes(drives).Select(l => Attr(l, "Number") + ":" + Attr(l, "Size") + ":" + Attr(l, "Type")));
                // "[1]" indexes the LogicalDrive step, so this reads the first drive's WritePolicy
                // option.
                Assert.Equal("WriteThrough", s.Attr(drives + "[1]/LogicalDriveOptions/Option[@Name='WritePolicy']", "Value"));

                // a second drive of maximum size is refused and the dialog comes back
                s.Select("//Array[@Name='A']");
                // With a Maximum drive already present, a second one is refused, the dialog opens
                // again, and the queued cancel closes it.
                s.Expect<LogicalDriveSettingsDialog>(l => { l.UsesMaximum = true; s.Click(l, "buttonOK_Click"); });
                s.Expect<LogicalDriveSettingsDialog>(l => s.Click(l, "buttonCancel_Click"));
                s.Click(d, "toolStripLogicalDriveNew_Click");
                Assert.Equal(3, s.Nodes(drives).Count());

                s.Select(drives + "[1]");
                // The edit dialog opens with the drive's stored size, and 200 replaces it.
                s.Expect<LogicalDriveSettingsDialog>(l => { Assert.Equal("100", l.DriveSize); l.DriveSize = "200"; s.Click(l, "buttonOK_Click"); });
                s.Click(d, "toolStripLogicalDriveEdit_Click");
                Assert.Equal("200", s.Attr(drives + "[1]", "Size"));

                // without the drive of maximum size, a new one may take the rest
                s.Select(drives + "[@Size='Maximum']");
                // Once the Maximum drive is deleted, a new Maximum drive is accepted and again
                // takes number 3.
                s.Answer(DialogResult.Yes);
                s.Click(d, "toolStripLogicalDriveDelete_Click");
                s.Select("//Array[@Name='A']");
                s.Expect<LogicalDriveSettingsDialog>(l => { l.UsesMaximum = true; s.Click(l, "buttonOK_Click"); });
                s.Click(d, "toolStripLogicalDriveNew_Click");
                Assert.Equal(new[] { "1:200", "2:25", "3:Maximum" }, s.Nodes(drives).Select(l => Attr(l, "Number") + ":" + Attr(l, "Size")));
                s.Close();
            });
        }

        [Fact]
        public void DisksAreAddedChangedMovedAndDeletedWithinTheRaidRules()
        {
            Run(string.Empty, s =>
            {
                ArrayBuilderDialog d = s.Dialog;
                AddArray(s, "5", null, false);
                AddArray(s, "0", null, false);
                string raid5 = "//Array[@RaidLevel='5']", raid0 = "//Array[@RaidLevel='0']";

                s.Select(raid5);
                // Adding a single disk opens no dialog and takes RAID 5 from 3 disks to 4.
                s.Click(d, "toolStripDiskNewSingle_Click");
                s.Select(raid5);
                // The quantity dialog opens with 2, giving 6 disks. The hot spare then makes 7.
                s.Expect<DiskSettingsDialog>(ds => { Assert.Equal(2, ds.DiskQuantity); s.Click(ds, "buttonOK_Click"); });
                s.Click(d, "toolStripDiskNewMultiple_Click");
                s.Select(raid5);
                s.Click(d, "toolStripDiskNewHotSpare_Click");
                s.Select("//VariableCondition");
                // A global hot spare is added while a condition is selected, and it lands in that
                // condition's GlobalHotSpares disks.
                s.Click(d, "toolStripDiskNewGlobalHotSpare_Click");
                Assert.Equal(new[] { "Standard", "Standard", "Standard", "Standard", "Standard", "Standard", "HotSpare" }, s.Nodes(raid5 + "/Disks/Disk").Select(x => Attr(x, "Usage")));
                Assert.Equal("GlobalHotSpare", s.Attr("//GlobalHotSpares/Disks/Disk", "Usage"));

                // all remaining disks: refused while the non-RAID disks hold them, then taken by the last array
                s.Select(raid0);
                // The default non-RAID array still holds the AllRemaining disk, so RAID 0 cannot
                // take it until that disk is deleted.
                s.Click(d, "toolStripDiskNewAllRemaining_Click");
                Assert.Equal(Text("ArrayBuilder_Error_CannotAddDisk_AllRemainingExists"), d.StatusMessage);
                s.Select("//Array[@RaidLevel='None']/Disks/Disk");
                s.Click(d, "toolStripDiskDelete_Click");
                s.Select(raid0);
                s.Click(d, "toolStripDiskNewAllRemaining_Click");
                // The AllRemaining disk is appended as the last disk of RAID 0, giving it 3 disks.
                Assert.Equal("AllRemaining", s.Attr(raid0 + "/Disks/Disk[last()]", "Number"));

                // change type: standard to hot spare and to global hot spare, hot spare back to standard
                s.Select(raid5 + "/Disks/Disk[1]");
                // RAID 5 goes from six standard disks and one hot spare to 5 + 2. Moving one
                // standard disk to the global hot spares leaves 4 + 2, and the hot spare turned
                // back to standard gives 5 + 1.
                s.Click(d, "toolStripDiskChangeToHotSpare_Click");
                Assert.Equal(2, s.Nodes(raid5 + "/Disks/Disk[@Usage='HotSpare']").Count());
                s.Select(raid5 + "/Disks/Disk[@Usage='Standard']");
                s.Click(d, "toolStripDiskChangeToGlobalHotSpare_Click");
                Assert.Equal(new[] { "GlobalHotSpare", "GlobalHotSpare" }, s.Nodes("//GlobalHotSpares/Disks/Disk").Select(x => Attr(x, "Usage")));
                // GlobalHotSpares holds disks only, and no LogicalDrives element is added there.
                Assert.Empty(s.Nodes("//GlobalHotSpares/LogicalDrives"));
                s.Select(raid5 + "/Disks/Disk[@Usage='HotSpare']");
                s.Click(d, "toolStripDiskChangeToStandard_Click");
                Assert.Equal(5, s.Nodes(raid5 + "/Disks/Disk[@Usage='Standard']").Count());
                Assert.Equal(1, s.Nodes(raid5 + "/Disks/Disk[@Usage='HotSpare']").Count());

                // move a disk to the RAID 0 array picked from the list, then delete one
                s.Select(raid5 + "/Disks/Disk[1]");
                // PickArray selects RAID 0 in the picker. RAID 5 goes from 6 disks to 5 and RAID 0
                // from 3 to 4, and the delete that follows leaves 3.
                s.Expect<TreeListPickerDialog>(p => PickArray(s, p, n => Attr(n, "RaidLevel") == "0"));
                s.Click(d, "toolStripDiskMoveToArray_Click");
                Assert.Equal(5, s.Nodes(raid5 + "/Disks/Disk").Count());
                Assert.Equal(4, s.Nodes(raid0 + "/Disks/Disk").Count());
                s.Select(raid0 + "/Disks/Disk[1]");
                s.Click(d, "toolStripDiskDelete_Click");
                Assert.Equal(3, s.Nodes(raid0 + "/Disks/Disk").Count());

                // the RAID minimum and the even count refuse what breaks them and leave the rule as it was
                AddArray(s, "1", null, false);
                // The new RAID 1 array has two disks. Turning one into a hot spare or deleting it
                // would leave one, so both are refused, and the serialized XML is compared to
                // prove nothing changed.
                string before = d.XmlContent.OuterXml;
                s.Select("//Array[@RaidLevel='1']/Disks/Disk[1]");
                s.Click(d, "toolStripDiskChangeToHotSpare_Click");
                Assert.Equal(Text("ArrayBuilder_Error_CannotChangeDisk_BreaksRAIDConfig"), d.StatusMessage);
                s.Select("//Array[@RaidLevel='1']/Disks/Disk[1]");
                // The Yes answer is queued for the message box this delete opens. Unused answers
                // fail CheckAnswered, so the box is shown before the refusal.
                s.Answer(DialogResult.Yes);
                s.Click(d, "toolStripDiskDelete_Click");
                Assert.Equal(Text("ArrayBuilder_Error_CannotDeleteDisk_BreaksRAIDConfig"), d.StatusMessage);
                Assert.Equal(before, d.XmlContent.OuterXml);
                s.Close();
            });

            // a controller of exactly 3 disks: a non-RAID disk moved into its RAID 1 array would need a fourth one
            string rule = Rule("<Controller Name='1' ControllerMatch='Any' NumberOfDisks='3' DiskMatch='Equal' SlotNumber=''>" + Condition(
                Array("A", "1", "<Disk Number='1' Usage='Standard'/><Disk Number='2' Usage='Standard'/>") + Array("B", "None", "<Disk Number='3' Usage='Standard'/>")) + "</Controller>");
            // Moving the non-RAID disk into RAID 1 array A would give it three disks. The
            // confirmation is answered, then the move is refused and the XML stays as it was.
            Run(rule, s =>
            {
                string before = s.Dialog.XmlContent.OuterXml;
                s.Select("//Array[@RaidLevel='None']/Disks/Disk");
                s.Expect<TreeListPickerDialog>(p => PickArray(s, p, n => Attr(n, "RaidLevel") == "1"));
                s.Answer(DialogResult.Yes);
                s.Click(s.Dialog, "toolStripDiskMoveToArray_Click");
                Assert.Equal(Text("ArrayBuilder_Error_CannotChangeArrayNotEnoughDisks"), s.Dialog.StatusMessage);
                Assert.Equal(before, s.Dialog.XmlContent.OuterXml);
                s.Close();
            });
        }

        [Fact]
        public void AnExistingRuleIsLoadedEditedAndSavedBack()
        {
            // the non-RAID disks first, an array without disks, one without logical drives
            string rule = Rule("<Controller Name='1' ControllerMatch='Slot' SlotNumber='3'>" + Condition(
                "<Array Name='C' RaidLevel='None'><Disks><Disk Number='1' Usage='Standard'/></Disks><LogicalDrives/></Array>" +
                "<Array Name='A' RaidLevel='0' SpanLength='0' SpanDepth='0' IsBootable='True'><LogicalDrives><LogicalDrive FailOnError='false' Number='1' Size='Maximum' Type='GB'/></LogicalDrives></Array>" +
                "<Array Name='B' RaidLevel='0' SpanLength='0' SpanDepth='0' IsBootable='False'><Disks><Disk Number='2' Usage='Standard'/><Disk Number='3' Usage='Standard'/><Disk Number='4' Usage='Standard'/></Disks></Array>") +
                "</Controller>").Replace("ActionOnFailure=''", "ActionOnFailure='FailOnAny'");
            // The loaded rule has three arrays in the order C, A, B, and the disk counts read 1,
            // 1, 3. A, which was loaded without disks, shows one, and B, loaded without logical
            // drives, gets a Maximum drive.
            Result saved = Run(rule, s =>
            {
                Assert.Equal("Loaded rule", s.Dialog.RuleName);
                Assert.Equal(new[] { 1, 1, 3 }, s.Nodes("//Array").Select(a => a.SelectNodes("Disks/Disk").Count));
                Assert.Equal("Maximum", s.Attr("//Array[@Name='B']/LogicalDrives/LogicalDrive", "Size"));
                Assert.NotNull(s.TreeNode("//Array[@Name='A']/Disks/Disk"));

                // a disk of B moved to the array picked in the list lands in that array
                s.Select("//Array[@Name='B']/Disks/Disk[1]");
                // One of B's disks moves to A, so after OK the saved counts read 1, 2, 2. The
                // FailOnAny value put in by Replace survives the save.
                s.Expect<TreeListPickerDialog>(p => PickArray(s, p, n => Attr(n, "Name") == "A"));
                s.Click(s.Dialog, "toolStripDiskMoveToArray_Click");
                s.Click(s.Dialog, "buttonOK_Click");
            });

            Assert.Equal(DialogResult.OK, saved.DialogResult);
            Assert.Equal(new[] { 1, 2, 2 }, saved.Rule.SelectNodes("//Array").Cast<XmlNode>().Select(a => a.SelectNodes("Disks/Disk").Count));
            Assert.Equal("FailOnAny", Attr(saved.Rule, "//ArrayConfigurationRule", "ActionOnFailure"));

            // saved and loaded again, the rule comes back unchanged
            Result again = Run(saved.Xml, s => s.Click(s.Dialog, "buttonOK_Click"));
            Assert.Equal(Strip(saved.Xml), Strip(again.Xml));

            // a rule without controllers loads and its node can be selected; a vendor file without vendor information still saves
            Run(Rule(string.Empty), s =>
            {
                TreeView tree = s.Field<TreeView>("treeView1");
                // A rule with no controllers shows the localized "None" node at the root.
                Assert.Equal(Text("ArrayBuilder_Text_None"), tree.Nodes[0].Text);
                // Clearing the selection and then selecting the root node raises the tree's
                // selection handling for the node that stands for the empty controller list. The
                // run fails if that throws.
                tree.SelectedNode = null;
                tree.SelectedNode = tree.Nodes[0];
                s.Close();
            });
            // A bare ArrayBuilderConfigFile root replaces the vendor file, so the rule is saved
            // without any vendor information.
            XmlDocument noVendor = new XmlDocument();
            noVendor.LoadXml("<ArrayBuilderConfigFile/>");
            Result plain = Run(rule, s => s.Click(s.Dialog, "buttonOK_Click"), noVendor);
            Assert.Equal("Loaded rule", plain.Rule.SelectSingleNode("//RuleName").InnerText);
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Fills the name, comparison and value and clicks OK. Callers that add a new condition
        /// rely on the dialog's own choice of variable matching.
        /// </summary>
        private static void SetCondition(Session s, ControllerSettingsDialog cs, string name, string comparison, string value)
        {
            cs.VariableName = name;
            cs.VariableComparisonSelectedType = comparison;
            cs.VariableValue = value;
            s.Click(cs, "buttonOK_Click");
        }

        /// <summary>
        /// Selects the default condition (empty VariableName), so the new array goes there. A null
        /// span length leaves the dialog's own span setting.
        /// </summary>
        private static void AddArray(Session s, string level, string spanLength, bool bootable)
        {
            s.Select("//VariableCondition[@VariableName='']");
            s.Expect<ArraySettingsDialog>(a =>
            {
                a.ArrayLevelSelected = level;
                if (spanLength != null)
                {
                    a.SpanLength = spanLength;
                }

                a.IsBootable = bootable;
                s.Click(a, "buttonOK_Click");
            });
            s.Click(s.Dialog, "toolStripArrayNew_Click");
        }

        /// <summary>
        /// Single throws unless the picker holds exactly one TreeView and exactly one listed node
        /// whose Tag XmlNode satisfies the predicate.
        /// </summary>
        private static void PickArray(Session s, TreeListPickerDialog picker, Func<XmlNode, bool> array)
        {
            TreeView list = picker.Controls.OfType<TreeView>().Single();
            list.SelectedNode = picker.TreeContents.Cast<TreeNode>().Single(n => array((XmlNode)n.Tag));
            s.Click(picker, "buttonOK_Click");
        }

        /// <summary>
        /// ActionOnFailure is left empty so a test can Replace it. The rule name is always "Loaded
        /// rule", which the tests assert.
        /// </summary>
        private static string Rule(string controllers)
        {
            return "<ArrayConfigurationFile><ArrayConfigurationRule ActionOnFailure=''><RuleName>Loaded rule</RuleName><Controllers>" + controllers + "</Controllers></ArrayConfigurationRule></ArrayConfigurationFile>";
        }

        /// <summary>
        /// Wraps the arrays in a default condition whose name, value and operator are empty, with
        /// an empty GlobalHotSpares disk list.
        /// </summary>
        private static string Condition(string arrays)
        {
            return "<VariableConditions><VariableCondition VariableName='' VariableValue='' ComparisonOperator=''><Arrays>" + arrays + "</Arrays><GlobalHotSpares><Disks/></GlobalHotSpares></VariableCondition></VariableConditions>";
        }

        /// <summary>
        /// Each array gets spans of 0 and one logical drive, number 1, of Maximum size in GB.
        /// </summary>
        private static string Array(string name, string level, string disks)
        {
            return "<Array Name='" + name + "' RaidLevel='" + level + "' SpanLength='0' SpanDepth='0' IsBootable='False'><Disks>" + disks + "</Disks><LogicalDrives><LogicalDrive FailOnError='false' Number='1' Size='Maximum' Type='GB'/></LogicalDrives></Array>";
        }

        private static string Strip(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            doc.DocumentElement.RemoveAttribute("Created");
            return doc.OuterXml;
        }

        /// <summary>
        /// Returns null for a missing attribute, so callers that concatenate get an empty string.
        /// </summary>
        private static string Attr(XmlNode node, string name)
        {
            XmlAttribute attribute = node.Attributes[name];
            return attribute == null ? null : attribute.Value;
        }

        /// <summary>
        /// The XPath must match a node, because the node's attributes are read directly.
        /// </summary>
        private static string Attr(XmlNode root, string xpath, string name)
        {
            return Attr(root.SelectSingleNode(xpath), name);
        }

        /// <summary>
        /// Reads the localized string from the ArrayBuilder assembly's resources for the current UI
        /// culture, so the assertions compare against the same text the dialog shows.
        /// </summary>
        private static string Text(string name)
        {
            return new ResourceManager("Microsoft.ConfigurationManagement.OemDeployment.ArrayBuilder.Properties.Resources", typeof(ArrayBuilderDialog).Assembly).GetString(name);
        }

        /// <summary>
        /// Walks up from the test output folder until it finds
        /// src/Calranex.Integration.ProfilesManager, so the tests must run from inside that source
        /// tree. It then loads the vendor configuration file kept under XmlStorage.
        /// </summary>
        private static XmlDocument VendorFile()
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "src", "Calranex.Integration.ProfilesManager")))
            {
                dir = dir.Parent;
            }

            XmlDocument config = new XmlDocument();
            config.Load(Path.Combine(dir.FullName, "src", "Calranex.Integration.ProfilesManager", "XmlStorage", "Extensions", "Calranex", "IMC", "Calranex.ArrayBuilderConfigFile.XML"));
            return config;
        }

        /// <summary>
        /// Xml, RuleName and Version stay null unless the dialog returned OK.
        /// </summary>
        private sealed class Result
        {
            public DialogResult DialogResult;
            public string Xml;
            public string RuleName;
            public string Version;

            public XmlDocument Rule
            {
                get
                {
                    // Each read of Rule parses Xml again and returns a new document.
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(Xml);
                    return doc;
                }
            }
        }

        /// <summary>
        /// Creates the dialog as the Profiles Manager does, shows it on a UI thread of its own, runs the script once it is up
        /// and reads the result as the Profiles Manager does.
        /// </summary>
        private static Result Run(string rule, Action<Session> script, XmlDocument config = null)
        {
            // The dialog and the session live on the UI thread. The test thread only waits in
            // RunOnUiThread and gets back the filled Result.
            Result result = new Result();
            Exception failure = null;
            RunOnUiThread(() =>
            {
                using (ArrayBuilderDialog dialog = new ArrayBuilderDialog())
                using (Session session = new Session(dialog))
                {
                    dialog.XmlConfigInfo = config ?? VendorFile();
                    dialog.StringContent = rule;
                    // The content is set first and the changed flag is cleared afterwards, as the
                    // Profiles Manager does when it opens a rule.
                    dialog.TextWasChanged = false;
                    // The names in this list count as taken, which is why "Existing rule" is
                    // refused.
                    dialog.RaidProfileNameList = new List<string> { "Existing rule" };
                    // BeginInvoke posts the script to the dialog's message loop, so it starts
                    // after Shown returns, inside ShowDialog's modal loop, on the thread that owns
                    // the dialog.
                    dialog.Shown += (sender, e) => dialog.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            script(session);
                            session.CheckAnswered();
                        }
                        catch (Exception ex)
                        {
                            // The failure is kept and the dialog is cancelled so that ShowDialog
                            // returns. It is then thrown again, wrapped, on this thread.
                            failure = ex;
                            session.Close();
                        }
                    }));
                    result.DialogResult = dialog.ShowDialog();
                    if (failure != null)
                    {
                        throw new Exception("Array Builder session failed", failure);
                    }
                    // A second check catches windows the timer met after the script's own check,
                    // up to the moment the dialog closed.
                    session.CheckAnswered();
                    if (result.DialogResult == DialogResult.OK)
                    {
                        result.Xml = dialog.StringContent;
                        result.RuleName = dialog.RuleName;
                        result.Version = dialog.Version;
                    }
                }
            });
            return result;
        }

        /// <summary>Runs the action on a UI thread of its own, as the console runs its dialogs; its failure fails the test.</summary>
        internal static void RunOnUiThread(Action action)
        {
            // WinForms windows need an STA thread. The thread is a background one, so a dialog
            // left hanging does not keep the process alive after the 120-second Join fails.
            Exception failure = null;
            Thread ui = new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    // The exception is caught here because a throw on this thread would not reach
                    // xUnit. It is rethrown, wrapped, on the test thread once the join succeeds.
                    failure = ex;
                }
            });
            ui.IsBackground = true;
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(ui.Join(TimeSpan.FromSeconds(120)), "the dialog did not close");
            if (failure != null)
            {
                throw new Exception("UI thread failed", failure);
            }
        }

        /// <summary>
        /// The dialog under test and the answers to the windows its handlers open.
        /// </summary>
        private sealed class Session : IDisposable
        {
            /// <summary>
            /// Each entry pairs a test for the window with the action that answers it. Only the
            /// head of the queue is ever tried.
            /// </summary>
            private readonly Queue<KeyValuePair<Func<Form, bool>, Action<Form>>> answers = new Queue<KeyValuePair<Func<Form, bool>, Action<Form>>>();
            /// <summary>
            /// Forms seen on one tick and awaiting their answer on the next.
            /// </summary>
            private readonly HashSet<Form> shown = new HashSet<Form>();
            /// <summary>
            /// Forms already answered or cancelled in their current showing, so that each form is
            /// handled once per showing.
            /// </summary>
            private readonly HashSet<Form> answered = new HashSet<Form>();
            private readonly List<string> unexpected = new List<string>();
            /// <summary>
            /// A Windows Forms timer ticks through whichever message loop is running on the UI
            /// thread, including the nested modal loops of child dialogs and message boxes. That
            /// lets it answer them while a Click call is blocked.
            /// </summary>
            private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

            public Session(ArrayBuilderDialog dialog)
            {
                Dialog = dialog;
                // Every 20 ms the open forms are scanned, so a new window is answered within about
                // two ticks.
                timer.Interval = 20;
                timer.Tick += (sender, e) => AnswerOpenWindows();
                timer.Start();
            }

            public ArrayBuilderDialog Dialog { get; private set; }

            /// <summary>The next window to open is a T; the action fills it in and closes it.</summary>
            public void Expect<T>(Action<T> action) where T : Form
            {
                // The window is matched by type, and the action gets the typed form.
                answers.Enqueue(new KeyValuePair<Func<Form, bool>, Action<Form>>(f => f is T, f => action((T)f)));
            }

            /// <summary>The next window to open is a message box, answered with the given button.</summary>
            public void Answer(DialogResult answer)
            {
                // Setting DialogResult on a modal form closes it and ends its ShowDialog with that
                // result.
                answers.Enqueue(new KeyValuePair<Func<Form, bool>, Action<Form>>(IsMessageBox, f => f.DialogResult = answer));
            }

            /// <summary>
            /// Fails on any window that was cancelled as unexpected or any queued answer that was
            /// never used.
            /// </summary>
            public void CheckAnswered()
            {
                Assert.Empty(unexpected);
                Assert.Empty(answers);
            }

            public void Close()
            {
                // Setting DialogResult on the shown modal dialog ends ShowDialog with Cancel. Once
                // the dialog is hidden, nothing is changed.
                if (Dialog.Visible)
                {
                    Dialog.DialogResult = DialogResult.Cancel;
                }
            }

            public T Field<T>(string name)
            {
                // Reads a private instance field of the dialog by name through reflection.
                return (T)typeof(ArrayBuilderDialog).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Dialog);
            }

            public void Click(Form form, string handler)
            {
                // Calls the private handler synchronously with the form as sender. Exceptions
                // raised by the handler arrive wrapped in TargetInvocationException.
                form.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { form, EventArgs.Empty });
            }

            public IEnumerable<XmlNode> Nodes(string xpath)
            {
                // The nodes are copied into a list so that later edits to XmlContent do not change
                // what the caller is enumerating.
                return Dialog.XmlContent.SelectNodes(xpath).Cast<XmlNode>().ToList();
            }

            public string Attr(string xpath, string name)
            {
                XmlNode node = Dialog.XmlContent.SelectSingleNode(xpath);
                // The XPath is used as the failure message, so a missing node names the path that
                // failed to match.
                Assert.True(node != null, xpath);
                return ArrayBuilderTests.Attr(node, name);
            }

            public TreeNode TreeNode(string xpath)
            {
                TreeNode node;
                // xmlToTreeNode is keyed by the XmlNode instance the XPath returns. A node with no
                // tree node gives null.
                Field<Dictionary<XmlNode, TreeNode>>("xmlToTreeNode").TryGetValue(Dialog.XmlContent.SelectSingleNode(xpath), out node);
                return node;
            }

            /// <summary>Selects the tree node of the rule's node, as a click does.</summary>
            public void Select(string xpath)
            {
                TreeNode node = TreeNode(xpath);
                Assert.True(node != null, xpath);
                // Setting SelectedNode raises the tree's selection events, as a user click would.
                Field<TreeView>("treeView1").SelectedNode = node;
            }

            public void Dispose()
            {
                timer.Dispose();
            }

            private static bool IsMessageBox(Form form)
            {
                // Message boxes are recognized by their type name, because they are not forms of a
                // type the test can name.
                return form.GetType().Name.Contains("MessageBox");
            }

            private void AnswerOpenWindows()
            {
                // The open forms are copied into a list first, because answering a form closes it
                // and changes Application.OpenForms.
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    // The dialog under test, hidden forms and forms already handled in this
                    // showing are skipped.
                    if (form == Dialog || !form.Visible || answered.Contains(form))
                    {
                        continue;
                    }

                    // a window is answered on the tick after it showed up, once it has taken the focus
                    if (shown.Add(form))
                    {
                        // When the form hides or shows again it is forgotten, so a dialog that
                        // reopens is answered afresh.
                        form.VisibleChanged += (sender, e) => { shown.Remove(form); answered.Remove(form); };
                        continue;
                    }

                    // The form is marked before it is acted on, so a later tick cannot handle the
                    // same showing twice.
                    answered.Add(form);
                    // A window that does not fit the head of the queue leaves the queue untouched,
                    // and later answers keep their order.
                    if (answers.Count > 0 && answers.Peek().Key(form))
                    {
                        answers.Dequeue().Value(form);
                    }
                    else
                    {
                        // An unexpected window is recorded and cancelled, so the handler that
                        // opened it returns and CheckAnswered reports it.
                        unexpected.Add(form.GetType().Name + ": " + form.Text);
                        form.DialogResult = DialogResult.Cancel;
                    }
                }
            }
        }
        #endregion
    }
}
