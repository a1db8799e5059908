using System.Windows;

namespace SSDWidget
{
    public partial class App : Application
    {
    }
}
