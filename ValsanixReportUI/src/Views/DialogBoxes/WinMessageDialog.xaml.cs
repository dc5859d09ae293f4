/*
 * Builds a modal message box in code with one button per requested result. Each button records its
 * result and closes the window, and ShowDialog returns whichever result was recorded last.
 */
using System.Windows;
using System.Windows.Controls;
using Valsanix.Report.UI.Views.Base;

namespace Valsanix.Report.UI.Views.DialogBoxes
{
    /// <summary>
    /// A message with one button per result offered; closing without a button gives the default
    /// result.
    /// </summary>
    public partial class WinMessageDialog : Window
    {
        private MessageDialogResult _result;

        public WinMessageDialog(string title, string message, MessageDialogType messageDialogType,
            MessageDialogResult defaultResult = MessageDialogResult.Ok, params MessageDialogResult[] buttons)
        {
            InitializeComponent();
            Title = title;
            TypeText.Text = messageDialogType.ToString();
            MessageText.Text = message;
            // Closing without a button, for example from the title bar, leaves this default.
            _result = defaultResult;

            // When no buttons are passed, a single Ok button is shown.
            foreach (var buttonResult in buttons.Length == 0 ? new[] { MessageDialogResult.Ok } : buttons)
            {
                var button = new Button { Content = buttonResult.ToString(), MinWidth = 75, Margin = new Thickness(4) };
                button.Click += (sender, args) =>
                {
                    // foreach gives each iteration its own variable, so each button records its
                    // own result.
                    _result = buttonResult;
                    Close();
                };
                ButtonsPanel.Children.Add(button);
            }
        }

        public new MessageDialogResult ShowDialog()
        {
            // The base method's bool result is ignored; _result is the answer.
            base.ShowDialog();
            return _result;
        }
    }
}
