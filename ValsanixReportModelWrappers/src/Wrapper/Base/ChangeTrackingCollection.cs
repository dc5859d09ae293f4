/*
 * Keeps an observable list of tracked wrappers together with read-only views derived from it.
 * Three of them hold the items added, removed or modified compared with a snapshot taken at
 * construction and at each AcceptChanges; the fourth is a filtered, sorted view. Every collection
 * change recomputes the added and removed lists against the snapshot, re-hooks item
 * PropertyChanged and rebuilds the view. Item events update the modified list and the view.
 * IsChanged and IsValid notifications are raised on the collection itself, so an owning
 * ModelWrapper can pass them on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Valsanix.Report.ModelWrappers.Wrapper.Base
{
    /// <summary>
    /// Collection of wrappers that knows which items were added, removed or modified since the
    /// last AcceptChanges, and keeps FilteredItems: the items passing the search text (Filter) and
    /// the group (FilterGroup) of IFilterGroup items, sorted by OrderBy.
    /// </summary>
    public class ChangeTrackingCollection<T> : ObservableCollection<T>, IValidatableTrackingObject
        where T : class, IValidatableTrackingObject
    {
        /// <summary>
        /// A FilterGroup with this name turns group filtering off, just as null does.
        /// </summary>
        private const string AllGroupName = "All";

        /// <summary>
        /// The snapshot of the items as last accepted. Contains and IndexOf on it compare items
        /// with Equals.
        /// </summary>
        private List<T> _originalCollection;
        private readonly ObservableCollection<T> _addedItems = new ObservableCollection<T>();
        private readonly ObservableCollection<T> _removedItems = new ObservableCollection<T>();
        private readonly ObservableCollection<T> _modifiedItems = new ObservableCollection<T>();
        /// <summary>
        /// Backing list of FilteredItems. It is refilled only when its content or order would
        /// really change.
        /// </summary>
        private readonly ObservableCollection<T> _filteredItems = new ObservableCollection<T>();
        private string _filter;
        private GroupWrapper _filterGroup;
        private OrderByValueWrapper _orderBy;

        /// <summary>
        /// base(items) copies the items in without raising OnCollectionChanged, so the snapshot and
        /// the item subscriptions are set up here.
        /// </summary>
        public ChangeTrackingCollection(IEnumerable<T> items) : base(items)
        {
            _originalCollection = this.ToList();
            foreach (var item in _originalCollection)
            {
                item.PropertyChanged += ItemPropertyChanged;
            }

            AddedItems = new ReadOnlyObservableCollection<T>(_addedItems);
            RemovedItems = new ReadOnlyObservableCollection<T>(_removedItems);
            ModifiedItems = new ReadOnlyObservableCollection<T>(_modifiedItems);
            FilteredItems = new ReadOnlyObservableCollection<T>(_filteredItems);
            // RefreshFilteredItems does nothing while FilteredItems is null, so the view is first
            // filled here.
            RefreshFilteredItems();
        }

        public ReadOnlyObservableCollection<T> AddedItems { get; }
        public ReadOnlyObservableCollection<T> RemovedItems { get; }
        public ReadOnlyObservableCollection<T> ModifiedItems { get; }

        /// <summary>
        /// The items to show: filtered by Filter and FilterGroup and sorted by OrderBy.
        /// </summary>
        public ReadOnlyObservableCollection<T> FilteredItems { get; }

        /// <summary>
        /// Search text, matched case-insensitively within each item's Filter().
        /// </summary>
        public string Filter
        {
            get { return _filter; }
            set
            {
                _filter = value;
                // The view is rebuilt before PropertyChanged is raised, so listeners already see
                // the new FilteredItems.
                RefreshFilteredItems();
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Filter)));
            }
        }

        /// <summary>
        /// Shows only items of this group; null or the "All" group shows every group.
        /// </summary>
        public GroupWrapper FilterGroup
        {
            get { return _filterGroup; }
            set
            {
                _filterGroup = value;
                RefreshFilteredItems();
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(FilterGroup)));
            }
        }

        /// <summary>
        /// Sorts by the item property named by OrderBy.Name in OrderBy.SortDirection; null keeps
        /// the collection order. Set it again after changing the direction.
        /// </summary>
        public OrderByValueWrapper OrderBy
        {
            get { return _orderBy; }
            set
            {
                _orderBy = value;
                RefreshFilteredItems();
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(OrderBy)));
            }
        }

        /// <summary>
        /// An item that is added and then removed again shows up in neither list, so it does not
        /// count as a change.
        /// </summary>
        public bool IsChanged => _addedItems.Count > 0 || _removedItems.Count > 0 || _modifiedItems.Count > 0;

        /// <summary>
        /// An empty collection is valid.
        /// </summary>
        public bool IsValid => this.All(t => t.IsValid);

        public void AcceptChanges()
        {
            _addedItems.Clear();
            _removedItems.Clear();
            _modifiedItems.Clear();
            foreach (var item in this)
            {
                item.AcceptChanges();
            }

            // The new snapshot makes the current items the baseline for every later comparison.
            _originalCollection = this.ToList();
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsChanged)));
        }

        public void RejectChanges()
        {
            // Each list is copied first, because every Remove or Insert runs OnCollectionChanged,
            // which rebuilds these lists.
            foreach (var addedItem in _addedItems.ToList())
            {
                Remove(addedItem);
            }

            // Removed items are listed in their original order, so inserting each at its original
            // index restores the order.
            foreach (var removedItem in _removedItems.ToList())
            {
                removedItem.RejectChanges();
                // Math.Min keeps the index in range. For example, with snapshot [A,B,C] and B and
                // C removed, B goes back at 1 giving [A,B], then C at 2 giving [A,B,C].
                Insert(Math.Min(_originalCollection.IndexOf(removedItem), Count), removedItem);
            }

            foreach (var modifiedItem in _modifiedItems.ToList())
            {
                // Each item rolls back its own values. ModelWrapper then raises an empty-name
                // event, and ItemPropertyChanged drops the item from the modified list once
                // IsChanged is false.
                modifiedItem.RejectChanges();
            }

            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsChanged)));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // All three lists are recomputed from scratch rather than from e, so Add, Remove,
            // Replace, Move and Reset are handled alike.
            var added = this.Where(item => !_originalCollection.Contains(item)).ToList();
            var removed = _originalCollection.Where(item => !Contains(item)).ToList();
            // Added items are left out here: they count only as added, even after they are edited.
            var modified = this.Except(added).Where(item => item.IsChanged).ToList();

            // Removed items stop being observed here.
            foreach (var item in added.Concat(removed))
            {
                item.PropertyChanged -= ItemPropertyChanged;
            }

            foreach (var item in this)
            {
                // Removing the handler before adding it leaves each current item with exactly one
                // subscription, however many changes it has seen.
                item.PropertyChanged -= ItemPropertyChanged;
                item.PropertyChanged += ItemPropertyChanged;
            }

            Reset(_addedItems, added);
            Reset(_removedItems, removed);
            Reset(_modifiedItems, modified);

            // CollectionChanged listeners, such as the handler RegisterCollection adds, run only
            // after the change lists are up to date.
            base.OnCollectionChanged(e);
            RefreshFilteredItems();
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsChanged)));
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsValid)));
        }

        private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var item = (T)sender;
            // A change in an item's validity only needs to be passed on.
            if (e.PropertyName == nameof(IsValid))
            {
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsValid)));
                return;
            }

            // An empty name means every property may have changed; ModelWrapper raises one after
            // AcceptChanges and RejectChanges.
            if (e.PropertyName == nameof(IsChanged) || string.IsNullOrEmpty(e.PropertyName))
            {
                // Added items never go into the modified list, and no item is listed twice.
                if (item.IsChanged && !_addedItems.Contains(item) && !_modifiedItems.Contains(item))
                    _modifiedItems.Add(item);
                else if (!item.IsChanged)
                    _modifiedItems.Remove(item);
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsChanged)));
            }

            // A change of name, group or sort value can move the item in or out of the view.
            RefreshFilteredItems();
        }

        private void RefreshFilteredItems()
        {
            if (FilteredItems == null)
                return;

            // Only the search text is lower-cased here; each item's Filter() is expected to return
            // lower-case text. For example, "Sales" becomes "sales" and matches an item whose
            // Filter() returns "monthly sales".
            var search = string.IsNullOrEmpty(Filter) ? null : Filter.ToLower();
            var groupName = FilterGroup == null || FilterGroup.Name == AllGroupName ? null : FilterGroup.Name;
            // Items that are not IFilterGroup always pass, whatever the search text and group.
            IEnumerable<T> items = this.Where(item => !(item is IFilterGroup filterGroup)
                                                      || ((search == null || (filterGroup.Filter() ?? string.Empty).Contains(search))
                                                          && (groupName == null || filterGroup.GroupName == groupName)));

            // The property is looked up on T, so a name T lacks leaves the collection order.
            // Comparer<object>.Default goes through IComparable, so the property values must
            // support it. Equal values keep their collection order.
            var sortProperty = OrderBy?.Name == null ? null : typeof(T).GetProperty(OrderBy.Name);
            if (sortProperty != null)
            {
                items = OrderBy.SortDirection == ListSortDirection.Descending
                            ? items.OrderByDescending(item => sortProperty.GetValue(item), Comparer<object>.Default)
                            : items.OrderBy(item => sortProperty.GetValue(item), Comparer<object>.Default);
            }

            var result = items.ToList();
            // Skipping an unchanged result avoids clearing and refilling the view, which would
            // raise a Reset and one Add event per item.
            if (result.SequenceEqual(_filteredItems))
                return;

            Reset(_filteredItems, result);
        }

        /// <summary>
        /// Clear and then Add raise one Reset followed by one Add per item on the target
        /// collection.
        /// </summary>
        private static void Reset(ObservableCollection<T> collection, IEnumerable<T> items)
        {
            collection.Clear();
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
