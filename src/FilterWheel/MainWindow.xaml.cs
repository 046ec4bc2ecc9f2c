/*
 * Builds the window and binds it to a fresh MainViewModel of its own.
 */
using Filter.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Filter
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        MainViewModel mainViewModel;
        public MainWindow()
        {
            InitializeComponent();
            mainViewModel = new MainViewModel();
            // Bindings in the XAML resolve against this view model.
            this.DataContext = mainViewModel;
        }
    }
}
