// Stand-in for the Lift.UI control package, which no registry serves: only the two controls ShellView uses.
using System.Windows;
using System.Windows.Controls;

namespace Lift.UI.Controls
{
    /// <summary>
    /// A plain window.
    /// </summary>
    public class Window : System.Windows.Window
    {
    }

    /// <summary>
    /// Lays its items in a row.
    /// </summary>
    public class ButtonGroup : ItemsControl
    {
        public ButtonGroup()
        {
            var Panel = new FrameworkElementFactory(typeof(StackPanel));
            Panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            ItemsPanel = new ItemsPanelTemplate(Panel);
        }
    }
}
