/*
 * Wraps a library file model for editing and for a list view of its reports. Scalar properties
 * read and write through the base ModelWrapper, and ReportInformations becomes a change-tracking
 * collection. Search, SelectedGroup and the two ordering properties drive that collection's
 * Filter, FilterGroup and OrderBy. Selection state lives in this wrapper: IsSelected pushes its
 * value down to the reports of the current group, and Search or SelectedGroup clear it in
 * multi-select mode. Validate checks the name and, once CurrentLibraryFiles is set, that the name
 * and report save path are unique in that list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Valsanix.Report.Common.Extentions;
using Valsanix.Report.Languages;
using Valsanix.Report.Models.Libraries;
using Valsanix.Report.ModelWrappers.Extentions;
using Valsanix.Report.ModelWrappers.Wrapper.Base;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    public class LibraryFileWrapper : ModelWrapper<LibraryFile>
    {
        private bool _isSelected;
        private bool _isMultiSelectedModeEnabled;
        private GroupWrapper _selectedGroup;
        private ChangeTrackingCollection<GroupWrapper> _groupNames;
        private OrderByValueWrapper _selectedOrderByValue;
        private ChangeTrackingCollection<OrderByValueWrapper> _orderByValues;
        private bool _orderByDescending;

        public LibraryFileWrapper(LibraryFile model) : base(model)
        {

        }

        /// <summary>
        /// Each model property comes as a trio: a value read and written through the base class,
        /// plus an OriginalValue counterpart and an IsChanged flag, both read from the base class
        /// change tracking.
        /// </summary>
        public string Savepath
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string SavepathOriginalValue
        {
            get { return GetOriginalValue<string>(); }
        }

        public bool SavepathIsChanged
        {
            get { return GetIsChanged(); }
        }

        public DateTime CreatedDate
        {
            get { return GetValue<DateTime>(); }
            set { SetValue(value); }
        }

        public DateTime CreatedDateOriginalValue
        {
            get { return GetOriginalValue<DateTime>(); }
        }

        public bool CreatedDateIsChanged
        {
            get { return GetIsChanged(); }
        }

        public string ReportSavePath
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string ReportSavePathOriginalValue
        {
            get { return GetOriginalValue<string>(); }
        }

        public bool ReportSavePathIsChanged
        {
            get { return GetIsChanged(); }
        }

        public string FileName
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string FileNameOriginalValue
        {
            get { return GetOriginalValue<string>(); }
        }

        public bool FileNameIsChanged
        {
            get { return GetIsChanged(); }
        }

        public Guid Id
        {
            get { return GetValue<Guid>(); }
            set { SetValue(value); }
        }

        public Guid IdOriginalValue
        {
            get { return GetOriginalValue<Guid>(); }
        }

        public bool IdIsChanged
        {
            get { return GetIsChanged(); }
        }

        public string Name
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string NameOriginalValue
        {
            get { return GetOriginalValue<string>(); }
        }

        public bool NameIsChanged
        {
            get { return GetIsChanged(); }
        }


        public ChangeTrackingCollection<ReportInformationFileWrapper> ReportInformations { get; private set; }
        /// <summary>
        /// Throws ArgumentException when the model's ReportInformations list is null. Otherwise
        /// each entry is wrapped in its own ReportInformationFileWrapper, and the wrapper
        /// collection is registered with the base together with the model list it mirrors.
        /// </summary>
        protected override void InitializeCollectionProperties(LibraryFile model)
        {
            if (model.ReportInformations == null)
                throw new ArgumentException("ReportInformations cannot be null");

            ReportInformations = new
                ChangeTrackingCollection
                    <ReportInformationFileWrapper>(
                        model.ReportInformations.Select(
                            e => new ReportInformationFileWrapper(e)));
            RegisterCollection(ReportInformations, model.ReportInformations);
        }

        public string Search
        {
            get { return ReportInformations.Filter; }
            set
            {
                // The search text is stored only as the collection's Filter, so the getter reads
                // it back from there and this wrapper keeps no copy.
                ReportInformations.Filter = value;
                OnPropertyChanged("Search");
                // In multi-select mode a new filter resets the selection. Assigning IsSelected =
                // false also sets false on the reports of the current group and raises IsSelected
                // a second time.
                if (IsMultiSelectedModeEnabled)
                {

                    OnPropertyChanged("IsSelected");
                    IsSelected = false;
                }
            }
        }

        public bool IsMultiSelectedModeEnabled
        {
            get { return _isMultiSelectedModeEnabled; }
            set
            {
                _isMultiSelectedModeEnabled = value;
                OnPropertyChanged("IsMultiSelectedModeEnabled");
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                // A null group, or one named "All", touches every report. Any other group only
                // touches reports whose GroupName equals its Name; for example, group "B" with
                // reports in A, B and B flips just the two B reports.
                if (SelectedGroup == null || SelectedGroup.Name == "All")
                {
                    foreach (var report in ReportInformations)
                    {
                        report.IsSelected = value;
                    }
                }
                else
                {
                    var selectedReportsInSelectedGroup =
                        ReportInformations.Where(r => r.GroupName == SelectedGroup.Name);
                    foreach (var report in selectedReportsInSelectedGroup)
                    {
                        report.IsSelected = value;
                    }
                }

                OnPropertyChanged("IsSelected");
            }
        }




        public bool HasGroup
        {
            // A null GroupNames gives false, because the null-conditional makes the comparison
            // against 1 false. A list with one group also gives false; two or more give true.
            get { return GroupNames?.Count() > 1; }
        }


        public GroupWrapper SelectedGroup
        {
            get { return _selectedGroup; }
            set
            {
                _selectedGroup = value;
                // The group becomes the collection's FilterGroup. HasGroup is announced here too,
                // although its value depends only on GroupNames.
                ReportInformations.FilterGroup = value;
                OnPropertyChanged("SelectedGroup");
                OnPropertyChanged("HasGroup");
                if (IsMultiSelectedModeEnabled)
                {

                    OnPropertyChanged("IsSelected");
                    IsSelected = false;
                }
                // Assigning Search to itself runs the Search setter again. The same Filter is
                // re-applied to the collection, Search is re-announced and, in multi-select mode,
                // the selection is cleared once more.
                Search = Search;
            }
        }

        public ChangeTrackingCollection<GroupWrapper> GroupNames
        {
            get { return _groupNames; }
            set
            {
                _groupNames = value;
                OnPropertyChanged("GroupNames");
            }
        }

        public bool HasOrderByValues
        {
            // OrderByValues must be assigned before this is read, because Any() is called on it
            // directly. Ordering is only offered when there are at least two reports.
            get { return OrderByValues.Any() && ReportInformations.Count > 1; }
        }

        public bool OrderByDescending
        {
            get { return _orderByDescending; }
            set
            {
                _orderByDescending = value;
                // The flag is copied into the selected ordering's SortDirection, with true giving
                // Descending. OrderBy is reassigned even when nothing is selected, so a null
                // selection is passed on to the collection as well.
                if (_selectedOrderByValue != null)
                    _selectedOrderByValue.SortDirection = value ? System.ComponentModel.ListSortDirection.Descending : System.ComponentModel.ListSortDirection.Ascending;
                ReportInformations.OrderBy = _selectedOrderByValue;
                OnPropertyChanged("HasOrderByValues");
                OnPropertyChanged("OrderByDescending");
            }
        }

        public OrderByValueWrapper SelectedOrderByValue
        {
            get { return _selectedOrderByValue; }
            set
            {
                _selectedOrderByValue = value;
                // A newly chosen ordering takes its direction from the current OrderByDescending
                // flag, so switching to another sort key keeps ascending or descending as it was.
                if (_selectedOrderByValue != null)
                    _selectedOrderByValue.SortDirection = OrderByDescending ? System.ComponentModel.ListSortDirection.Descending : System.ComponentModel.ListSortDirection.Ascending;
                ReportInformations.OrderBy = _selectedOrderByValue;
                OnPropertyChanged("HasOrderByValues");
                OnPropertyChanged("SelectedOrderByValue");
            }
        }

        public ChangeTrackingCollection<OrderByValueWrapper> OrderByValues
        {
            get { return _orderByValues; }
            set
            {
                _orderByValues = value;
                OnPropertyChanged("OrderByValues");
            }
        }

        /// <summary>
        /// Sibling library files used only by Validate. While this is null, both uniqueness checks
        /// are skipped.
        /// </summary>
        public List<LibraryFile> CurrentLibraryFiles { get; set; }
        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            if (string.IsNullOrWhiteSpace(Name))
            {
                yield return
                    new ValidationResult(
                        LocalizationExtentions.GetLocalizedValue<string>("LibraryFileWrapper_Validate_NameRequired"),
                        new[] { nameof(Name) });
            }
            // The three name checks are independent, so one pass can yield several errors. A
            // 31-character name that also fails IsvalidFileName gets both the length and the
            // invalid-character messages, while an empty or whitespace name gets only the required
            // message.
            if (!string.IsNullOrWhiteSpace(Name) && Name.Length > 30)
            {
                yield return
                   new ValidationResult(
                       LocalizationExtentions.GetLocalizedValue<string>("LibraryFileWrapper_Validate_NameCharLimit"),
                       new[] { nameof(Name) });
            }
            if (!string.IsNullOrWhiteSpace(Name) && !Name.IsvalidFileName())
            {
                yield return
                   new ValidationResult(
                       LocalizationExtentions.GetLocalizedValue<string>("LibraryFileWrapper_Validate_NameCharInvalid"),
                       new[] { nameof(Name) });
            }
            if (CurrentLibraryFiles != null && !this.IsUniqueName(CurrentLibraryFiles))
            {
                yield return
                    new ValidationResult(
                        LocalizationExtentions.GetLocalizedValue<string>("LibraryFileWrapper_Validate_NameNotUnique"),
                        new[] { nameof(Name) });
            }
            // This error is reported against ReportSavePath, not against Name.
            if (CurrentLibraryFiles != null && !this.IsUniqueReportSavePath(CurrentLibraryFiles))
            {
                yield return
                    new ValidationResult(
                        LocalizationExtentions.GetLocalizedValue<string>("LibraryFileWrapper_Validate_FolderLocationNotUnique"),
                        new[] { nameof(ReportSavePath) });
            }
        }
    }
}
