/*
 * Log level names with implicit values, so INFO is 0 and the default.
 */
namespace Calranex.Integration.Common {

    public enum LogLevels {
        INFO,
        DEBUG,
        ERROR,
    }
}
