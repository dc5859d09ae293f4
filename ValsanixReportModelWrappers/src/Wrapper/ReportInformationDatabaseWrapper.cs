/*
 * Wraps a report record whose Id, Name, Description, CreatedDate and report template text are
 * tracked scalar values, each with its original value and changed flag from the base wrapper. The
 * associated report information is wrapped separately as a nested ReportInformationFileWrapper and
 * registered as a complex child. No validation rules are added, so a blank name or empty template
 * passes at this level.
 */
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.Models.ReportInformations;
using System;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    public class ReportInformationDatabaseWrapper : ModelWrapper<ReportInformationDatabase>
    {
        public ReportInformationDatabaseWrapper(ReportInformationDatabase model) : base(model)
        {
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
            get { return GetIsChanged(nameof(Id)); }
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
            get { return GetIsChanged(nameof(Name)); }
        }

        public string Description
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string DescriptionOriginalValue
        {
            get { return GetOriginalValue<string>(); }
        }

        public bool DescriptionIsChanged
        {
            get { return GetIsChanged(nameof(Description)); }
        }

        /// <summary>
        /// CreatedDate goes through the same setter as the other values, so any change to it is
        /// reported by CreatedDateIsChanged like any other edit.
        /// </summary>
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
            get { return GetIsChanged(nameof(CreatedDate)); }
        }

        /// <summary>
        /// The template is carried as a single string, and this wrapper neither parses nor checks
        /// its contents.
        /// </summary>
        public String ReportTemplateString
        {
            get { return GetValue<String>(); }
            set { SetValue(value); }
        }

        public String ReportTemplateStringOriginalValue
        {
            get { return GetOriginalValue<String>(); }
        }

        public bool ReportTemplateStringIsChanged
        {
            get { return GetIsChanged(nameof(ReportTemplateString)); }
        }

        public ReportInformationFileWrapper ReportInformation { get; private set; }

        protected override void InitializeComplexProperties(ReportInformationDatabase model)
        {
            // A missing ReportInformation is rejected with an ArgumentException. Otherwise the
            // nested wrapper is built and registered, and because of the private setter this is
            // the only place it is assigned.
            if (model.ReportInformation == null)
                throw new ArgumentException("ReportInformation cannot be null");

            ReportInformation = new ReportInformationFileWrapper(model.ReportInformation);
            RegisterComplex(ReportInformation);
        }
    }
}
