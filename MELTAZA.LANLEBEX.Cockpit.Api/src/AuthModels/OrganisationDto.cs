/*
 * Holds an organisation's id, postal and contact details, owner and public connect flag, as
 * returned by the assigned-organisations request. It has no behavior; every member is a plain
 * settable property.
 */
using System;

namespace MELTAZA.LANLEBEX.Cockpit.Api.AuthModels
{
    public class OrganisationDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Street { get; set; }
        public string Number { get; set; }
        public string Zip { get; set; }
        public string City { get; set; }
        public string CountryIsoCode { get; set; }
        public string Region { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public string OwnerName { get; set; }
        public string OwnerUserId { get; set; }
        public bool PublicConnectEnabled { get; set; }
    }
}
