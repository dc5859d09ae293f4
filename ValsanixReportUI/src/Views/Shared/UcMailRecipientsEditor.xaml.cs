using System;
using System.Windows;
using System.Windows.Controls;
using Valsanix.Report.Models.Emails;
using Valsanix.Report.ModelWrappers.Wrapper;
using Valsanix.Report.ModelWrappers.Wrapper.Base;

namespace Valsanix.Report.UI.Views.Shared
{
    /// <summary>
    /// Edits a message's recipients; its DataContext is the recipients collection. The view models
    /// have no command for this, so the addresses are added and removed here.
    /// </summary>
    public partial class UcMailRecipientsEditor : UserControl
    {
        public UcMailRecipientsEditor()
        {
            InitializeComponent();
        }

        private ChangeTrackingCollection<MailRecipientWrapper> Recipients => DataContext as ChangeTrackingCollection<MailRecipientWrapper>;

        private void OnAddClick(object sender, RoutedEventArgs e)
        {
            var email = EmailInput.Text.Trim();
            if (Recipients == null || email.Length == 0) return;

            Recipients.Add(new MailRecipientWrapper(new MailRecipient { Id = Guid.NewGuid(), Name = email, Email = email }));
            EmailInput.Clear();
        }

        private void OnDeleteClick(object sender, RoutedEventArgs e)
        {
            Recipients?.Remove((MailRecipientWrapper)((Button)sender).DataContext);
        }
    }
}
