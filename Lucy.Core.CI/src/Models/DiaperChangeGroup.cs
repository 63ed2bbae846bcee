/*
 * Pairs a count with an index and has no logic of its own.
 */
namespace Lucy.Core.CI.Models
{
    public class DiaperChangeGroup
    {
        public int Count{ get; set; }
        public int Index{ get; set; }
    }
}
