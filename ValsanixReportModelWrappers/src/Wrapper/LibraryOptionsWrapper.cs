/*
 * Wraps the library options model. The library folder location is a tracked scalar, and each
 * library file in the model becomes a LibraryFileWrapper inside a change-tracking collection
 * registered with the base class.
 */
using System;
using Valsanix.Report.Models.OptionModels;
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using System.Linq;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    public class LibraryOptionsWrapper : ModelWrapper<LibraryOptions>
    {
        public LibraryOptionsWrapper(LibraryOptions model) : base(model)
        {
        }

        public string LibraryFolderLocation
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string LibraryFolderLocationOriginalValue
        {
            get { return GetOriginalValue<string>(); }
        }

        public bool LibraryFolderLocationIsChanged
        {
            get { return GetIsChanged(); }
        }


        public ChangeTrackingCollection<LibraryFileWrapper> Libraries { get; private set; }
        /// <summary>
        /// Throws ArgumentException when the model's Libraries list is null. Otherwise every model
        /// entry gets its own wrapper, and the collection is registered alongside the model list it
        /// mirrors.
        /// </summary>
        protected override void InitializeCollectionProperties(LibraryOptions model)
        {
            if (model.Libraries == null)
                throw new ArgumentException("Libraries cannot be null");

            Libraries = new
                ChangeTrackingCollection
                    <LibraryFileWrapper>(
                        model.Libraries.Select(
                            e => new LibraryFileWrapper(e)));
            RegisterCollection(Libraries, model.Libraries);
        }
    }
}
