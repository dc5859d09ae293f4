/*
 * Wraps the state of one report being printed. Whether printing is under way, whether it finished,
 * whether it failed, and a status message are all tracked scalar values with original values and
 * changed flags. The report concerned is wrapped as a nested ReportInformationFileWrapper and
 * registered with the base as a complex child. No validation rules are added here.
 */
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.Models.ReportInformations;
using System;
using System.ComponentModel.DataAnnotations;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    public class PrintingReportInformationWrapper : ModelWrapper<PrintingReportInformation>
    {
        public PrintingReportInformationWrapper(PrintingReportInformation model) : base(model)
        {
        }

        /// <summary>
        /// IsPrinting, IsPrinted and HasErrored are independent flags, and setting one does not
        /// change the others.
        /// </summary>
        public bool IsPrinting
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        public bool IsPrintingOriginalValue
        {
            get { return GetOriginalValue<bool>(); }
        }

        public bool IsPrintingIsChanged
        {
            get { return GetIsChanged(nameof(IsPrinting)); }
        }

        public bool IsPrinted
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        public bool IsPrintedOriginalValue
        {
            get { return GetOriginalValue<bool>(); }
        }

        public bool IsPrintedIsChanged
        {
            get { return GetIsChanged(nameof(IsPrinted)); }
        }

        public bool HasErrored
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        public bool HasErroredOriginalValue
        {
            get { return GetOriginalValue<bool>(); }
        }

        public bool HasErroredIsChanged
        {
            get { return GetIsChanged(nameof(HasErrored)); }
        }

        public String Message
        {
            get { return GetValue<String>(); }
            set { SetValue(value); }
        }

        public String MessageOriginalValue
        {
            get { return GetOriginalValue<String>(); }
        }

        public bool MessageIsChanged
        {
            get { return GetIsChanged(nameof(Message)); }
        }

        public ReportInformationFileWrapper ReportInformation { get; private set; }

        /// <summary>
        /// A missing ReportInformation is rejected with an ArgumentException. Otherwise the nested
        /// wrapper is built and registered, and its private setter makes this the only assignment
        /// in the class.
        /// </summary>
        protected override void InitializeComplexProperties(PrintingReportInformation model)
        {
            if (model.ReportInformation == null)
                throw new ArgumentException("ReportInformation cannot be null");

            ReportInformation = new ReportInformationFileWrapper(model.ReportInformation);
            RegisterComplex(ReportInformation);
        }
    }
}
