using System.Threading.Tasks;

namespace Lucy.Core.Common.Services.Contacts
{
    /// <summary>
    /// Lets the user pick a phone number or an e-mail address from the phone's contacts.
    /// </summary>
    public interface IContactPickerService
    {
        /// <summary>
        /// Each method returns the picked value as a string.
        /// </summary>
        Task<string> GetNumberFromContacts();

        Task<string> GetEmailFromContacts();
    }
}
