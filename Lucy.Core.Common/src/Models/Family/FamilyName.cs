/*
 * Holds a family's name as one settable property.
 */
namespace Lucy.Core.Common.Models.Family
{
    public class FamilyName
    {
        public string Name { get; set; }
    }
}
