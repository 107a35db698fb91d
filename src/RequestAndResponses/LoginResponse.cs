/*
 * Outcome of a login, holding the token, user and cookie name, plus flags for a forced password
 * change or a second factor.
 */
#region

using CORE.Enums;

#endregion

namespace CORE.RequestAndResponses
{
    public class LoginResponse
    {
        public LoginResult Result { get; set; }

        /// <summary>
        /// Enum name of Result, recomputed on each read.
        /// </summary>
        public string ResultString => Result.ToString();
        public bool MustChangePassword { get; set; }
        public bool Required2fa { get; set; }

        public string Token { get; set; }

        public UserInfo User { get; set; }

        public string CookieName { get; set; }
    }
}
