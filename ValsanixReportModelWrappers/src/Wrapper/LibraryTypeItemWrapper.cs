/*
 * Wraps a library type item whose only property is Name. Name is read and written through the base
 * ModelWrapper and paired with its original value and changed flag from the base change tracking.
 */
using Valsanix.Report.Models.Libraries;
using Valsanix.Report.ModelWrappers.Wrapper.Base;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    public class LibraryTypeItemWrapper :
            ModelWrapper<LibraryTypeItem>
    {
        public LibraryTypeItemWrapper(LibraryTypeItem model)
            : base(model)
        {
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
            get { return GetIsChanged(); }
        }

    }
}
