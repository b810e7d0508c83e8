using System.Collections.Generic;

namespace TBCQuadri.SelectQuadriFeaturesDialog
{
    /// <summary>
    /// Compares items with an inner comparer and keeps the original order of equal items
    /// </summary>
    /// <typeparam name="T">The type of each item compared</typeparam>
    internal class StableSortComparer<T> : IComparer<T>
    {
        /// <summary>
        /// Ties from the inner comparer are broken by original index, which makes the unstable
        /// List.Sort stable. For example, equal items at indexes 2 and 5 compare as 2 - 5 = -3, so
        /// they keep their order.
        /// </summary>
        public StableSortComparer(IComparer<T> innerComparer, Dictionary<T, int> originalOrder)
        {
            InnerComparer = innerComparer;
            OriginalOrder = originalOrder;
        }

        public Dictionary<T, int> OriginalOrder { get; private set; }
        public IComparer<T> InnerComparer { get; private set; }
        public int Compare(T x, T y)
        {
            var result = InnerComparer.Compare(x, y);

            if (result != 0)
            {
                return result;
            }

            // Check if null.
            if (x == null || y == null)
            {
                return (x == null ? -1 : 0) + (y == null ? 1 : 0);
            }

            // Every compared item must be a key in OriginalOrder, or the lookup throws.
            return OriginalOrder[x] - OriginalOrder[y];
        }
    }
}
