/*
 * Plain data for one family member: id, contact details and two flags marking the owner and the
 * current user.
 */
namespace Lucy.Core.Common.Models.Family
{
    public class FamilyMember
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public string PhoneNumber { get; set; }

        public bool IsOwner { get; set; }

        public bool IsCurrentUser { get; set; }
    }
}
