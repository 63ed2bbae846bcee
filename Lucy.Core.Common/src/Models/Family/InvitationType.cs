/*
 * The two channels an invitation can go by: SMS or e-mail.
 */
namespace Lucy.Core.Common.Models.Family
{
    public enum InvitationType
    {
        Sms,
        Email
    }
}
