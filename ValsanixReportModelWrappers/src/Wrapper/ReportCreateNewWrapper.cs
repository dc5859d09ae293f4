/*
 * Backs the create-new-report screen. From the model come the report information, wrapped as a
 * nested complex child, and the library list, wrapped item by item into a change-tracking
 * collection that is registered against the model list. The selected library, library groups, mail
 * templates, selected template and data sources live only in the wrapper and are assigned by the
 * caller. Choosing a mail template writes its Id into the report information, and validation
 * requires a selected library.
 */
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.Models.Libraries;
using Valsanix.Report.Models.ReportInformations;
using System;
using System.Collections.Generic;
using Valsanix.Report.Languages;
using System.Linq;
using System.ComponentModel.DataAnnotations;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    public class ReportCreateNewWrapper : ModelWrapper<ReportCreateNew>
    {
        #region Variables

        /// <summary>
        /// These fields are held in the wrapper rather than passed through SetValue, so they are
        /// not among the model-backed values that carry original values and changed flags.
        /// </summary>
        private LibraryListItemWrapper _selectedLibrary;
        private ChangeTrackingCollection<ValsanixConnectionWrapper> _dataSources;
        private List<string> _libraryGroups;
        private MailTemplateWrapper _selectedMailTemplate;

        #endregion

        #region Constructor

        public ReportCreateNewWrapper(ReportCreateNew model) : base(model)
        {
        }

        #endregion

        #region Properties

        public ReportInformationFileWrapper ReportInformation { get; private set; }

        public ChangeTrackingCollection<LibraryListItemWrapper> LibraryList { get; private set; }

        #endregion

        protected override void InitializeComplexProperties(ReportCreateNew model)
        {
            if (model.ReportInformation == null)
                throw new ArgumentException("ReportInformation cannot be null");

            ReportInformation = new ReportInformationFileWrapper(model.ReportInformation);
            RegisterComplex(ReportInformation);
        }

        protected override void InitializeCollectionProperties(ReportCreateNew model)
        {
            // A null LibraryList throws an ArgumentException. Otherwise each model item gets its
            // own LibraryListItemWrapper, and RegisterCollection receives both the wrapper
            // collection and the model list it was built from.
            if (model.LibraryList == null)
                throw new ArgumentException("LibraryList cannot be null");

            LibraryList =
                new ChangeTrackingCollection<LibraryListItemWrapper>(
                model.LibraryList.Select(e => new LibraryListItemWrapper(e)));

            RegisterCollection(LibraryList, model.LibraryList);
        }

        /// <summary>
        /// Selected LibraryItem from List where Type==Library (not directory)
        /// </summary>
        public LibraryListItemWrapper SelectedLibrary
        {
            get { return _selectedLibrary; }
            // Every change re-validates, so clearing the selection shows the missing-library error.
            set
            {
                _selectedLibrary = value;

                Validate();

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// All Groups from the current library list item <see cref="ReportCreateNew.LibraryList" />
        /// </summary>
        public List<string> LibraryGroups
        {
            get { return _libraryGroups; }
            set
            {
                _libraryGroups = value; OnPropertyChanged();
            }
        }

        /// <summary>
        /// Checks if there are any MailTemplates to use.
        /// </summary>
        public bool UseMailTemplate
        {
            // True only when MailTemplates is assigned and holds at least one template. It is
            // computed on each read and raises no change notification of its own.
            get { return MailTemplates != null && MailTemplates.Any(); }
        }

        /// <summary>
        /// All MailTemplates from <see cref="ReportCreateNew.MailTemplates"/>
        /// </summary>
        public ChangeTrackingCollection<MailTemplateWrapper> MailTemplates { get; set; }

        /// <summary>
        /// The currently selected MailTemplate
        /// </summary>
        public MailTemplateWrapper SelectedMailTemplate
        {
            get { return _selectedMailTemplate; }
            set
            {
                // Assigning a template copies its Id into ReportInformation.MailTemplateId, while
                // assigning null leaves the previous MailTemplateId in place. This setter raises
                // no PropertyChanged.
                _selectedMailTemplate = value;

                if (_selectedMailTemplate != null)
                {
                    ReportInformation.MailTemplateId = _selectedMailTemplate.Id;
                }
            }
        }

        /// <summary>
        /// All DataSources from <see cref="ReportCreateNew.DataSources"/>
        /// </summary>
        public ChangeTrackingCollection<ValsanixConnectionWrapper> DataSources
        {
            get { return _dataSources; }
            set
            {
                _dataSources = value;
                OnPropertyChanged();
            }
        }

        #region Validation

        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // Only the library selection is checked. The error is attached to SelectedLibrary, a
            // property held only in the wrapper, not to a model member.
            if (SelectedLibrary == null)
            {
                yield return
                    new ValidationResult(
                    LocalizationExtentions.GetLocalizedValue<string>("ReportCreateNewWrapper_Validate_LibraryRequired"),
                    new[] { nameof(SelectedLibrary) });
            }
        }

        #endregion
    }
}
