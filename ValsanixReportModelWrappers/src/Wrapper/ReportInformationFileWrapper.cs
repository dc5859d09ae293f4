/*
 * Wraps a ReportInformationFile model for editing. Scalar properties go through the base class's
 * GetValue and SetValue, each with OriginalValue and IsChanged companions. The model's connection
 * list is wrapped as a ChangeTrackingCollection of ValsanixConnectionWrapper in
 * InitializeCollectionProperties. Validate yields localized errors for required and overlong
 * fields and, once Id is set, checks that the report file exists. IsSelected is view state kept on
 * the wrapper, and Filter gives IFilterGroup a lowercase text of name and description.
 */
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.Models.Connections;
using Valsanix.Report.Models.ReportInformations;
using Valsanix.Report.Languages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.ComponentModel.DataAnnotations;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    /// <summary>
    /// Converts a model to a model wrapper.
    /// </summary>
    public class ReportInformationFileWrapper : ModelWrapper<ReportInformationFile>
        , IFilterGroup
    {
        /// <summary>
        /// Selection lives in a plain field rather than going through SetValue, so it is never
        /// written through to the ReportInformationFile model.
        /// </summary>
        bool _isSelected;

        /// <summary>
        /// Converts a entity to a model wrapper.
        /// </summary>
        /// <param name="model">
        /// The entity that will be converted to a model wrapper.
        /// </param>
        public ReportInformationFileWrapper(ReportInformationFile model)
            : base(model)
        {
        }
        #region Properties
        /// <summary>
        /// Each scalar property follows one pattern: get and set delegate to the base class,
        /// OriginalValue calls GetOriginalValue for the same type, and IsChanged passes the
        /// property's own name as a literal string, which has to be kept in step if the property is
        /// renamed.
        /// </summary>
        public Guid Id
        {
            get { return GetValue<Guid>(); }
            set { SetValue(value); }
        }

        public Guid IdOriginalValue { get { return GetOriginalValue<Guid>(); } }

        public bool IdIsChanged { get { return GetIsChanged("Id"); } }
        public Guid LibraryId
        {
            get { return GetValue<Guid>(); }
            set { SetValue(value); }
        }

        public Guid LibraryIdOriginalValue { get { return GetOriginalValue<Guid>(); } }

        public bool LibraryIdIsChanged { get { return GetIsChanged("LibraryId"); } }
        public Guid MailTemplateId
        {
            get { return GetValue<Guid>(); }
            set { SetValue(value); }
        }

        public Guid MailTemplateIdOriginalValue { get { return GetOriginalValue<Guid>(); } }

        public bool MailTemplateIdIsChanged { get { return GetIsChanged("MailTemplateId"); } }
        public string Name
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string NameOriginalValue { get { return GetOriginalValue<string>(); } }

        public bool NameIsChanged { get { return GetIsChanged("Name"); } }
        public string Description
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string DescriptionOriginalValue { get { return GetOriginalValue<string>(); } }

        public bool DescriptionIsChanged { get { return GetIsChanged("Description"); } }
        public DateTime CreatedDate
        {
            get { return GetValue<DateTime>(); }
            set { SetValue(value); }
        }

        public DateTime CreatedDateOriginalValue { get { return GetOriginalValue<DateTime>(); } }

        public bool CreatedDateIsChanged { get { return GetIsChanged("CreatedDate"); } }
        public DateTime? LastAccesseDate
        {
            get { return GetValue<DateTime?>(); }
            set { SetValue(value); }
        }

        public DateTime? LastAccesseDateOriginalValue { get { return GetOriginalValue<DateTime?>(); } }

        public bool LastAccesseDateIsChanged { get { return GetIsChanged("LastAccesseDate"); } }
        public string GroupName
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string GroupNameOriginalValue { get { return GetOriginalValue<string>(); } }

        public bool GroupNameIsChanged { get { return GetIsChanged("GroupName"); } }
        public string SavePath
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string SavePathOriginalValue { get { return GetOriginalValue<string>(); } }

        public bool SavePathIsChanged { get { return GetIsChanged("SavePath"); } }
        #endregion
        #region Collection Properties
        /// <summary>
        /// Assigned only in InitializeCollectionProperties; callers change the collection's
        /// contents, not the collection itself.
        /// </summary>
        public ChangeTrackingCollection<ValsanixConnectionWrapper> ValsanixConnections { get; private set; }
        #endregion
        /// <summary>
        /// Initializes the collection properties.
        /// </summary>
        /// <param name="model">
        /// The entity that will be converted to a model wrapper.
        /// </param>
        protected override void InitializeCollectionProperties(ReportInformationFile model)
        {
            // A null list is rejected rather than treated as empty, so the model must carry at
            // least an empty list before it is wrapped.
            if (model.ValsanixConnections == null)
                throw new ArgumentException("ValsanixConnections cannot be null");

            // Each model connection gets its own ValsanixConnectionWrapper, in the model list's
            // order; an empty list yields an empty collection.
            ValsanixConnections = new ChangeTrackingCollection<ValsanixConnectionWrapper>(
                model.ValsanixConnections.Select(e => new ValsanixConnectionWrapper(e)));
            // Pairs the wrapper collection with the model's list through the base class, so this
            // must run after the collection above is built.
            RegisterCollection(ValsanixConnections, model.ValsanixConnections);
        }
        #region UI
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }
        #endregion
        #region IValidatableTrackingObject
        /// <summary>
        /// Validate properties.
        /// </summary>
        /// <param name="validationContext"></param>
        /// <returns></returns>
        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // Results are produced lazily as the caller enumerates. A null, empty or whitespace
            // Name yields only NameRequired, because the length check below skips blank names.
            if (string.IsNullOrWhiteSpace(this.Name))
                yield return new ValidationResult(LocalizationExtentions.GetLocalizedValue<string>("ReportInformationFileWrapper_Validate_NameRequired"),
                    new[] { "Name" });

            // Length counts the raw string, whitespace included: a 51-character name yields
            // NameCharLimit, a 50-character one passes.
            if (!string.IsNullOrWhiteSpace(this.Name) && this.Name.Length > 50)
                yield return new ValidationResult(LocalizationExtentions.GetLocalizedValue<string>("ReportInformationFileWrapper_Validate_NameCharLimit"),
                    new[] { "Name" });

            // Description is optional; only text over 500 characters is reported, and GroupName
            // below follows the same rule with a limit of 30.
            if (!string.IsNullOrWhiteSpace(this.Description) && this.Description.Length > 500)
                yield return new ValidationResult(LocalizationExtentions.GetLocalizedValue<string>("ReportInformationFileWrapper_Validate_DescriptionCharLimit"),
                    new[] { "Description" });

            if (!string.IsNullOrWhiteSpace(this.GroupName) && this.GroupName.Length > 30)
                yield return new ValidationResult(LocalizationExtentions.GetLocalizedValue<string>("ReportInformationFileWrapper_Validate_GroupNameCharLimit"),
                    new[] { "GroupName" });

            //Check if the report file exists.
            if (this.Id != Guid.Empty)
            {
                // Both SavePath checks run only when Id is not Guid.Empty; a wrapper whose Id is
                // still empty skips them.
                if (string.IsNullOrWhiteSpace(this.SavePath))
                    yield return new ValidationResult(LocalizationExtentions.GetLocalizedValue<string>("ReportInformationFileWrapper_Validate_SavePathRequired"),
                        new[] { "SavePath" });

                // File.Exists hits the file system on every validation pass, returns false instead
                // of throwing for a path it cannot check, and resolves a relative path against the
                // current directory; each of these cases reports ReportFileMissing.
                if (!string.IsNullOrWhiteSpace(this.SavePath) && !File.Exists(this.SavePath))
                    yield return new ValidationResult(LocalizationExtentions.GetLocalizedValue<string>("ReportInformationFileWrapper_Validate_ReportFileMissing"),
                        new[] { "SavePath" });
            }

        }
        #endregion

        public string Filter()
        {
            // Joins Name and Description with a space and lowercases with the current culture; a
            // null part formats as empty, so Name "Sales" with a null Description gives "sales "
            // with a trailing space.
            return string.Format("{0} {1}", Name, Description).ToLower();
        }


    }
}
