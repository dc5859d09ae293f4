/*
 * Wraps the options model as a tree of five nested wrappers: general, library, data source, colour
 * scheme and email host options. Each one is created from the matching part of the model and
 * registered with the base as a complex child. The wrapper has no scalar properties or validation
 * of its own.
 */
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.Models.OptionModels;
using System;
using System.ComponentModel.DataAnnotations;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    public class OptionsWrapper : ModelWrapper<Options>
    {
        public OptionsWrapper(Options model) : base(model)
        {
        }

        #region Complex Properties

        public GeneralOptionsWrapper GeneralOptions { get; private set; }
        public LibraryOptionsWrapper LibraryOptions { get; private set; }
        public DataSourcesOptionsWrapper DataSourcesOptions { get; private set; }
        public ColorSchemeOptionsWrapper ColorSchemeOptions { get; private set; }
        public EmailHostOptionsWrapper EmailHostOptions { get; private set; }

        protected override void InitializeComplexProperties(Options model)
        {
            // The parts are checked and wrapped one after another, so a missing part throws only
            // after the earlier parts have been created and registered. For example, a null
            // LibraryOptions leaves GeneralOptions set and registered, and the last three
            // properties unset, when the ArgumentException is thrown.
            if (model.GeneralOptions == null)
                throw new ArgumentException("GeneralOptions cannot be null");
            GeneralOptions = new GeneralOptionsWrapper(model.GeneralOptions);
            RegisterComplex(GeneralOptions);

            if (model.LibraryOptions == null)
                throw new ArgumentException("LibraryOptions cannot be null");
            LibraryOptions = new LibraryOptionsWrapper(model.LibraryOptions);
            RegisterComplex(LibraryOptions);

            if (model.DataSourcesOptions == null)
                throw new ArgumentException("DataSourcesOptions cannot be null");
            DataSourcesOptions = new DataSourcesOptionsWrapper(model.DataSourcesOptions);
            RegisterComplex(DataSourcesOptions);

            if (model.ColorSchemeOptions == null)
                throw new ArgumentException("ColorSchemeOptions cannot be null");
            ColorSchemeOptions = new ColorSchemeOptionsWrapper(model.ColorSchemeOptions);
            RegisterComplex(ColorSchemeOptions);

            if (model.EmailHostOptions == null)
                throw new ArgumentException("EmailHostOptions cannot be null");
            EmailHostOptions = new EmailHostOptionsWrapper(model.EmailHostOptions);
            RegisterComplex(EmailHostOptions);

        }

        #endregion

    }
}
