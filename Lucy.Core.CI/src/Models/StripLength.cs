/*
 * Three lengths of strip, valued 0, 1 and 2 in order.
 */
namespace Lucy.Core.CI.Models
{
    public enum StripLength
    {
        Short,
        Medium,
        Long
    }
}
