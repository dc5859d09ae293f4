/*
 * Backs the report edit screen with state held only in the wrapper: library groups, data sources,
 * mail templates and the selected template. It also holds a ReportInformationFileWrapper that has
 * a public setter and is not created from the model in this class. Choosing a mail template writes
 * its Id into that report information. Unlike the create-new wrapper, it adds no validation rules.
 */
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.Models.ReportInformations;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    public class ReportEditWrapper : ModelWrapper<ReportEdit>
    {
        #region Variables

        private ChangeTrackingCollection<ValsanixConnectionWrapper> _dataSources;
        private List<string> _libraryGroups;
        private MailTemplateWrapper _selectedMailTemplate;

        #endregion

        #region Constructor

        public ReportEditWrapper(ReportEdit model) : base(model)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// All Groups from the current library list item <see cref="ReportEdit.LibraryList" />
        /// </summary>
        public List<string> LibraryGroups
        {
            get { return _libraryGroups; }
            set { _libraryGroups = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// All report information
        /// </summary>
        public ReportInformationFileWrapper ReportInformation { get; set; }

        /// <summary>
        /// Checks if there are any MailTemplates to use.
        /// </summary>
        public bool UseMailTemplate
        {
            // Derived on each read: false when MailTemplates is null or empty, true otherwise.
            get { return MailTemplates != null && MailTemplates.Any(); }
        }

        /// <summary>
        /// All MailTemplates from <see cref="ReportEdit.MailTemplates"/>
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
                // ReportInformation must already be assigned before a non-null template is
                // selected, because its MailTemplateId is written directly. Selecting null leaves
                // the stored Id unchanged.
                _selectedMailTemplate = value;

                if (_selectedMailTemplate != null)
                {
                    ReportInformation.MailTemplateId = _selectedMailTemplate.Id;
                }
            }
        }

        /// <summary>
        /// All DataSources from <see cref="ReportEdit.DataSources"/>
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

        #endregion

        #region Validation

        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // An empty iterator, so the wrapper yields no validation errors whatever is selected.
            yield break;
        }

        #endregion
    }
}
