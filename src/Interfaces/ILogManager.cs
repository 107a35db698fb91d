/*
 * Extends ILogger with read-write logging settings.
 */
using CORE.Settings;

namespace CORE.Interfaces
{
    public interface ILogManager : ILogger
    {
        LogSettings LoggingSettings { get; set; }
    }

}
