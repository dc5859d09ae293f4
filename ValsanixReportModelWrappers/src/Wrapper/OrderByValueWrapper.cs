/*
 * Wraps a Sort model for editing. Name, DisplayName and SortDirection each have OriginalValue and
 * IsChanged companions, and every accessor calls the base helpers GetValue, SetValue,
 * GetOriginalValue or GetIsChanged without passing a property name.
 */
using System.ComponentModel;
using Valsanix.Report.ModelWrappers.Wrapper.Base;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    public class OrderByValueWrapper : ModelWrapper<Sort>
    {
        #region Constructor
        /// <summary>
        /// The model is passed straight to the base constructor, and this constructor adds no logic
        /// of its own.
        /// </summary>
        public OrderByValueWrapper(Sort model) : base(model)
        {
        }
        #endregion Constructor

        public string Name
        {
            get => GetValue<string>();
            set => SetValue(value);
        }
        public string NameOriginalValue => GetOriginalValue<string>();
        public bool NameIsChanged => GetIsChanged();

        public string DisplayName
        {
            get => GetValue<string>();
            set => SetValue(value);
        }
        public string DisplayNameOriginalValue => GetOriginalValue<string>();
        public bool DisplayNameIsChanged => GetIsChanged();

        /// <summary>
        /// ListSortDirection is an enum, so an unset direction on the model reads as Ascending, its
        /// zero value.
        /// </summary>
        public ListSortDirection SortDirection
        {
            get => GetValue<ListSortDirection>();
            set => SetValue(value);
        }
        public ListSortDirection SortDirectionOriginalValue => GetOriginalValue<ListSortDirection>();
        public bool SortDirectionIsChanged => GetIsChanged();
    }
}
