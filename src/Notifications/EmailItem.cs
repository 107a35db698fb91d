namespace CORE.Notifications
{
    /// <summary>
    /// One email: its subject, recipients and message.
    /// </summary>
    public class EmailItem
    {
        public string Subject { get; set; }
        public string To { get; set; }
        public string Message { get; set; }
    }
}
