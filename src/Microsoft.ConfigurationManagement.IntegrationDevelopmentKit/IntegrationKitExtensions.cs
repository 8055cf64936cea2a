using System.Windows.Forms;
using System.Xml;

namespace Microsoft.ConfigurationManagement.IntegrationDevelopmentKit
{
    /// <summary>
    /// Extension-method forms of the IntegrationKitUtilities XML and control helpers, as the Array Builder calls them.
    /// </summary>
    public static class IntegrationKitExtensions
    {
        #region XML Components
        /// <summary>
        /// Gets the XML node specified with the given query (see <see cref="IntegrationKitUtilities.GetXmlNode(XmlNode, string)"/>).
        /// </summary>
        public static XmlNode GetXmlNode(this XmlNode node, string query)
        {
            // These wrappers add no checks of their own: null nodes, queries and controls get
            // exactly the IntegrationKitUtilities behaviour, so changes to that behaviour belong
            // there.
            return IntegrationKitUtilities.GetXmlNode(node, query);
        }

        /// <summary>
        /// Gets the XMLNodeList of all nodes for the given query, null when none match
        /// (see <see cref="IntegrationKitUtilities.GetXmlNodeList(XmlNode, string)"/>).
        /// </summary>
        public static XmlNodeList GetXmlNodeList(this XmlNode node, string query)
        {
            return IntegrationKitUtilities.GetXmlNodeList(node, query);
        }

        /// <summary>
        /// Gets the value of an XMLAttribute (see <see cref="IntegrationKitUtilities.GetXmlAttribute(XmlNode, string)"/>).
        /// </summary>
        public static string GetXmlAttribute(this XmlNode node, string propertyName)
        {
            return IntegrationKitUtilities.GetXmlAttribute(node, propertyName);
        }
        #endregion

        #region Controls
        /// <summary>
        /// Retrieves the selected item or text of a combobox (see <see cref="IntegrationKitUtilities.GetComboBoxControlValue(ComboBox)"/>).
        /// </summary>
        public static string GetComboBoxControlValue(this ComboBox myControl)
        {
            // Kept as a one-line forward so the extension and static forms always return the same
            // value for the same combobox.
            return IntegrationKitUtilities.GetComboBoxControlValue(myControl);
        }
        #endregion
    }
}
