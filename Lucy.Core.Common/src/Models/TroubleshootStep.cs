/*
 * Models a tree of troubleshoot steps. After the tree is built, calling SetPaths on the root gives
 * every descendant a Path that lists its child index at each level; the root's own Path stays
 * null.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lucy.Core.Common.Models
{
    public class TroubleshootStep
    {

        public string Id { get; }

        public string Title { get; }

        public string Description { get; }

        public TroubleshootStep[] Steps { get; }

        public bool HasChildren => Steps != null && Steps.Any();

        public List<int> Path { get; internal set; }

        public TroubleshootStep(string id, string title, string description = null, TroubleshootStep[] steps = null)
        {
            Id = id;
            Title = title;
            Description = description;
            Steps = steps;
        }

        public void SetPaths()
        {
            if (Steps == null || !Steps.Any())
            {
                return;
            }

            // Example: the second child of the root's first child gets Path [0, 1]. The Path is
            // assigned before the recursive call so grandchildren can extend it.
            for (var i = 0; i < Steps.Length; i++)
            {
                // The root has no Path, so its children start from an empty list. Append builds a
                // new sequence, so sibling paths never share a list.
                var list = Path ?? new List<int>();
                Steps[i].Path = list.Append(i).ToList();
                Steps[i].SetPaths();
            }
        }
    }
}
