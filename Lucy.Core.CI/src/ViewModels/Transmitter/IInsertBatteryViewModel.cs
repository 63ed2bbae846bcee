/*
 * Empty interface; it declares no members for implementers to provide.
 */
namespace Lucy.Core.CI.ViewModels.Transmitter
{
    public interface IInsertBatteryViewModel
    {
    }
}
