/*
 * Immutable wrapper holding one invitation code string.
 */
namespace Lucy.Core.Models
{
    public class InvitationCode
    {
        public string Code { get; }

        public InvitationCode(string code)
        {
            Code = code;
        }
    }
}
