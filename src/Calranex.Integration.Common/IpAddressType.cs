/*
 * Lists the forms an IP address setting can take, numbered from one, so the default zero has no
 * name.
 */
namespace Calranex.Integration.Common {
    public enum IpAddressType {
        SubnetMask = 1,
        NetworkPrefix = 2,
        LastDigitRange = 3,
        IpAddressRange = 4,
        None = 5,
        SingleAddress = 6,
        MultiIpAddressRange = 7,
        /// <summary>
        /// Alias with value 3, so it compares equal to LastDigitRange.
        /// </summary>
        V4 = LastDigitRange
    }
}
