using CORE.Notifications;

namespace CORE.RequestAndResponses
{
    /// <summary>
    /// Asks the CORE to send one email.
    /// </summary>
    public class EmailSendRequest : EmailItem
    {
    }
}
