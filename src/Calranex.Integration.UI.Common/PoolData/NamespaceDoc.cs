namespace Calranex.Integration.UI.Common.PoolData
{
    /// <summary>
    /// Namespace of the pool editors' data. The pool classes themselves (<c>CommonPoolBlock</c>, <c>IpPoolBlock</c>,
    /// <c>MacWwnWwpPool</c>, <c>IpAddressPool</c>) live in <c>Calranex.Integration.Types</c>, which the utilities share.
    /// </summary>
    public static class NamespaceDoc
    {
    }
}
