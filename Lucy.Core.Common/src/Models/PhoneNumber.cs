/*
 * Wraps a phone number string that is set once when constructed.
 */
namespace Lucy.Core.Common.Models
{
    public class PhoneNumber
    {
        public string Number { get; }
        public PhoneNumber(string number)
        {
            Number = number;
        }
    }
}
