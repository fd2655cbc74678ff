/*
 * Carries the password sent as the JSON body of the account deletion request.
 */
namespace MELTAZA.LANLEBEX.Cockpit.Api.AuthModels
{
    class DeleteAccountDto
    {
        public string Password { get; set; }
    }
}
