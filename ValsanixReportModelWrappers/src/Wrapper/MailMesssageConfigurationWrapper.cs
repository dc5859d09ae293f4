/*
 * Exposes the two settings of a mail message configuration model, whether the body is HTML and the
 * name of the text encoding, through the base wrapper's value accessors. Each setting is paired
 * with its original value and a changed flag, so a view can bind to it and follow edits.
 */
using Valsanix.Report.ModelWrappers.Wrapper.Base;
using Valsanix.Report.Models.Emails;
using System;

namespace Valsanix.Report.ModelWrappers.Wrapper
{
    public class MailMesssageConfigurationWrapper : ModelWrapper<MailMesssageConfiguration>
    {
        public MailMesssageConfigurationWrapper(MailMesssageConfiguration model) : base(model)
        {
        }

        public bool HtmlBody
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        public bool HtmlBodyOriginalValue
        {
            get { return GetOriginalValue<bool>(); }
        }

        public bool HtmlBodyIsChanged
        {
            get { return GetIsChanged(nameof(HtmlBody)); }
        }

        public String EncodingName
        {
            get { return GetValue<String>(); }
            set { SetValue(value); }
        }

        public String EncodingNameOriginalValue
        {
            get { return GetOriginalValue<String>(); }
        }

        public bool EncodingNameIsChanged
        {
            // nameof yields the string "EncodingName", so the key passed to GetIsChanged follows
            // the property if it is renamed.
            get { return GetIsChanged(nameof(EncodingName)); }
        }
    }
}
