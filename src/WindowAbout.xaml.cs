/*
 * Opens the About window, with its content built from XAML by InitializeComponent.
 */
using System.Windows;

namespace SSDWidget
{
    public partial class WindowAbout : Window
    {
        public WindowAbout()
        {
            InitializeComponent();
        }
    }
}
