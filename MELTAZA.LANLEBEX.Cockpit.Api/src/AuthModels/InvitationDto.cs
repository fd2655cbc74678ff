/*
 * Describes an invitation to an organisation, either as member or as patient, and whether it is
 * pending, accepted or rejected. Both enums give explicit values starting at 1, so a default of 0
 * matches no named member. An InvitationDto is read from the invitations endpoint and serialized
 * back whole when it is updated. Payload starts as an empty dictionary rather than null.
 */
using System;
using System.Collections.Generic;

namespace MELTAZA.LANLEBEX.Cockpit.Api.AuthModels
{
    public enum InvitationType
    {
        OrganisationMember = 1,
        OrganisationPatient = 2
    }

    public enum InvitationState
    {
        Pending = 1,
        Accepted = 2,
        Rejected = 3
    }

    public class InvitationDto
    {
        public Guid Id { get; set; }
        public string RecipientUserId { get; set; }
        public string RecipientName { get; set; }
        public string RecipientEmail { get; set; }

        public InvitationType InvitationType { get; set; }
        public InvitationState InvitationState { get; set; }

        public string Text { get; set; }

        public Guid? OrganisationId { get; set; }

        public OrganisationDto Organisation { get; set; } 

        public Dictionary<string, string> Payload { get; set; } = new Dictionary<string, string>();

        public DateTime Created { get; set; }
        public string CreatedByName { get; set; }

        public bool Dismissed { get; set; }
        public bool CanBeDismissed { get; set; }
    }
}
