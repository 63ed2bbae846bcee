/*
 * A family: its members and the pending invitations; either list is null until assigned.
 */
using System.Collections.Generic;

namespace Lucy.Core.Common.Models.Family
{
    public class FamilyModel
    {
        public IList<FamilyMember> FamilyMembers { get; set; }

        public IList<InvitationModel> PendingInvitations { get; set; }
    }
}
