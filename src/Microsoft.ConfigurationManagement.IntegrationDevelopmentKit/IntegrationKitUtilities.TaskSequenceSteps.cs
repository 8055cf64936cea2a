/*
 * Helpers that build, read and search Configuration Manager task sequences through WMI result
 * objects: they append command-line actions, groups and conditions, fetch a package's sequence
 * with the SMS_TaskSequencePackage GetSequence method, and count or find steps by class name.
 * Edits follow one pattern: read an embedded array or single item from an IResultObject, change
 * it, write it back with SetArrayItems or SetSingleItem, and return the changed object. A second
 * set of methods matches a node picked in the console tree to a step in the sequence.
 * GetSmsTreeNodeTop and GetFlatSmsTreeNodeList flatten the tree in display order,
 * IsSelectedTaskSequence takes the node's neighbours, and FindStepId looks for the same name with
 * the same neighbours among the steps. Many methods catch failures, log them to the shared LogFile
 * and return null or false instead of throwing; some also show a MessageBox.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using System.Security.Cryptography;

using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.AdminConsole.OsdCommon;

using System.Text.RegularExpressions;

namespace Microsoft.ConfigurationManagement.IntegrationDevelopmentKit
{
    public partial class IntegrationKitUtilities
    {
        //SYNOPSIS:Adds Command Line action to the task sequence
        public IResultObject AddCommandLineAction(WqlConnectionManager connection, IResultObject taskSequence, string name, string description, string commandLine, bool enabled, bool continueOnError)
        {
            // Validates the inputs, builds an embedded SMS_TaskSequence_RunCommandLineAction and
            // appends it to the top-level Steps array of the given sequence, never inside a group.
            // It returns the same taskSequence object that was passed in, or null on bad input or
            // any exception, so callers must check for null before using the result.
            try
            {
                // Only commandLine and name are checked; description may be null or empty and is
                // written as given.
                if (String.IsNullOrEmpty(commandLine))
                {
                    LogLine(LogFile, "ERROR: commandLine parameter was null", DebugEnabled);
                    return null;
                }
                if (String.IsNullOrEmpty(name))
                {
                    LogLine(LogFile, "ERROR: action name parameter was null", DebugEnabled);
                    return null;
                }
                //create instance and set properties
                IResultObject action = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_RunCommandLineAction");

                // The property names must match the WMI class schema exactly, or the indexer
                // access fails and the catch below returns null.
                action["CommandLine"].StringValue = commandLine;
                action["Name"].StringValue = name;
                action["Description"].StringValue = description;
                action["Enabled"].BooleanValue = enabled;
                action["ContinueOnError"].BooleanValue = continueOnError;

                //add to array (blindly)
                List<IResultObject> stepsArrayList = taskSequence.GetArrayItems("Steps");
                // The step is always added after the existing top-level steps, with no check for a
                // duplicate name or an identical action.
                stepsArrayList.Add(action);
                // GetArrayItems hands back a list, so the added step only becomes part of the
                // sequence once the whole list is written back here.
                taskSequence.SetArrayItems("Steps", stepsArrayList);

                //return
                return taskSequence;
            }
            catch (Exception err)
            {
                // Any failure, such as a wrong class name or a property missing from the object,
                // is logged and reported to the caller only as a null return.
                LogLine(LogFile, "Failed to add action: " + err.Message, DebugEnabled);
                LogException(LogFile, err);
                return null;
            }

        }

        /// <summary>
        /// Recursive function (checks nodes deep to find if a selected TS is within the range of a step group)
        /// </summary>
        /// <param name="taskSequence"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        public static bool IsSelectedTaskSequence(IResultObject taskSequence, SmsTreeNode node)
        {
            //get the tree root
            SmsTreeNode nodeTop = null;
            // Start empty so that a null node leaves nothing to search; IndexOf then yields -1,
            // the neighbour lookup below throws, and the catch returns false.
            List<SmsTreeNode> sortedNodes = new List<SmsTreeNode>();
            List<SmsTreeNode> treeNodes = new List<SmsTreeNode>();
            // Neighbour names stay String.Empty rather than null when there is no neighbour, so
            // FindStepId compares them by name and does not take its null branch that accepts a
            // group.
            string previosStepName = String.Empty;
            string nextStepName = String.Empty;
            string currentStepName = String.Empty;            
            
            try
            {
                if(node != null)
                {                    
                    // The visible tree text is what gets matched against the step Name values in
                    // the task sequence.
                    currentStepName = node.Text;

                    // Climb to the first top-level node so the whole tree is collected, not just
                    // the subtree holding the selected node.
                    nodeTop = GetSmsTreeNodeTop(node);
                    // Walk across the top-level siblings in display order; each one's children are
                    // added during flattening.
                    while (nodeTop != null)
                    {
                        treeNodes.Add(nodeTop);
                        nodeTop = nodeTop.NextNode;
                    }

                    // Pre-order flattening puts every group before its children, so the node just
                    // before or after the selection in this list is the step shown directly above
                    // or below it.
                    sortedNodes = GetFlatSmsTreeNodeList(treeNodes);
                }

                // Reference equality: the exact node object from the tree is located, not a node
                // with the same text.
                int indexPos = sortedNodes.IndexOf(node);

                // The first node has no predecessor, so the previous name stays empty in that
                // case.
                if (indexPos != 0)
                {
                    if (sortedNodes[indexPos - 1] != null)
                    {
                        previosStepName = sortedNodes[indexPos - 1].Text;
                    }
                }

                // Likewise the last node in the flattened list has no successor.
                if (indexPos != sortedNodes.Count - 1)
                {
                    if (sortedNodes[indexPos + 1] != null)
                    {
                        nextStepName = sortedNodes[indexPos + 1].Text;
                    }
                }

                // A match needs the current name plus both neighbour names to line up in the same
                // order, which separates steps that share a name. For steps A, Reboot, B,
                // selecting Reboot passes ("A", "Reboot", "B") and FindStepId returns the index of
                // Reboot.
                if (FindStepId(taskSequence, previosStepName, currentStepName, nextStepName) != null)
                {                        
                    return true;
                }
                else
                {                        
                    return false;
                }
            }

            catch (Exception err)
            {
                // Errors, including a null from the flattening or an out-of-range index, are
                // logged and treated as not selected.
                LogException(LogFile, err);
                return false;
            }
        }
        
        /// <summary>
        /// Counts steps in a package's sequence XML whose type attribute equals stepTypeFullName,
        /// or, failing that, ends with stepTypeEndsWith. Argument problems throw; a missing
        /// sequence gives 0; any later error gives null, so the nullable result separates failure
        /// from zero.
        /// </summary>
        public static int? GetNumberOfTaskSequenceStepsOfType(ConnectionManagerBase connection, IResultObject taskSequencePackage, string stepTypeFullName, string stepTypeEndsWith)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }

            if (taskSequencePackage == null)
            {
                throw new ArgumentNullException("taskSequencePackage");
            }

            // At least one of the two match strings is required; either may be empty as long as
            // the other is set.
            if (String.IsNullOrEmpty(stepTypeFullName) && String.IsNullOrEmpty(stepTypeEndsWith))
            {
                LogLine(LogFile, "GetNumberOfTaskSequenceStepsOfType: neither of the string values needed for this method were supplied.", DebugEnabled);
                throw new ArgumentException("Neither of the string values needed for this method were supplied.");
            }

            // The package must be an SMS_TaskSequencePackage (case-insensitive), since only that
            // class carries the Sequence XML read below.
            if (String.Compare(taskSequencePackage.ObjectClass, @"SMS_TaskSequencePackage", StringComparison.OrdinalIgnoreCase) != 0)
            {
                LogLine(LogFile, "GetNumberOfTaskSequenceStepsOfType: A valid SMS_TaskSequencePackage object was not passed in. Object type of 'taskSequencePackage' was " + taskSequencePackage.ObjectClass, DebugEnabled);
                throw new ArgumentException("A valid SMS_TaskSequencePackage object was not passed in. Object type of 'taskSequencePackage' was " + taskSequencePackage.ObjectClass);
            }


            try
            {
                //will return a zero value for the step count if the task sequence is brand new
                string sequence = GetROStringProperty(taskSequencePackage, @"Sequence");

                // A package with no saved steps has no Sequence text, which counts as zero steps
                // rather than an error.
                if (String.IsNullOrEmpty(sequence))
                {
                    return 0;
                }

                XmlDocument seq = new XmlDocument();
                // With no resolver, the parser does not fetch external DTDs or entities named in
                // the sequence text.
                seq.XmlResolver = null;
                // Malformed XML throws here and ends in the catch, which returns null.
                seq.LoadXml(sequence);

                XmlNodeList stepOfType = null;
                XmlNodeList matchingSteps = null;
                int stepCount = 0;
                
                                
                if (!String.IsNullOrEmpty(stepTypeFullName))
                {
                    // Exact match on the type attribute, at any depth, so steps nested inside
                    // groups are counted too.
                    stepOfType = GetXmlNodeList(seq, "//step[@type='" + stepTypeFullName + "']");
                    if (stepOfType != null)
                    {
                        stepCount = stepOfType.Count;
                    }
                }
                
                // The suffix search runs only when the exact query produced no list at all, either
                // because stepTypeFullName was empty or because GetXmlNodeList returned null; a
                // non-null list, even an empty one, decides the count.
                if (stepOfType == null)
                {
                    if (!String.IsNullOrEmpty(stepTypeEndsWith))
                    {
                        // XPath contains() narrows the candidates, then each type is checked again
                        // below to keep only real suffix matches. With suffix "CommandLineAction",
                        // the type "SMS_TaskSequence_RunCommandLineAction" contains the suffix and
                        // ends with it, so it counts; a type that only contains it further left is
                        // skipped.
                        matchingSteps = GetXmlNodeList(seq, "//step[contains(@type, '" + stepTypeEndsWith + "')]");
                        if (matchingSteps != null)
                        {
                            foreach (XmlNode step in matchingSteps)
                            {
                                string stepType = GetXmlAttribute(step, "type");
                                if (!String.IsNullOrEmpty(stepType))
                                {
                                    // The suffix check ignores case, but XPath contains() is
                                    // case-sensitive, so a step must already contain the suffix in
                                    // the same case to reach this test.
                                    if (stepType.EndsWith(stepTypeEndsWith, StringComparison.OrdinalIgnoreCase))
                                    {
                                        stepCount++;
                                    }
                                }
                            }
                        }
                    }
                }
                return stepCount;
            }
            catch (Exception err)
            {
                // Parse and query errors are logged and reported as null rather than as a count.
                LogException(LogFile, err);
                return null;
            }        
        
        }

        /// <summary>
        /// Returns the first top-level node of the tree that holds the given node: it moves up to
        /// the level-0 ancestor, then left to the first sibling. A null node or any error is logged
        /// and gives null.
        /// </summary>
        public static SmsTreeNode GetSmsTreeNodeTop(SmsTreeNode node)
        {
            try
            {
                
                // Level-0 nodes are already top level, so only nested nodes need the climb to
                // their root.
                if(node.Level > 0)
                {
                    node = GetSmsTreeNodeRoot(node);
                }

                // PrevNode walks left among the root-level siblings until none is left.
                while (node.PrevNode != null)
                {
                    node = node.PrevNode;
                }
                return node;
            }
            catch (Exception err)
            {
                LogException(LogFile, err);
                return null;
            }
         }

        /// <summary>
        /// Flattens a list of tree nodes depth-first in pre-order: each node is followed by all of
        /// its descendants before the next sibling. For roots [G1 with s1 and s2, s3] the result is
        /// [G1, s1, s2, s3]. Only SmsException is caught; other exceptions reach the caller.
        /// </summary>
        public static List<SmsTreeNode> GetFlatSmsTreeNodeList(List<SmsTreeNode> nodes)
        {
            try
            {
                List<SmsTreeNode> newNodes = new List<SmsTreeNode>();
                List<SmsTreeNode> subNodes;

                // Siblings are processed in list order, which keeps the result in display order.
                for (int i = 0; i < nodes.Count; i++)
                {
                    //For each object in the passed array
                    //add it to the new list
                    //must do this to flatten the array list...no other way
                    if (nodes[i].GetNodeCount(true) > 0)
                    {
                        // A fresh child list is built for each parent so each recursion works only
                        // on that node's direct children.
                        subNodes = new List<SmsTreeNode>();

                        // The parent is added before its children, which is what gives pre-order.
                        newNodes.Add(nodes[i]);

                        // TreeNodeCollection is not a List<SmsTreeNode>, so the children are
                        // copied one by one; the cast throws if a child is not an SmsTreeNode.
                        foreach (var node in nodes[i].Nodes)
                        {
                            subNodes.Add((SmsTreeNode)node);
                        }

                        //add the subnodes (child of the root node)
                        //loop through each collection and add each collection to the list
                        newNodes.AddRange(GetFlatSmsTreeNodeList(subNodes));
                    }
                    else
                    {
                        //no subnodes
                        newNodes.Add(nodes[i]);
                    }
                }
                return newNodes;
            }
            catch (SmsException err)
            {
                LogLine(LogFile, "Failed To enumerate node list: " + err.Message, DebugEnabled);
                LogException(LogFile, err);
                return null;
            }
        }

        /// <summary>
        /// Recursively follows Parent until it reaches a node at level 0 and returns that node. A
        /// nesting depth of n means n recursive calls; any exception shows a message box, is
        /// logged, and gives null.
        /// </summary>
        public static SmsTreeNode GetSmsTreeNodeRoot(SmsTreeNode node)
        {
            try
            {
                if (node.Level > 0)
                {
                    return GetSmsTreeNodeRoot(node.Parent);
                }
                else
                {
                    return node;
                }
            }
            catch (Exception err)
            {
                MessageBox.Show("Exception error during GetSmsTreeNodeRoot\n\n" + err.Message);
                LogException(LogFile, err);
                return null;
            }
        }

        /// <summary>
        /// Finds the index, in the flattened step list, of the first step whose Name equals
        /// currentStep and whose neighbours match previousStep and nextStep. All name comparisons
        /// ignore case. A null neighbour name accepts any neighbour that is an
        /// SMS_TaskSequence_Group. On no match, or a match at the first or last position, it shows
        /// a message box and returns null.
        /// </summary>
        public static int? FindStepId(IResultObject taskSequence, string previousStep, string currentStep, string nextStep)
        {
            try
            {
                // These flags are reset for every candidate, because the early returns below
                // ensure that both neighbour checks run whenever a name matches.
                bool prevStep = false;
                bool nexStep = false;
                bool curStep = false;

                //GET ALL STEPS INTO ONE BIG ARRAY LIST
                List<IResultObject> steps = GetFlatTaskSequenceStepList(taskSequence);

                IResultObject previousStepObject = null;
                IResultObject currentStepObject = null;
                IResultObject nextStepObject = null;

                // Candidates are tried in list order, so with duplicate names the first one whose
                // neighbours also fit wins.
                for (int i = 0; i < steps.Count; i++)
                {
                    currentStepObject = steps[i];

                    if (String.Compare(currentStep, currentStepObject["Name"].StringValue, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // A name match at the first or last position ends the search at once, even
                        // if a later step with the same name would fit.
                        if (i == 0)
                        {
                            MessageBox.Show("The 'Reboot To PXE' step is the first step in the task sequence." + "\n\n" + "This action serves no purpose as the first action in a task sequence. Either move or delete this action.");
                            return null;
                        }

                        if (i > 0 && i == steps.Count - 1)
                        {
                            MessageBox.Show("The 'Reboot To PXE' step is the last step in the task sequence." + "\n\n" + "This action serves no purpose as the last action in a task sequence. Either move or delete this action.");
                            return null;
                        }

                        curStep = true;

                        if (i > 0)
                        {
                            previousStepObject = steps[i - 1];

                            // A null previous name only requires the step before to be a group,
                            // for a step that sits first inside a group.
                            if (previousStep == null)
                            {
                                // The WMI system property __CLASS holds the step's class name and
                                // is compared without case.
                                if (String.Compare(@"SMS_TaskSequence_Group", previousStepObject["__CLASS"].StringValue, StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    prevStep = true;
                                }
                                else
                                {
                                    prevStep = false;
                                }
                            }
                            else if (String.Compare(previousStep, previousStepObject["Name"].StringValue, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                prevStep = true;
                            }
                            else
                            {
                                prevStep = false;
                            }
                        }

                        if (i < steps.Count - 1)
                        {
                            nextStepObject = steps[i + 1];

                            // The same rule applies after the step: null accepts a following
                            // group, otherwise the names must match.
                            if (nextStep == null)
                            {
                                if (String.Compare(@"SMS_TaskSequence_Group", nextStepObject["__CLASS"].StringValue, StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    nexStep = true;
                                }
                                else
                                {
                                    nexStep = false;
                                }
                            }
                            else if (String.Compare(nextStep, nextStepObject["Name"].StringValue, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                nexStep = true;
                            }
                            else
                            {
                                nexStep = false;
                            }
                        }

                        if (curStep)
                        {
                            if (prevStep)
                            {
                                if (nexStep)
                                {
                                    // The returned value is a position in the flattened list,
                                    // which counts nested steps, not an index into any one Steps
                                    // array.
                                    return i;
                                }
                            }
                        }
                    }
                }

                // Reached when no step name matched, or every match had the wrong neighbours.
                MessageBox.Show("Could not verify the task sequence being edited." + "\n\n" + "Please save the task sequence first, close and re-open the editor and select \"Reboot to PXE\" again.");
                return null;
            }
            catch (SmsException err)
            {
                // Only SmsException is caught here; other exceptions, such as a missing Name
                // property on a step, reach the caller.
                LogLine(LogFile, "Exception occurred while enumerating the task sequence: " + err.Message, DebugEnabled);
                LogException(LogFile, err);
                return null;
            }

        }

        /// <summary>
        /// Calls the static GetSequence method of SMS_TaskSequencePackage with the package as input
        /// and returns the TaskSequence object from the out parameters. Any exception is logged and
        /// gives null.
        /// </summary>
        public IResultObject ReadTaskSequence(WqlConnectionManager connection, IResultObject taskSequencePackage)
        {
            IResultObject taskSequence = null;

            //If the view isn't invoked on the package, the task sequence object is created, just with a blank step fill (none of the information is filled in)
            //need to invoke get sequence method to hydrate the task sequence object with values
            try
            {
                //param list
                Dictionary<string, object> inParams = new Dictionary<string, object>();
                // The parameter name must match the GetSequence method's input parameter exactly.
                inParams.Add("TaskSequencePackage", taskSequencePackage);

                // Invoke method
                IResultObject outParams = connection.ExecuteMethod("SMS_TaskSequencePackage", "GetSequence", inParams);

                //should be primed until saved
                taskSequence = outParams.GetSingleItem("TaskSequence");

                // Unlike GetTaskSequenceFromTSPackage, neither ReturnValue nor an empty Sequence
                // is checked before returning.
                return taskSequence;
            }
            catch (Exception err)
            {
                LogLine(LogFile, "failed to hydrate: " + err.Message, DebugEnabled);
                LogException(LogFile, err);
                return null;
            }
        }

        //Recursive function to test indents.
        public static void RecurseTaskSequenceSteps(IResultObject taskSequence, int indent)
        {
            // Writes each step name to the log, with the indent spaces and a "Group: " label
            // written to the console, and recurses into groups with the indent raised by 3. So a
            // step two groups deep gets 6 spaces. Only SmsException is caught.
            try
            {
                List<IResultObject> steps = taskSequence.GetArrayItems("Steps");

                foreach (IResultObject step in steps)
                {
                    for (int i = 0; i < indent; i++)
                    {
                        Console.Write(" ");
                    }

                    // The class name comparison here uses == and is case-sensitive, unlike the
                    // OrdinalIgnoreCase checks elsewhere.
                    if (step["__CLASS"].StringValue == @"SMS_TaskSequence_Group")
                    {
                        Console.Write(@"Group: ");
                    }
                    LogLine(LogFile, step["Name"].StringValue, DebugEnabled);

                    if (step["__CLASS"].StringValue == @"SMS_TaskSequence_Group")
                    {
                        // Groups hold their own Steps array, so the group object itself is passed
                        // in as the next sequence.
                        RecurseTaskSequenceSteps(step, indent + 3);
                    }
                }
            }
            catch (SmsException err)
            {
                LogLine(LogFile, "Failed To enumerate task sequence items: " + err.Message, DebugEnabled);
                LogException(LogFile, err);
            }
        }

        //Recursive function to test task step enumeration (deep)
        public void RecurseTaskSequenceSteps(IResultObject taskSequence)
        {
            // Shows one message box for each step and group in pre-order, going into every group
            // at any depth. Any exception is logged and ends the walk.
            try
            {
                List<IResultObject> steps = taskSequence.GetArrayItems("Steps");

                foreach (IResultObject step in steps)
                {
                    if (step["__CLASS"].StringValue == @"SMS_TaskSequence_Group")
                    {
                        MessageBox.Show("Task Sequence Group: " + step["Name"].StringValue);
                        RecurseTaskSequenceSteps(step);
                    }
                    else
                    {
                        MessageBox.Show("Task Sequence Step: " + step["Name"].StringValue);
                    }
                }
            }
            catch (Exception err)
            {
                LogException(LogFile, err);
            }
        }

        /// <summary>
        /// Adds a variable test to the object's condition: it reuses the existing
        /// SMS_TaskSequence_Condition or creates one, appends a
        /// SMS_TaskSequence_VariableConditionExpression to its Operands, and writes the condition
        /// back. Existing operands are kept, unlike InsertCondition, which replaces them. It
        /// returns ro, or null after a message box when ro or any of the three strings is null.
        /// </summary>
        public IResultObject AddVariableCondition(WqlConnectionManager connection, IResultObject ro, string variableName, string variableValue, string conditionOperator)
        {
            try
            {
                if (ro != null)
                {
                    if (variableName != null && variableValue != null && conditionOperator != null)
                    {
                        IResultObject c = null;

                        // Check to see if there is a existing condition
                        if (ro["Condition"].ObjectValue == null)
                        {
                            // No condition yet, so a new empty one is created and its Operands
                            // list starts empty.
                            c = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_Condition");
                        }
                        else
                        {
                            // An existing condition is read out so the new operand is added to its
                            // current list.
                            c = ro.GetSingleItem("Condition");
                        }
                        
                        IResultObject vce;

                        vce = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_VariableConditionExpression");
                        vce["Variable"].StringValue = variableName;
                        vce["Value"].StringValue = variableValue;
                        // The operator text is stored as given; no check is made that it is a
                        // value the class accepts.
                        vce["Operator"].StringValue = conditionOperator;

                        //set condition into list
                        List<IResultObject> conditionList = c.GetArrayItems("Operands");
                        // The new expression always goes at the end of the operand list.
                        conditionList.Add(vce);

                        //set into object                        
                        c.SetArrayItems("Operands", conditionList);

                        //..and back into the result object
                        ro.SetSingleItem("Condition", c);
                        // The condition is written back as a single embedded item, because the
                        // changed list would otherwise stay only on the local copy returned by
                        // GetArrayItems.
                        return ro;
                    }
                    MessageBox.Show("Error! Condition information passed in to AddVariableCondition was null!");
                    return null;
                }
                MessageBox.Show("Error! Object passed in to AddVariableCondition was null!");
                return null;
            }
            catch (Exception err)
            {
                LogException(LogFile, err);
                return null;
            }
        }

        /// <summary>
        /// wraps a step in a new task sequence group
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="taskSequence"></param>
        /// <param name="groupName"></param>
        /// <param name="description"></param>
        /// <param name="enabled"></param>
        /// <param name="continueOnError"></param>
        /// <returns></returns>
        public static List<IResultObject> AddStepToGroup(ConnectionManagerBase connection, IResultObject taskSequence, string groupName, string description, bool enabled, bool continueOnError)
        {
            // Creates a new SMS_TaskSequence_Group whose Steps array holds just the passed object,
            // and returns a one-item list holding that group, which can be assigned as a Steps
            // array. The passed object is not changed or removed from where it sits. Any exception
            // is logged and gives null.
            try
            {
                //wrap the task sequence object
                List<IResultObject> newTaskSequence = new List<IResultObject>();

                //create the new step
                IResultObject action = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_Group");

                //set properties
                action["Name"].StringValue = groupName;
                action["Description"].StringValue = description;
                action["Enabled"].BooleanValue = enabled;
                // The Name property above is set from groupName with no check, so a null or empty
                // name is stored as given.
                action["ContinueOnError"].BooleanValue = continueOnError;

                List<IResultObject> actionSteps = new List<IResultObject>();

                // The parameter named taskSequence is stored as the only child step of the new
                // group.
                actionSteps.Add(taskSequence);

                action.SetArrayItems("Steps", actionSteps);

                newTaskSequence.Add(action);

                return newTaskSequence;
            }
            catch (Exception err)
            {
                LogException(LogFile, err);
                return null;
            }
        }

        /// <summary>
        /// Checks only the given list, without going into groups, for a step whose __CLASS equals
        /// actionType. The comparison is String.Compare without options, so it is case-sensitive.
        /// Any exception shows a message box and is rethrown.
        /// </summary>
        public static bool IsTaskSequenceActionTypeInStepList(List<IResultObject> actionList, string actionType)
        {
            try
            {
                
                foreach (IResultObject step in actionList)
                {
                    // Returns on the first hit, so duplicates make no difference to the result.
                    if(String.Compare(step["__CLASS"].StringValue, actionType) == 0)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception err)
            {
                MessageBox.Show("Exception occurred while trying to find '" + actionType + "' in the action list." + "\n" + err.Message);
                throw;
            }
        }

        /// <summary>
        /// Builds a new empty group with the same Name, Description and Condition as the source
        /// group. Steps are not copied, and Enabled and ContinueOnError are always set to true and
        /// false whatever the source holds. Any exception shows a message box and gives null.
        /// </summary>
        public static IResultObject CopyTaskSequenceGroup(ConnectionManagerBase conn, IResultObject group)
        {
            try
            {
                IResultObject newGroup = conn.CreateEmbeddedObjectInstance("SMS_TaskSequence_Group");
                newGroup["Name"].StringValue = group["Name"].StringValue;
                newGroup["Description"].StringValue = group["Description"].StringValue;
                newGroup["Enabled"].BooleanValue = true;
                newGroup["ContinueOnError"].BooleanValue = false;

                // The condition is carried over only when the source group has one; otherwise the
                // new group has no condition.
                if (group["Condition"].ObjectValue != null)
                {
                    IResultObject condition = group.GetSingleItem("Condition");
                    
                    newGroup.SetSingleItem("Condition", condition);
                }
                
                return newGroup;
            }
            catch (Exception err)
            {
                MessageBox.Show("Error Copying the group!\n\n" + err.Message);
                return null;
            }
        }

        /// <summary>
        /// Replaces any existing condition on the object with a new SMS_TaskSequence_Condition
        /// holding one variable expression (variable, operator, value). Earlier operands are
        /// discarded; AddVariableCondition is the method that appends instead. It returns the
        /// changed object, or null after logging an exception.
        /// </summary>
        public static IResultObject InsertCondition(ConnectionManagerBase connection, IResultObject taskSequence, string variableName, string variableValue, string operatorValue)
        {
            try
            {
                ////create resultobject condition item
                IResultObject condition = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_Condition");

                ////create array list of conditions
                List<IResultObject> tsConditions = new List<IResultObject>();

                //create a embedded variable condition expression
                IResultObject condVariable = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_VariableConditionExpression");

                condVariable["Variable"].StringValue = variableName;
                condVariable["Operator"].StringValue = operatorValue;
                condVariable["Value"].StringValue = variableValue;

                //add condition to array list
                tsConditions.Add(condVariable);

                ////set operands in the condition object
                condition.SetArrayItems("Operands", tsConditions);

                ////set condition into task sequence object
                taskSequence.SetSingleItem("Condition", condition);

                // The same object that was passed in is returned, now carrying the new condition.
                return taskSequence;
            }
            catch (Exception err)
            {
                LogException(LogFile, err);
                return null;
            }
        }

        /// <summary>
        /// Sets on the passed object a new condition whose only operand is a WMI query expression,
        /// replacing any condition it had. It returns the changed taskSequence object, not the
        /// condition, or null after logging an exception.
        /// </summary>
        public static IResultObject GetWmiConditionObject(ConnectionManagerBase connection, IResultObject taskSequence, string query)
        {
            try
            {
                IResultObject condition = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_Condition");

                //create array list of conditions
                List<IResultObject> tsConditions = new List<IResultObject>();

                IResultObject condVariable = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_WMIConditionExpression");

                // The WMI namespace is fixed to root\cimv2, so queries against other namespaces
                // cannot be built with this method.
                condVariable["Namespace"].StringValue = @"root\cimv2";
                condVariable["Query"].StringValue = query;

                tsConditions.Add(condVariable);

                ////set operands in the condition object
                condition.SetArrayItems("Operands", tsConditions);

                ////set condition into task sequence object
                taskSequence.SetSingleItem("Condition", condition);

                return taskSequence;
            }
            catch (Exception err)
            {
                LogException(LogFile, err);
                return null;
            }
        }

        /// <summary>
        /// Counts the number of steps in a TaskSequenceGroup
        /// </summary>
        /// <param name="group"></param>
        /// <param name="deep"></param>
        /// <returns></returns>
        public static int CountStepsInTaskSequenceGroup(IResultObject group, bool deep)
        {
            // Counts the items in a group's Steps array. Each group counts as one item, and when
            // deep is true its contents are added as well. For a group holding [step, subgroup
            // with 2 steps] the result is 4 with deep and 2 without. SmsException is logged and
            // rethrown.
            try
            {
                int count = 0;
                List<IResultObject> steps = group.GetArrayItems("Steps");

                foreach (IResultObject step in steps)
                {
                    // Counting happens before the class check, so a nested group adds 1 for itself
                    // as well as its contents.
                    count++;
                    if (step["__CLASS"].StringValue == @"SMS_TaskSequence_Group")
                    {
                        if (deep)
                        {
                            // Recursion adds the nested count on top of the running total.
                            count = count + CountStepsInTaskSequenceGroup(step, deep);
                        }
                    }
                }
                return count;
            }
            catch (SmsException err)
            {
                LogException(LogFile, err);
                throw;
            }
        }

        /// <summary>
        /// returns a WMI object from the SMS_TaskSequence_Package
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="taskSequenceName"></param>
        /// <param name="acceptMultiple"></param>
        /// <returns></returns>
        public static IResultObject GetTaskSequenceByName(ConnectionManagerBase connection, string taskSequenceName, bool acceptMultiple)
        {
            // Looks up SMS_TaskSequencePackage instances by exact name. No match gives null. One
            // match gives that package's task sequence object. Several matches throw
            // RankException, unless acceptMultiple is set, in which case the raw query result of
            // packages is returned rather than task sequences.
            IResultObject taskSequencePackages = null;
            string query = String.Empty;

            try
            {
                // Single quotes are doubled so a name such as O'Neil stays inside the WQL string
                // literal.
                query = "Select * from SMS_TaskSequencePackage where Name = '" + taskSequenceName.Replace("'", "''") + "'";
                // The cast throws if the connection is not a WqlConnectionManager; the catch then
                // shows the message and returns null.
                taskSequencePackages = ExecuteNullableQuery((WqlConnectionManager)connection, query);
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
                LogException(LogFile, err, debugEnabled);
                return null;
            }

            if (taskSequencePackages != null)
            {
                // The number of results decides which kind of object, if any, the method returns.
                int count = GetNumberOfChildObjects(taskSequencePackages);
                LogLine(LogFile, @"GetTaskSequenceByName: Found (" + count + @") task sequences matching the query: " + query, DebugEnabled);

                if (count < 1)
                {
                    LogLine(LogFile, @"GetTaskSequenceByName: Task sequence not found", DebugEnabled);
                    return null;
                }
                else if (count > 1 && (!acceptMultiple))
                {
                    // RankException signals the ambiguity to the caller instead of choosing one
                    // package.
                    throw new System.RankException(@"More than one task sequence exists by that name but the method parameters specified a requirement to return only one task sequence.");
                }
                else if (count == 1)
                {
                    // With exactly one package the loop runs once; if that package yields no
                    // sequence the method falls through to null.
                    foreach (IResultObject taskSequencePackage in taskSequencePackages)
                    {
                        // This call can throw, for example on a package of the wrong class, and
                        // that exception is not caught here.
                        IResultObject taskSequence = GetTaskSequenceFromTSPackage(connection, taskSequencePackage);

                        if (taskSequence != null)
                        {
                            return taskSequence;
                        }
                        else
                        {
                            LogLine(LogFile, @"GetTaskSequenceByName: Null value returned from GetTaskSequenceFromTSPackage", DebugEnabled);
                        }
                    }
                }
                else
                {
                    // Reached only when count > 1 and acceptMultiple is true, so the caller
                    // receives packages, not sequences.
                    return taskSequencePackages;
                }
            }
            else
            {
                // A null query result gets a message box, while an empty result only gets a log
                // line above.
                MessageBox.Show(@"Found no task sequences found with the name" + "\n '" + taskSequenceName.Trim() + @"'. Try saving the task sequence and re-opening.");
            }
            return null;
        }

        /// <summary>
        /// Gets a task sequence from the task sequence package.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="taskSequencePackage"></param>
        /// <returns></returns>
        public static IResultObject GetTaskSequenceFromTSPackage(ConnectionManagerBase connection, IResultObject taskSequencePackage)
        {
            // Null arguments and a package of any other class throw rather than return null.
            if (connection == null)
            {
                throw new ArgumentNullException(@"connection");
            }

            if (taskSequencePackage == null)
            {
                throw new ArgumentNullException(@"taskSequencePackage");
            }

            if (String.Compare(taskSequencePackage.ObjectClass, @"SMS_TaskSequencePackage", StringComparison.OrdinalIgnoreCase) != 0)
            {
                LogLine(LogFile, @"GetTaskSequenceFromTSPackage: A valid SMS_TaskSequencePackage object was not passed in. Object type of 'taskSequencePackage' was " + taskSequencePackage.ObjectClass, DebugEnabled);
                throw new ArgumentException(@"A valid SMS_TaskSequencePackage object was not passed in. Object type of 'taskSequencePackage' was " + taskSequencePackage.ObjectClass);
            }

            IResultObject taskSequence = null;

            try
            {
                //param list
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                // The package object itself is passed to GetSequence under the parameter name it
                // expects.
                parameters.Add("TaskSequencePackage", taskSequencePackage);

                string sequence = GetROStringProperty(taskSequencePackage, @"Sequence");

                // An empty Sequence means no steps have been saved, so the method returns null
                // without calling GetSequence.
                if (string.IsNullOrEmpty(sequence))
                {
                    LogLine(LogFile, @"GetTaskSequenceFromTSPackage: Task sequence package was valid, but it currently has no steps", DebugEnabled);
                    return null;
                }

                //Execute the method
                IResultObject outParams = connection.ExecuteMethod(@"SMS_TaskSequencePackage", @"GetSequence", parameters);

                //Make sure we have everything we need before proceeding
                if (outParams != null && outParams["ReturnValue"].IntegerValue == 0)
                {
                    // The sequence is read only when the call returned an object and its
                    // ReturnValue is 0.
                    taskSequence = outParams.GetSingleItem(@"TaskSequence");
                    if (taskSequence != null)
                    {
                        LogLine(LogFile, @"GetTaskSequenceFromTSPackage: Task sequence found in the task sequence package", DebugEnabled);
                        return taskSequence;
                    }
                    else
                    {
                        LogLine(LogFile, @"GetTaskSequenceFromTSPackage: No task sequence found in the task sequence package", DebugEnabled);
                        return null;
                    }
                }
                else
                {
                    // A missing out object or a non-zero ReturnValue gives null with nothing
                    // logged.
                    return null;
                }
            }
            catch (Exception err)
            {
                LogLine(LogFile, @"GetTaskSequenceFromTSPackage: Exception occurred reading the task sequence package", DebugEnabled);
                LogException(LogFile, err);
                // Unlike most helpers here, errors are logged and then rethrown, so callers see
                // the original exception.
                throw;
            }
        }

        /// <summary>
        /// Returns the first step in the flattened list whose __CLASS equals wmiClassName or ends
        /// with nameEndsWith, both ignoring case, or null. Order decides: an earlier suffix match
        /// wins over a later exact match. An empty nameEndsWith matches every class, so the first
        /// step is returned.
        /// </summary>
        public static IResultObject GetTaskStep(ConnectionManagerBase conn, IResultObject taskSequence, string wmiClassName, string nameEndsWith)
        {
            ArgumentNotNull(conn, "connection");
            ArgumentNotNull(taskSequence, "taskSequence");
            
            List<IResultObject> steps = GetFlatTaskSequenceStepList(taskSequence);

            if (steps == null)
            {
                // A null flattened list gives null, the same as finding no match.
                return null;
            }

            for (int i = 0; i < steps.Count; i++)
            {
                if (String.Compare(steps[i]["__CLASS"].StringValue, wmiClassName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return steps[i];
                }
                else if (steps[i]["__CLASS"].StringValue.EndsWith(nameEndsWith, StringComparison.OrdinalIgnoreCase))
                {
                    return steps[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Creates a list of task sequence steps of given type 
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="taskSequence"></param>
        /// <param name="wmiClassName"></param>
        /// <param name="nameEndsWith"></param>
        /// <returns>List of IResultObject with step of given type or empty list if not found</returns>
        public static List<IResultObject> GetTaskStepsOfType(ConnectionManagerBase conn, IResultObject taskSequence, string wmiClassName, string nameEndsWith)
        {
            // Same matching as GetTaskStep but collects every match in list order. Each step is
            // added at most once, since the suffix test runs only when the exact test fails. No
            // match gives an empty list; a null flattened list gives null.
            ArgumentNotNull(conn, "connection");
            ArgumentNotNull(taskSequence, "taskSequence");

            List<IResultObject> matchingSteps = new List<IResultObject>();
            List<IResultObject> steps = GetFlatTaskSequenceStepList(taskSequence);

            if (steps == null)
            {
                return null;
            }

            for (int i = 0; i < steps.Count; i++)
            {
                if (String.Compare(steps[i]["__CLASS"].StringValue, wmiClassName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    matchingSteps.Add(steps[i]);
                }
                else if (steps[i]["__CLASS"].StringValue.EndsWith(nameEndsWith, StringComparison.OrdinalIgnoreCase))
                {
                    matchingSteps.Add(steps[i]);
                }

            }

            // The list keeps the flattened order, so nested steps appear after the group that
            // holds them.
            return matchingSteps;
        }
    }
}
