/*
 * Three kinds of item detail; Default comes first, so it is the zero value.
 */
namespace Lucy.Core.Common.ViewModels.Base
{
    public enum ItemDetail
    {
        Default,
        OpenMail,
        OpenDial
    }
}
