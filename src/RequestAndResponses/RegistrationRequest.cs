/*
 * Sign-up data for a new user: name, contact details, address, password and confirmation,
 * agreement flags, and either an existing facility key or a new organization description. Both
 * password fields are carried as given, and this type does not compare them.
 */
namespace CORE.RequestAndResponses
{
    public class RegistrationRequest
    {
        public string Address { get; set; }

        public string City { get; set; }

        public string County { get; set; }

        public string Email { get; set; }

        public string Fax { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string FacilityKey { get; set; }

        public string FacilityText { get; set; }
        public FacilityRequest Organization { get; set; }

        public string Password { get; set; }

        public string PasswordConfirmation { get; set; }

        public string Phone { get; set; }

        public bool PrivacyPolicy { get; set; }

        public string State { get; set; }

        public bool TermsOfUse { get; set; }

        public string Title { get; set; }

        public string Zip { get; set; }
        
        public string ClientUserKey { get; set; }
       
    }
}
