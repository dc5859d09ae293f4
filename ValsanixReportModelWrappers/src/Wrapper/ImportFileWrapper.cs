/*
 * Wraps an ImportFile with a tracked report path, a list of library file wrappers and a selected
 * library, and validates them before import. ReportPath goes through the ModelWrapper base, while
 * LibraryFiles and SelectLibraryFile are plain members with no original value or changed flag.
 * Validate checks the path and the selection and returns localized messages bound to the property
 * names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using Valsanix.Report.Languages;
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.Models.ImportModels;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    public class ImportFileWrapper : ModelWrapper<ImportFile>
    {
        public ImportFileWrapper( ImportFile model) : base( model)
        {
        }


        public string ReportPath
        {
            get { return GetValue<string>(); }
            set { SetValue( value); }
        }

        public string ReportPathOriginalValue
        {
            get { return GetOriginalValue<string>("ReportPath"); }
        }

        public bool ReportPathIsChanged
        {
            get { return GetIsChanged("ReportPath"); }
        }
        /// <summary>
        /// A plain List with a public setter, so adding or removing items raises no notification.
        /// </summary>
        public List<LibraryFileWrapper> LibraryFiles { get; set; }
        private LibraryFileWrapper _selectLibraryFile;
        public LibraryFileWrapper SelectLibraryFile
        {
            get { return _selectLibraryFile; }
            set
            {
                _selectLibraryFile = value;
                OnPropertyChanged("SelectLibraryFile");
            }
        }

        /// <summary>
        /// Written as an iterator, so File.Exists runs again each time the results are enumerated.
        /// </summary>
        public override IEnumerable<ValidationResult> Validate( ValidationContext validationContext)
        {
            // Only a non-blank path reaches the File.Exists check, so a path of spaces yields just
            // the required message and never the missing-file one.
            if (String.IsNullOrWhiteSpace(ReportPath))
            {
                yield return new ValidationResult("ImportFileWrapper_Validate_ReportPathRequired".GetLocalizedValue<string>(), new[] { "ReportPath" });
            }
            else if (!File.Exists(ReportPath))
            {
                yield return new ValidationResult("ImportFileWrapper_Validate_ReportFileNotExists".GetLocalizedValue<string>(), new[] { "ReportPath" });
            }
            // Checked apart from the path, so a blank path with no library selected yields two
            // results in one pass.
            if (SelectLibraryFile == null)
            {
                yield return new ValidationResult("ImportFileWrapper_Validate_SelectedLibraryRequired".GetLocalizedValue<string>(), new[] { "SelectLibraryFile" });
            }
        }
    }
}
