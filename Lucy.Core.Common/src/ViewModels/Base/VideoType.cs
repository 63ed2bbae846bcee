/*
 * Eight video choices; Full comes first, so it is the zero default.
 */
namespace Lucy.Core.Common.ViewModels.Base
{
    public enum VideoType
    {
        Full,
        SetupGateway,
        InsertBattery,
        AssembleIndicator,
        AttachIndicator,
        CleanIndicator,
        ReplaceStrip,
        UsingIndicator
    }
}
