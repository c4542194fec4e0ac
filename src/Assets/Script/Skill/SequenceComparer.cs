using System.Collections.Generic;

namespace Assets.Script.Skill
{
    /// <summary>
    /// A blank Sequence comparer used for the IComparator interface
    /// </summary>
    public class SequenceComparer : IComparer<SequenceData>
    {
        public int Compare(SequenceData x, SequenceData y)
        {
            // 比较函数ight非空
            if (x == null || y == null)
            {
                return 0;
            }

            // Sorts by descending weight. For example, weights 3 and 5 put the 5 first.
            if (x.disasterWeight < y.disasterWeight)
                return 1;
            if (x.disasterWeight > y.disasterWeight)
                return -1;
            return 0;
        }
    }
}
