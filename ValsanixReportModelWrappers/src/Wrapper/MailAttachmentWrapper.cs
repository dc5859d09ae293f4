/*
 * Wraps a mail attachment's Id, Name, Path and Size for editing with change tracking. It
 * implements IDeletableWrapper through a settable DeleteCommand, from which CanDelete is derived,
 * and Validate never reports errors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Windows.Input;
using Valsanix.Report.Models.Emails;
using Valsanix.Report.ModelWrappers.Wrapper.Base;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    public class MailAttachmentWrapper :
            ModelWrapper<MailAttachment>, IDeletableWrapper
    {
        public MailAttachmentWrapper(MailAttachment model)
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
        public string Path
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string PathOriginalValue
        {
            get { return GetOriginalValue<string>(); }
        }

        public bool PathIsChanged
        {
            get { return GetIsChanged(); }
        }
        public long Size
        {
            get { return GetValue<long>(); }
            set { SetValue(value); }
        }

        public long SizeOriginalValue
        {
            get { return GetOriginalValue<long>(); }
        }

        public bool SizeIsChanged
        {
            get { return GetIsChanged(); }
        }

        #region Commands

        /// <summary>
        /// Held in a plain field rather than going through SetValue, so assigning a command does
        /// not count as a change to the attachment model.
        /// </summary>
        private ICommand _deleteCommand;

        public ICommand DeleteCommand
        {
            get { return _deleteCommand; }
            set
            {
                // CanDelete is announced alongside DeleteCommand because it is computed from it
                // and has no setter of its own to raise the notification.
                _deleteCommand = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(CanDelete));
            }
        }

        /// <summary>
        /// True once any command is assigned, whether or not that command can currently execute.
        /// Setting DeleteCommand back to null makes it false again.
        /// </summary>
        public bool CanDelete => DeleteCommand != null;

        #endregion
        /// <summary>
        /// Returns an empty sequence, so attachments never add validation errors.
        /// </summary>
        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            yield break;
        }
    }
}
