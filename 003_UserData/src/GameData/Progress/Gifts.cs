/*
 * Records the gifts received and the ids of those already applied; NonApplyed is the difference
 * between them and is recomputed on every read.
 */
using System.Collections.Generic;
using System.Linq;

namespace GameData.Progress
{
    public class Gifts
    {
        public List<Gift> Received { get; set; }
        public List<int> Applyed { get; set; }

        public List<Gift> NonApplyed { get { return Received.Where(gift => !Applyed.Contains(gift.Id)).ToList(); } }

        public Gifts()
        {
            Received = new List<Gift>();
            Applyed = new List<int>();
        }

        public void AddIfNotExists(List<Gift> gifts)
        {
            if (gifts != null)
            {
                foreach (var gift in gifts)
                {
                    // Matching is by Id, so a gift already in Received, or repeated earlier in the
                    // same input list, is skipped.
                    if (Received.Find(c => c.Id == gift.Id) == null)
                    {
                        Received.Add(gift);
                    }
                }
            }
        }

        // use only when you handling new bonus
        public void Apply(List<Gift> nonApplyed)
        {
            // Ids are appended without a duplicate check, so applying the same gift twice stores
            // its id twice.
            Applyed.AddRange(nonApplyed.Select(c => c.Id));
        }
    }
}
