/*
 * Types exposing a readable verification Code string implement this.
 */
namespace Lucy.Core.Common.Models.ValidationInterfaces
{
    public interface IHasVerificationCode
    {
        string Code { get; }
    }
}
