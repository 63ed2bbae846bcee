/*
 * Holds a profile's name, phone number and country as read-only values that are fixed when it is
 * constructed.
 */
namespace Lucy.Core.Common.Models
{
    public class ProfileModel
    {
        public ProfileModel(string name, string phoneNumber, string country)
        {
            Name = name;
            PhoneNumber = phoneNumber;
            Country = country;
        }

        public string Name { get; }

        public string PhoneNumber { get; }

        public string Country { get; }
    }
}
