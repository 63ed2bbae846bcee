/*
 * States a transmitter can report, from no transmitter through wetness levels to errors.
 */
namespace Lucy.Core.Common.Models
{
    public enum TransmitterStatus
    {
        NoTransmitter,
        Dry,
        SomeUrine,
        Wet,
        NoData,
        FirstDry,
        PoorDataDry,
        PoorDataSomeUrine,
        Paused,
        ActivationError
    }
}
