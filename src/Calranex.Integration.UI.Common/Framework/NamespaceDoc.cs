namespace Calranex.Integration.UI.Common.Framework
{
    /// <summary>
    /// Namespace of the view-model framework shared by the console screens. Its base classes live in
    /// <c>Calranex.Integration.UI.Common.ViewModel</c> and its commands in <c>Calranex.Integration.UI.Common.Command</c>.
    /// </summary>
    public static class NamespaceDoc
    {
    }
}

namespace Calranex.Integration.UI.Common.Framework.Validation
{
    /// <summary>
    /// Namespace of the validation helpers of the view models; they validate through <c>IDataErrorInfo</c>.
    /// </summary>
    public static class NamespaceDoc
    {
    }
}
