/*
 * Names three light states: steady, blinking and none.
 */
namespace Lucy.Core.CI.ViewModels.Transmitter.TestConnectivity
{
    public enum TestLightType
    {
        SteadyLight,
        BlinkingLight,
        NoLight
    }
}
