namespace Zenrano.Pl.Core.DeviceInterface
{
    /// <summary>
    /// A motorized filter wheel on a serial port.
    /// </summary>
    public interface IFilter
    {
        bool IsEnable { get; }
        bool Init(string _portName);
        bool DisInit();
        bool Change(uint index, uint clock = 1);
        uint GetCurrenFilter();
    }
}
