/*
 * Orders items by one property read through reflection. It uses the default comparer for that
 * property's type, and a sign that flips the result for descending order.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace TBCQuadri.SelectQuadriFeaturesDialog
{
    /// <summary>
    /// Compares two columns based on the column and the sort direction
    /// </summary>
    /// <typeparam name="T">The type of each item.</typeparam>
    public class PropertyComparer<T> : IComparer<T>
    {
        readonly IComparer _comparer;
        int _direction = 1;

        public PropertyComparer(PropertyInfo pd, ListSortDirection dir)
        {
            PropertyDescriptor = pd;
            SortDirection = dir;

            // Builds Comparer<P>.Default for the property type P at run time, because P is known
            // only from the PropertyInfo; this comparer stays fixed even if PropertyDescriptor is
            // reassigned later.
            var comparerType = typeof(Comparer<>).MakeGenericType(pd.PropertyType);
            _comparer = (IComparer)comparerType.InvokeMember(
                "Default",
                BindingFlags.Static | BindingFlags.GetProperty | BindingFlags.Public,
                null,
                null,
                null);
        }

        /// <summary>
        /// Compares two items 
        /// </summary>
        /// <param name="a">The first item</param>
        /// <param name="b">The second item</param>
        public int Compare(T a, T b)
        {
            // null checks
            if (a == null || b == null)
            {
                // Nulls sort first when ascending: a null a gives -1, a null b gives +1, and two
                // nulls give 0; descending flips the signs.
                return (a == null ? -_direction : 0) + (b == null ? _direction : 0);
            }
            
            return _direction * _comparer.Compare(PropertyDescriptor.GetValue(a), PropertyDescriptor.GetValue(b));
        }

        public PropertyInfo PropertyDescriptor { get; set; }

        public ListSortDirection SortDirection
        {
            get =>
                _direction == 1
                    ? ListSortDirection.Ascending
                    : ListSortDirection.Descending;
            // Any value other than Ascending is stored as -1.
            set =>
                _direction = value ==
                             ListSortDirection.Ascending
                    ? 1
                    : -1;
        }
    }
}
