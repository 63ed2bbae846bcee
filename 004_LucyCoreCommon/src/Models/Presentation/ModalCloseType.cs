namespace Lucy.Core.Common.Models.Presentation
{
    public enum ModalCloseType
    {
        Default,
        Primary,
        Secondary
    }
}
