/*
 * Holds the state a paged list binds to: the items of the current page, the page size, the page
 * count and the current position. Each property raises PropertyChanged when set. The class
 * computes nothing; the owning view model fills every property and assigns PageChangedCommand.
 */
using System.Windows.Input;
using Valsanix.Report.ModelWrappers.Wrapper.Base;

namespace Valsanix.Report.UI.ViewModels.Base
{
    /// <summary>
    /// One page of a paged list with its position; PageChangedCommand takes the requested page
    /// number (an int, 1-based).
    /// </summary>
    public class PagedListViewModel<T> : Observable
        where T : class, IValidatableTrackingObject
    {
        private ChangeTrackingCollection<T> _list;
        private int _itemPerPage;
        private int _totalPage;
        private int _currentPageIndex;

        public ChangeTrackingCollection<T> List
        {
            get { return _list; }
            // The setters make no comparison, so assigning the same value still raises
            // PropertyChanged and refreshes the bindings.
            set
            {
                _list = value;
                OnPropertyChanged();
            }
        }

        public int ItemPerPage
        {
            get { return _itemPerPage; }
            set
            {
                _itemPerPage = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 0 when the list is empty.
        /// </summary>
        public int TotalPage
        {
            get { return _totalPage; }
            set
            {
                _totalPage = value;
                OnPropertyChanged();
            }
        }

        public int CurrentPageIndex
        {
            get { return _currentPageIndex; }
            set
            {
                _currentPageIndex = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Has a public setter and no default, so it stays null until the owner assigns it.
        /// </summary>
        public ICommand PageChangedCommand { get; set; }
    }
}
