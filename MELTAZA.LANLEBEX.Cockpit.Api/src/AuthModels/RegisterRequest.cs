/*
 * Builds the JSON body for account registration. Newtonsoft writes the JsonProperty names, so
 * FirstName and LastName go out as lowercase "firstname" and "lastname", while ClientName stays
 * "clientName". The constructor takes clientName third, before the names, which is a different
 * order from AuthenticationService.Register's parameters. Callers must follow the constructor's
 * order, because every argument is a string and a mix-up still compiles.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MELTAZA.LANLEBEX.Cockpit.Api.AuthModels
{
    class RegisterRequest
    {
        public RegisterRequest(string email, string password, string clientName, string firstName, string lastName, string language, string country, List<AcceptedAgreementDocument> acceptedAgreementDocuments)
        {
            Email = email;
            Password = password;
            FirstName = firstName;
            LastName = lastName;
            Language = language;
            Country = country;
            ClientName = clientName;
            AcceptedAgreementDocuments = acceptedAgreementDocuments;
        }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        [JsonProperty("firstname")]
        public string FirstName { get; set; }

        [JsonProperty("lastname")]
        public string LastName { get; set; }

        [JsonProperty("language")]
        public string Language { get; set; }

        [JsonProperty("country")]
        public string Country { get; set; }

        [JsonProperty("clientName")]
        public string ClientName { get; set; }

        [JsonProperty("acceptedAgreementDocuments")]
        public List<AcceptedAgreementDocument> AcceptedAgreementDocuments { get; set; } 
    }
}
