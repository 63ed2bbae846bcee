/*
 * Holds an invitation's recipient as one settable string.
 */
namespace Lucy.Core.Common.Models.Family
{
    public class InvitationModel
    {
        public string Recipient { get; set; }
    }
}
