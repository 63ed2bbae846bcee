/*
 * Any type with a readable Email string, such as Username, can implement this.
 */
namespace Lucy.Core.Common.Models.ValidationInterfaces
{
    public interface IHasEmail
    {
        string Email { get; }
    }
}
