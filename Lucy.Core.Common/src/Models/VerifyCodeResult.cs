/*
 * Outcomes of checking a code; Success is first, so it is the default value.
 */
namespace Lucy.Core.Common.Models
{
    public enum VerifyCodeResult
    {
        Success,
        WrongCode,
        NewCodeRequired,
        WrongAccount
    }
}
