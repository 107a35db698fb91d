/*
 * Result of a key request, built through three factories. Compete is false only when HasError is
 * used. NoKey reports success with UniqueId left null, and ClientKeyReturned puts the key in
 * UniqueId. These factories never fill ErrorStack.
 */
namespace CORE.RequestAndResponses
{
    public class KeyResponse
    {
        public string ErrorMessage { get; set; }
        public string ErrorStack { get; set; }
        public bool Compete { get; set; } = true;
        public string UniqueId { get; set; }

        public static KeyResponse NoKey()
        {
            KeyResponse result = new KeyResponse();
            result.Compete = true;
            return result;
        }

        public static KeyResponse ClientKeyReturned(string key)
        {
            KeyResponse result = new KeyResponse();
            result.Compete = true;
            result.UniqueId = key;
            return result;
        }

        public static KeyResponse HasError(string message)
        {
            KeyResponse result = new KeyResponse();
            result.Compete = false;
            result.ErrorMessage = message;
            return result;
        }
    }
}
