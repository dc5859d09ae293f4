/*
 * Wraps GeneralOptions, tracking the last file-open directory and the selected export type as
 * scalar values and building four nested wrappers for the repository, culture, printer and report
 * style sections. Each nested model is checked for null, wrapped and registered through
 * RegisterComplex in a fixed order. The nested properties have private setters, so only this
 * initialization assigns them.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Valsanix.Report.Languages;
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.Models;
using Valsanix.Report.Models.OptionModels;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    public class GeneralOptionsWrapper : ModelWrapper<GeneralOptions>
    {
        public GeneralOptionsWrapper( GeneralOptions model) : base( model)
        {
        }


        public string FileOpenLastDirectory
        {
            get { return GetValue<string>(); }
            set { SetValue( value); }
        }

        public string FileOpenLastDirectoryOriginalValue
        {
            get { return GetOriginalValue<string>("FileOpenLastDirectory"); }
        }

        public bool FileOpenLastDirectoryIsChanged
        {
            get { return GetIsChanged("FileOpenLastDirectory"); }
        }

        /// <summary>
        /// An enum value read and written through the same untyped-name GetValue and SetValue calls
        /// as the string settings.
        /// </summary>
        public ExportType SelectedExportType
        {
            get { return GetValue<ExportType>(); }
            set { SetValue( value); }
        }

        public ExportType SelectedExportTypeOriginalValue
        {
            get { return GetOriginalValue<ExportType>("SelectedExportType"); }
        }

        public bool SelectedExportTypeIsChanged
        {
            get { return GetIsChanged("SelectedExportType"); }
        }

        public SymmertyRepositoryWrapper SymmertyRepository { get; private set; }
        public CultureInformationWrapper CultureInformation { get; private set; }
        public PrinterInformationWrapper PrinterInformation { get; private set; }
        public ReportStyleInformationWrapper ReportStyleInformation { get; private set; }

        /// <summary>
        /// Order matters on failure: the four sections are handled one after another, so a null
        /// CultureInformation throws after SymmertyRepository is already wrapped and registered,
        /// and the later two are never built.
        /// </summary>
        protected override void InitializeComplexProperties(GeneralOptions model)
        {

            if (model.SymmertyRepository == null)
            {
                throw new ArgumentException("SymmertyRepository cannot be null");
            }
            SymmertyRepository = new SymmertyRepositoryWrapper(model.SymmertyRepository);
            RegisterComplex(SymmertyRepository);
            if (model.CultureInformation == null)
            {
                throw new ArgumentException("CultureInformation cannot be null");
            }
            // The nested culture wrapper carries its own Name tracking and selection logic.
            CultureInformation = new CultureInformationWrapper(model.CultureInformation);
            RegisterComplex(CultureInformation);
            if (model.PrinterInformation == null)
            {
                throw new ArgumentException("PrinterInformation cannot be null");
            }
            PrinterInformation = new PrinterInformationWrapper(model.PrinterInformation);
            RegisterComplex(PrinterInformation);
            if (model.ReportStyleInformation == null)
            {
                throw new ArgumentException("ReportStyleInformation cannot be null");
            }
            // The last section; reaching this line means the three sections before it were present
            // and registered.
            ReportStyleInformation = new ReportStyleInformationWrapper(model.ReportStyleInformation);
            RegisterComplex(ReportStyleInformation);
        }
    }
}
