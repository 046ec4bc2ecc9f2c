using Zenrano.Pl.Hardware;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Threading;

namespace Filter
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }

}
