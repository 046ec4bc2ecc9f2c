/*
 * Shows the connection status and switches the shell's labels between Chinese and English in
 * response to messages on the default weak-reference messenger. Both handlers keep the last
 * connection state and language index in static fields, so either message can redraw the status
 * text correctly for the other. The window also creates its own MainViewModel as its binding
 * source.
 */
using Zenrano.Pl.Hardware;
using System.Windows;
using CommunityToolkit.Mvvm.Messaging;
using Lift.UI.Controls;
using Filter.ViewModel;
using System.Windows.Controls;
using System.Windows.Media;
using static Filter.Common;

namespace Filter
{
    /// <summary>
    /// Interaction logic for ShellView.xaml
    /// </summary>
    public partial class ShellView : Lift.UI.Controls.Window
    {
        MainViewModel mainViewModel;
        /// <summary>
        /// Shared by every ShellView instance, not just this one.
        /// </summary>
        static int langueueIndex = 0;
        static bool _isConnected = false;
        public ShellView()
        {
            InitializeComponent();

            // The messenger holds this window only weakly, so registering here does not keep it
            // alive.
            WeakReferenceMessenger.Default.Register<Common.IsConnectedMessage>(this, (s, e) =>
            {

                 // The message may arrive on any thread, and controls must be changed on the
                 // dispatcher thread.
                 Application.Current.Dispatcher.Invoke(() =>
                {
                    _isConnected = e.isEnable;
                    StatusBorder.Background = _isConnected ? Brushes.Green : Brushes.Red;
                    // Index 0 picks the Chinese text, and any other index picks the English text.
                    StatusText.Text = _isConnected ? (langueueIndex == 0 ? "断连" : "Disconnected") : (langueueIndex == 0 ? "连接" : "Connected");
                });

            });
            WeakReferenceMessenger.Default.Register<Common.LanguageSwitchMessage>(this, (s, e) =>
            {
                // This is stored before the dispatch, so connection messages that arrive later
                // already use the new language.
                langueueIndex = e.index;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Any index other than 0 or 1 leaves the labels as they are, but the stored
                    // index still changes.
                    switch (langueueIndex)
                    {
                        case 0:
                            StatusText.Text = _isConnected ? "断连" :  "连接";
                            txtCom.Text =  "COM";
                            RadioButtonTitle.Text ="转轮位置";
                            Title = "Zenrano电动滤光轮";
                            break;
                        case 1:
                            StatusText.Text = _isConnected ? "Disconnected" : "Connected";
                            txtCom.Text = "COM";
                            RadioButtonTitle.Text = "Current Position";
                            Title = "Zenrano Motorized Filter Wheel";
                            break;
                    }
                 });
 
            });


            mainViewModel = new MainViewModel();
            this.DataContext = mainViewModel;
        }
    }
}
