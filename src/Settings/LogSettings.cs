namespace CORE.Settings
{
    /// <summary>
    /// The logging settings of an ILogManager.
    /// </summary>
    public class LogSettings
    {
    }
}
