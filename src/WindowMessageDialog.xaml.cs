using System.Windows;

namespace SSDWidget
{
    // The message and OK (DialogResult true); a question also has Cancel (DialogResult false).
    public partial class WindowMessageDialog : Window
    {
        public WindowMessageDialog(string message, bool isQuestion)
        {
            InitializeComponent();
            textBlock_Message.Text = message;
            if (isQuestion)
                btn_Cancel.Visibility = Visibility.Visible;
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
