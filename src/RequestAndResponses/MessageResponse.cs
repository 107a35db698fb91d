/*
 * Success or failure flag with an optional message.
 */
namespace CORE.RequestAndResponses
{
    public class MessageResponse
    {
        public bool IsGood { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// Success without a message leaves Message null.
        /// </summary>
        public static MessageResponse IsSuccessful()
        {
            return new MessageResponse
            {
                IsGood = true
            };
        }

        public static MessageResponse IsSuccessful(string message)
        {
            return new MessageResponse
            {
                IsGood = true,
                Message = message
            };
        }

        /// <summary>
        /// A failure always carries the message it was given.
        /// </summary>
        public static MessageResponse HasFailed(string message)
        {
            return new MessageResponse
            {
                IsGood = false,
                Message = message
            };
        }
    }
}
