/*
 * A loved one's name, about text and photo as raw bytes.
 */
namespace Lucy.Core.Common.Models.LovedOne
{
    public class LovedOneModel
    {
        public string Name { get; set; }

        public string About { get; set; }

        public byte[] Photo { get; set; }
    }
}
