/*
 * User control with a bindable Text dependency property. The constructor makes the control its own
 * DataContext, so bindings in its XAML resolve to Text.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valsanix.Report.UI.Controls
{
    public partial class UcWinTitle : UserControl
    {
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(nameof(Text), typeof(string), typeof(UcWinTitle));

        public UcWinTitle()
        {
            InitializeComponent();
            DataContext = this;
        }
    }
}
