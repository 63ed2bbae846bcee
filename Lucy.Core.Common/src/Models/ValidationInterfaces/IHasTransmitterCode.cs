/*
 * Any type exposing a readable TransmitterCode string can implement this.
 */
namespace Lucy.Core.Common.Models.ValidationInterfaces
{
    public interface IHasTransmitterCode
    {
        string TransmitterCode { get; }
    }
}
