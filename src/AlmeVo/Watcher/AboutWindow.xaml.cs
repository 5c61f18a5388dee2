using System.Windows;
using System.Windows.Controls;

namespace AlmeVo.Watcher
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            // Controls declared in the XAML stay null until InitializeComponent runs.
            InitializeComponent();
        }
    }
}
