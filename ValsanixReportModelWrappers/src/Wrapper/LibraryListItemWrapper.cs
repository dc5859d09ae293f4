/*
 * Wraps a library list item so that its Id and Name can be edited through the base ModelWrapper.
 * Each is paired with an original-value reader and a changed flag from the base change tracking.
 * No collections or complex children are wrapped.
 */
using System;
using Valsanix.Report.Models.Libraries;
using Valsanix.Report.ModelWrappers.Wrapper.Base;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    public class LibraryListItemWrapper :
            ModelWrapper<LibraryListItem>
    {
        public LibraryListItemWrapper(LibraryListItem model)
            : base(model)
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
            get { return GetIsChanged(); }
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
