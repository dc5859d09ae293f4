/*
 * Wraps a mail recipient model so that its Id, Name and Email can be edited, with the base wrapper
 * keeping each one's original value and changed flag. It adds a delete command that is held only
 * in the wrapper. CanDelete is derived from whether that command has been assigned. Validate
 * checks the address format only when an address is present, and takes its message from the
 * localization resources by key.
 */
using Valsanix.Report.Common.Extentions;
using Valsanix.Report.Languages;
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.Models.Emails;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Windows.Input;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    public class MailRecipientWrapper : ModelWrapper<MailRecipient>, IDeletableWrapper
    {
        #region Variables

        /// <summary>
        /// Stored in the wrapper itself rather than passed through SetValue like the model-backed
        /// properties, so it has no original value or changed flag.
        /// </summary>
        private ICommand _deleteCommand;

        #endregion

        #region Constructor

        public MailRecipientWrapper(MailRecipient model) : base(model)
        {
        }

        #endregion

        #region Properties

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

        public string Email
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string EmailOriginalValue
        {
            get { return GetOriginalValue<string>(); }
        }

        public bool EmailIsChanged
        {
            get { return GetIsChanged(nameof(Email)); }
        }

        /// <summary>
        /// Command to Delete a Recipient from Database
        /// </summary>
        public ICommand DeleteCommand
        {
            get { return _deleteCommand; }
            set
            {
                _deleteCommand = value;
                OnPropertyChanged();
                // CanDelete is computed from DeleteCommand and has no setter of its own, so its
                // notification must be raised here or bound views would keep a stale enabled
                // state.
                OnPropertyChanged(nameof(CanDelete));
            }
        }

        /// <summary>
        /// Checks if the command to delete a Recipient that connects to the Database is set.
        /// </summary>
        public bool CanDelete
        {
            get { return DeleteCommand != null; }
        }

        #endregion

        #region Validation

        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // A null, empty or whitespace Email produces no error, and only a non-blank value goes
            // through IsValidEmailAddress. A failure is attached to the Email member so the
            // message shows beside that field. Because the method is an iterator, the check runs
            // only when the caller enumerates the result.
            if (!String.IsNullOrWhiteSpace(Email) && !Email.IsValidEmailAddress())
            {
                yield return
                    new ValidationResult(LocalizationExtentions.GetLocalizedValue<string>("MailRecipientWrapper_Validate_EmailInvalid"),
                        new[] {nameof(Email)});
            }
        }

        #endregion
    }
}
