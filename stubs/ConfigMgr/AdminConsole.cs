// Stand-in for the parts of the Configuration Manager console the integration kit names: the tree node of the task
// sequence editor (SmsTreeNode), the editor dialog itself, and the console namespaces its files import.
using System.Windows.Forms;

namespace Microsoft.ConfigurationManagement.AdminConsole.OsdCommon
{
    /// <summary>
    /// A node of the task sequence editor's step tree: a group (container) or a step.
    /// </summary>
    public class SmsTreeNode : TreeNode
    {
        public SmsTreeNode()
        {
        }

        public SmsTreeNode(string text, bool isContainer) : base(text)
        {
            IsContainer = isContainer;
        }

        /// <summary>True for a group, false for a step.</summary>
        public bool IsContainer { get; set; }

        public new SmsTreeNode Parent
        {
            get { return base.Parent as SmsTreeNode; }
        }

        public new SmsTreeNode NextNode
        {
            get { return base.NextNode as SmsTreeNode; }
        }

        public new SmsTreeNode PrevNode
        {
            get { return base.PrevNode as SmsTreeNode; }
        }
    }
}

namespace Microsoft.ConfigurationManagement.AdminConsole.TaskSequenceEditor
{
    /// <summary>
    /// The task sequence editor window; its title is the name of the task sequence being edited.
    /// </summary>
    public class TaskSequenceEditorDialog : Form
    {
    }
}

// Console namespaces the integration kit's files import without using any of their types.
namespace Microsoft.ConfigurationManagement.AdminConsole.Schema
{
    internal static class NamespaceMarker
    {
    }
}

namespace Microsoft.ConfigurationManagement.AdminConsole.OSD
{
    internal static class NamespaceMarker
    {
    }
}

namespace Microsoft.ConfigurationManagement.AdminConsole.DialogFramework
{
    internal static class NamespaceMarker
    {
    }
}

namespace Microsoft.ConfigurationManagement.AdminConsole.TSEditor.Resources
{
    internal static class NamespaceMarker
    {
    }
}

namespace Microsoft.ConfigurationManagement.AdminConsole.WinForms
{
    internal static class NamespaceMarker
    {
    }
}

namespace Microsoft.ConfigurationManagement.DialogFramework
{
    internal static class NamespaceMarker
    {
    }
}

namespace Microsoft.ConfigurationManagement.Common
{
    internal static class NamespaceMarker
    {
    }
}
