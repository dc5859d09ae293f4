/*
 * Wraps LibraryCreate and turns its required Library model into a nested LibraryFileWrapper
 * registered with the ModelWrapper base.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Valsanix.Report.Languages;
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.Models.Libraries;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    public class LibraryCreateWrapper : ModelWrapper<LibraryCreate>
    {
        public LibraryCreateWrapper( LibraryCreate model) : base( model)
        {
        }

        public LibraryFileWrapper Library { get; private set; }

        protected override void InitializeComplexProperties(LibraryCreate model)
        {

            // A missing Library stops construction with ArgumentException before any wrapper is
            // created.
            if (model.Library == null)
            {
                throw new ArgumentException("Library cannot be null");
            }
            Library = new LibraryFileWrapper(model.Library);
            RegisterComplex(Library);
        }
    }
}
