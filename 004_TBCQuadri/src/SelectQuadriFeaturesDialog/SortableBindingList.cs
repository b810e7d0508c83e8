/*
 * Adds in-place sorting by a named property to an observable collection. It reuses one comparer
 * per property type, breaks ties by each item's position before the sort, and then tells bound
 * views to reload.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reflection;

namespace TBCQuadri.SelectQuadriFeaturesDialog
{
    /// <summary>
    /// Provides dynamic two way sorting of a list and update of the view with the change 
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class SortableBindingList<T> : ObservableCollection<T>
    {
        readonly Dictionary<Type, PropertyComparer<T>> _comparers = new Dictionary<Type, PropertyComparer<T>>();
        
        public SortableBindingList() : base(new List<T>())
        {}

        public SortableBindingList(IEnumerable<T> entries) : base(new List<T>(entries))
        {}
        
        public PropertyInfo SortProperty { get; private set; }
        public ListSortDirection SortDirection { get; private set; }

        public void Sort(string propertyName, ListSortDirection direction)
        {
            var prop = typeof(T).GetProperty(propertyName);

            if (prop == null)
            {
                throw new ArgumentException("propertyName");
            }

            // Comparers are cached by property type, so two properties of the same type share one
            // instance; that is why the property and direction are reassigned on every call.
            if (!_comparers.TryGetValue(prop.PropertyType, out PropertyComparer<T> comparer))
            {
                comparer = new PropertyComparer<T>(prop, direction);
                _comparers.Add(prop.PropertyType, comparer);
            }

            comparer.PropertyDescriptor = prop;
            comparer.SortDirection = direction;
            
            // Items is the List<T> passed to the base constructor, so the cast holds; sorting it
            // directly raises no change events.
            StableSortEntries((List<T>)Items, comparer);
           
            SortProperty = prop;
            SortDirection = direction;

            // A single Reset tells bound views to reread the whole reordered list.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        void StableSortEntries(List<T> list, PropertyComparer<T> comparer)
        {
            // Items are used as dictionary keys, so a list that holds the same item twice, or a
            // null item, makes Add throw.
            var originalOrder = new Dictionary<T, int>();
            for (var i = 0; i < list.Count; i++)
            {
                originalOrder.Add(list[i], i);
            }

            var newComparer = new StableSortComparer<T>(comparer, originalOrder);

            list.Sort(newComparer);
        }
    }
}
