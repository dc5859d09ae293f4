/*
 * Tests the library wrapper as the library viewer uses it: filtering, sorting, multi-select,
 * change tracking and validation. The constructor builds a library with three reports and sets up
 * the wrapper's sort values and groups. The helpers then read back what the wrapper shows or
 * selects. Edits go through the wrapper to the underlying model, and the model's report list is
 * checked directly. The child-wrapper test uses a mail host wrapper instead, to show changes and
 * errors bubbling up from a nested wrapper.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Valsanix.Report.Models.Emails;
using Valsanix.Report.Models.Libraries;
using Valsanix.Report.Models.ReportInformations;
using Valsanix.Report.ModelWrappers.Extentions;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using WPFLocalizeExtension.Engine;
using Xunit;

namespace Valsanix.Report.Tests.ModelWrappers
{
    public class LibraryFileWrapperTests
    {
        private readonly LibraryFile _library;
        private readonly LibraryFileWrapper _wrapper;

        public LibraryFileWrapperTests()
        {
            // As the program's start sets them.
            LocalizeDictionary.Instance.DefaultAssembly = "Valsanix.Report.Languages";
            LocalizeDictionary.Instance.DefaultDictionary = "Language";

            // The three reports differ in group, created date and description, so that each filter
            // and sort test gives a distinct order. By date, Monthly Sales is January 3, Invoices
            // January 2 and Stock count January 1.
            _library = new LibraryFile { Id = Guid.NewGuid(), Name = "Sales", ReportSavePath = "/reports/sales" };
            _library.ReportInformations.Add(new ReportInformationFile { Name = "Monthly Sales", GroupName = "Finance", CreatedDate = new DateTime(2020, 1, 3) });
            _library.ReportInformations.Add(new ReportInformationFile { Name = "Stock count", Description = "Sales by store", GroupName = "Stock", CreatedDate = new DateTime(2020, 1, 1) });
            _library.ReportInformations.Add(new ReportInformationFile { Name = "Invoices", GroupName = "Finance", CreatedDate = new DateTime(2020, 1, 2) });

            // Set up as LibrariesViewerViewerViewModel does: sort values, groups with "All" first.
            _wrapper = new LibraryFileWrapper(_library);
            // Every sort value starts ascending. The first one is selected, and it orders by name,
            // as the alphabetical result of the sorting test shows.
            _wrapper.OrderByValues = new ChangeTrackingCollection<OrderByValueWrapper>(
                ReportInformationFile.GetOrderByValues().Select(o => new OrderByValueWrapper(new Sort { Name = o, DisplayName = o, SortDirection = ListSortDirection.Ascending })));
            _wrapper.SelectedOrderByValue = _wrapper.OrderByValues.First();
            // The group at index 0, "All", gets Id 1 and the others Id 0, which sets "All" apart
            // from the real groups.
            _wrapper.GroupNames = new ChangeTrackingCollection<GroupWrapper>(
                new[] { "All", "Finance", "Stock" }.Select((g, i) => new GroupWrapper(new Group { Id = i == 0 ? 1 : 0, Name = g, DisplayName = g })));
            _wrapper.SelectedGroup = _wrapper.GroupNames.First();
        }

        /// <summary>
        /// FilteredItems is the filtered and sorted view, so the array's order is the order shown.
        /// </summary>
        private string[] Shown() => _wrapper.ReportInformations.FilteredItems.Select(r => r.Name).ToArray();

        /// <summary>
        /// Sorted by name, so the assertions do not depend on the order of the collection.
        /// </summary>
        private string[] Selected() => _wrapper.ReportInformations.Where(r => r.IsSelected).Select(r => r.Name).OrderBy(n => n).ToArray();

        private GroupWrapper Group(string name) => _wrapper.GroupNames.Single(g => g.Name == name);

        private ReportInformationFileWrapper Report(string name) => _wrapper.ReportInformations.Single(r => r.Name == name);

        [Fact]
        public void Search_text_and_selected_group_filter_the_shown_reports()
        {
            // Matching ignores case and also looks at the description. "Stock count" matches only
            // through its description, "Sales by store".
            _wrapper.Search = "SALES";
            Assert.Equal(new[] { "Monthly Sales", "Stock count" }, Shown());

            _wrapper.SelectedGroup = Group("Finance");
            Assert.Equal(new[] { "Monthly Sales" }, Shown());

            _wrapper.Search = string.Empty;
            // Clearing the search leaves only the group filter, so both Finance reports show, in
            // name order.
            Assert.Equal(new[] { "Invoices", "Monthly Sales" }, Shown());

            // A report moved to another group or added later follows the filter.
            _wrapper.ReportInformations.Add(new ReportInformationFileWrapper(new ReportInformationFile { Name = "Budget", GroupName = "Finance" }));
            Report("Invoices").GroupName = "Stock";
            // Invoices drops out once its group changes, and the new Budget report shows without
            // the filter being set again.
            Assert.Equal(new[] { "Budget", "Monthly Sales" }, Shown());

            _wrapper.SelectedGroup = Group("All");
            Assert.Equal(new[] { "Budget", "Invoices", "Monthly Sales", "Stock count" }, Shown());
        }

        [Fact]
        public void Reports_sort_by_the_chosen_value_ascending_and_descending()
        {
            // The default is the first sort value, ascending, which orders by name.
            Assert.Equal(new[] { "Invoices", "Monthly Sales", "Stock count" }, Shown());

            _wrapper.OrderByDescending = true;
            Assert.Equal(new[] { "Stock count", "Monthly Sales", "Invoices" }, Shown());

            // A newly chosen value keeps the direction.
            _wrapper.SelectedOrderByValue = _wrapper.OrderByValues.Single(o => o.Name == nameof(ReportInformationFile.CreatedDate));
            // CreatedDate descending gives Jan 3 Monthly Sales, then Jan 2 Invoices, then Jan 1
            // Stock count, because the direction set before the switch still holds.
            Assert.Equal(new[] { "Monthly Sales", "Invoices", "Stock count" }, Shown());

            _wrapper.OrderByDescending = false;
            Assert.Equal(new[] { "Stock count", "Invoices", "Monthly Sales" }, Shown());
        }

        [Fact]
        public void Multi_select_selects_the_selected_group_only_and_a_new_search_clears_it()
        {
            // Setting IsSelected on the wrapper selects only the reports of the selected group,
            // here the two Finance reports.
            _wrapper.IsMultiSelectedModeEnabled = true;
            _wrapper.SelectedGroup = Group("Finance");
            _wrapper.IsSelected = true;
            Assert.Equal(new[] { "Invoices", "Monthly Sales" }, Selected());

            // A new search clears both the report selections and the wrapper's own IsSelected.
            _wrapper.Search = "inv";
            Assert.Empty(Selected());
            Assert.False(_wrapper.IsSelected);

            _wrapper.Search = string.Empty;
            _wrapper.SelectedGroup = Group("All");
            _wrapper.IsSelected = true;
            // With "All" selected and no search, all three reports are selected.
            Assert.Equal(3, Selected().Length);
        }

        [Fact]
        public void Edits_to_a_library_and_its_reports_are_tracked_rejected_and_accepted()
        {
            // Setting a value back to its original is no change.
            _wrapper.Name = "Other";
            _wrapper.Name = "Sales";
            Assert.False(_wrapper.IsChanged);

            var monthly = Report("Monthly Sales");
            var stock = Report("Stock count");
            var added = new ReportInformationFileWrapper(new ReportInformationFile { Name = "Budget" });
            _wrapper.Name = "Renamed";
            monthly.Name = "Monthly";
            _wrapper.ReportInformations.Remove(stock);
            _wrapper.ReportInformations.Add(added);

            Assert.True(_wrapper.IsChanged);
            Assert.True(_wrapper.NameIsChanged);
            Assert.Equal("Sales", _wrapper.NameOriginalValue);
            Assert.Equal(new[] { monthly }, _wrapper.ReportInformations.ModifiedItems);
            Assert.Equal(new[] { stock }, _wrapper.ReportInformations.RemovedItems);
            Assert.Equal(new[] { added }, _wrapper.ReportInformations.AddedItems);
            // Edits reach the model at once. Stock count is removed, Budget is appended, and
            // Monthly Sales is renamed in place.
            Assert.Equal(new[] { "Monthly", "Invoices", "Budget" }, _library.ReportInformations.Select(r => r.Name));

            _wrapper.RejectChanges();
            Assert.False(_wrapper.IsChanged);
            Assert.Equal("Sales", _library.Name);
            // Rejecting restores the original name and the model's report list in its original
            // order.
            Assert.Equal(new[] { "Monthly Sales", "Stock count", "Invoices" }, _library.ReportInformations.Select(r => r.Name));

            _wrapper.Name = "Renamed";
            _wrapper.ReportInformations.Remove(stock);
            // Accepting makes the current values the new originals and empties the added, modified
            // and removed lists.
            _wrapper.AcceptChanges();
            Assert.False(_wrapper.IsChanged);
            Assert.Empty(_wrapper.ReportInformations.RemovedItems);
            Assert.Equal("Renamed", _wrapper.NameOriginalValue);
            Assert.Equal(new[] { "Monthly Sales", "Invoices" }, _library.ReportInformations.Select(r => r.Name));
        }

        [Fact]
        public void A_change_in_a_child_wrapper_changes_the_parent()
        {
            var model = new MailHostConfiguration();
            var host = new MailHostConfigurationWrapper(model);
            var raised = false;
            // Records whether the parent raised IsChanged when only a property of its nested
            // UserCredentials wrapper changed.
            host.PropertyChanged += (s, e) => raised |= e.PropertyName == nameof(host.IsChanged);

            host.UserCredentials.UserName = "user";
            Assert.True(raised);
            Assert.True(host.IsChanged);
            // The error list reaches the child's errors however the wrapper is typed.
            host.UserCredentials.AuthorisationRequired = true;
            NotifyDataErrorInfoBase baseTyped = host;
            // Requiring authorisation with no password gives the child a Password error. Calling
            // GetValidationErrorList through the base type still lists that error.
            Assert.Contains("Password: ", baseTyped.GetValidationErrorList());

            host.RejectChanges();
            Assert.False(host.IsChanged);
            // Rejecting on the parent also reverts the child, and the model's user name returns to
            // null.
            Assert.Null(model.UserCredentials.UserName);
        }

        /// <summary>
        /// The second name is 32 characters long; the third contains a slash.
        /// </summary>
        [Theory]
        [InlineData(" ", "A name is required.")]
        [InlineData("A library name over thirty chars", "The name is too long.")]
        [InlineData("Sales/2020", "The name contains characters that are not allowed.")]
        public void A_bad_library_name_gives_its_message(string name, string message)
        {
            _wrapper.Name = name;

            Assert.False(_wrapper.IsValid);
            Assert.Equal(new[] { message }, _wrapper.Errors["Name"]);
            // The error list puts each error on its own line, in the form "Property: message"
            // followed by a newline.
            Assert.Equal($"Name: {message}{Environment.NewLine}", _wrapper.GetValidationErrorList());
        }

        [Fact]
        public void A_name_or_folder_used_by_another_library_is_refused()
        {
            // This entry has the wrapper's own Id, so it does not count as a clash even though its
            // name and folder match.
            var own = new LibraryFile { Id = _library.Id, Name = "Sales", ReportSavePath = "/reports/sales" };
            // A different Id whose name differs only in case and whose folder is the same: both
            // the name and the folder are refused, so the name comparison ignores case.
            var other = new LibraryFile { Id = Guid.NewGuid(), Name = "SALES", ReportSavePath = "/reports/sales" };

            _wrapper.CurrentLibraryFiles = new[] { own }.ToList();
            // Validate has to be called again after CurrentLibraryFiles changes for the duplicate
            // checks to run.
            _wrapper.Validate();
            Assert.True(_wrapper.IsValid);

            _wrapper.CurrentLibraryFiles.Add(other);
            _wrapper.Validate();
            Assert.False(_wrapper.IsValid);
            Assert.Equal(
                $"Name: A library with this name already exists.{Environment.NewLine}ReportSavePath: Another library already uses this folder.{Environment.NewLine}",
                _wrapper.GetValidationErrorList());
        }
    }
}
