using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System.IO.Ports;
using Zenrano.Pl.Core.DeviceInterface;
using Zenrano.Pl.Hardware.Spectrometer;

namespace Filter.ViewModel
{
    /// <summary>
    /// Drives the wheel for ShellView: the ports, connecting, the position and the language.
    /// </summary>
    public class MainViewModel : ObservableObject
    {
        private readonly IFilter filter = new CANFilter();
        private string selectedPort;
        private string position;
        private int languageIndex;

        public MainViewModel()
        {
            ConnectCommand = new RelayCommand(Connect);
        }

        public string[] PortNames { get; } = SerialPort.GetPortNames();

        public string SelectedPort
        {
            get => selectedPort;
            set => SetProperty(ref selectedPort, value);
        }

        /// <summary>
        /// The wheel's angle as a string, as EqualityConverter gives it back; a new one moves the wheel.
        /// </summary>
        public string Position
        {
            get => position;
            set
            {
                if (SetProperty(ref position, value) && filter.IsEnable)
                    filter.Change(uint.Parse(value));
            }
        }

        /// <summary>
        /// 0 Chinese, 1 English.
        /// </summary>
        public int LanguageIndex
        {
            get => languageIndex;
            set
            {
                if (SetProperty(ref languageIndex, value))
                    WeakReferenceMessenger.Default.Send(new Common.LanguageSwitchMessage(value));
            }
        }

        public IRelayCommand ConnectCommand { get; }

        /// <summary>
        /// Connects to the chosen port, or disconnects when the wheel is enabled; once connected the
        /// position is read from the wheel.
        /// </summary>
        private void Connect()
        {
            if (!filter.IsEnable)
                filter.Init(SelectedPort);
            else
                filter.DisInit();
            WeakReferenceMessenger.Default.Send(new Common.IsConnectedMessage(filter.IsEnable));

            if (filter.IsEnable)
            {
                position = filter.GetCurrenFilter().ToString();
                OnPropertyChanged(nameof(Position));
            }
        }
    }
}
