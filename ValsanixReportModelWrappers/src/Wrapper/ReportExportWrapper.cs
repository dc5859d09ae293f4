/*
 * Wraps a report export. The exported report text is a tracked model value, and the report it came
 * from is a nested ReportInformationFileWrapper registered as a complex child. A processed flag, a
 * processing flag, a message and an error flag are kept only in the wrapper. Each announces every
 * assignment through OnPropertyChanged, so a view can show the export's status.
 */
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.Models.ReportInformations;
using System;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    public class ReportExportWrapper : ModelWrapper<ReportExport>
    {
        #region Variables

        /// <summary>
        /// These status fields are not part of the model, so they have no original values or
        /// changed flags, and each setter notifies even when the new value equals the old one.
        /// </summary>
        private bool _isProccessed;
        private bool _isProccessing;
        private string _message;
        private bool _exportErrored;

        #endregion

        public ReportExportWrapper(ReportExport model) : base(model)
        {
        }

        public String ReportString
        {
            get { return GetValue<String>(); }
            set { SetValue(value); }
        }

        public String ReportStringOriginalValue
        {
            get { return GetOriginalValue<String>(); }
        }

        public bool ReportStringIsChanged
        {
            get { return GetIsChanged(nameof(ReportString)); }
        }


        public ReportInformationFileWrapper ReportInformation { get; private set; }
        protected override void InitializeComplexProperties(ReportExport model)
        {
            // A missing ReportInformation throws an ArgumentException. Otherwise the nested
            // wrapper is built and registered, and its private setter leaves this as the only
            // assignment.
            if (model.ReportInformation == null)
                throw new ArgumentException("ReportInformation cannot be null");

            ReportInformation = new ReportInformationFileWrapper(model.ReportInformation);
            RegisterComplex(ReportInformation);
        }

        /// <summary>
        /// Boolean to check if the report export has been processed
        /// </summary>
        public bool IsProccessed
        {
            get { return _isProccessed; }
            set
            {
                _isProccessed = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Boolean to check if the report export processing
        /// </summary>
        public bool IsProccessing
        {
            get { return _isProccessing; }
            set { _isProccessing = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Message of the export
        /// </summary>
        public string Message
        {
            get { return _message; }
            set { _message = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Checks if the export has errored
        /// </summary>
        public bool ExportErrored
        {
            get { return _exportErrored; }
            set { _exportErrored = value; OnPropertyChanged(); }
        }
    }
}
