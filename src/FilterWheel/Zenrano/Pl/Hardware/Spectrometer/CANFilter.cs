using Zenrano.Pl.Core.DeviceInterface;
using System;
using System.IO;
using System.IO.Ports;
using System.Windows;
using static System.BitConverter;
using System.Linq;
using System.Threading;

namespace Zenrano.Pl.Hardware.Spectrometer
{
    public class CANFilter : IFilter
    {
        /// <summary>
        /// Reports only whether the port is open; it says nothing about whether the wheel answers.
        /// </summary>
        public bool IsEnable => _port.IsOpen;
        private SerialPort _port = new SerialPort()
        {
            BaudRate = 115200,
            StopBits = StopBits.One,
            DataBits = 8,
            Parity = Parity.None,
            ReadTimeout = 50
        };
        /// <summary>
        /// Bytes 4 and 5 hold the target and byte 1 the direction. Change rewrites them in place,
        /// so every call shares this one buffer.
        /// </summary>
        public byte[] hexBytesSet = new byte[] { 0xA6, 0x01, 0x2C, 0x01, 0x00, 0x00, 0x00, 0x00, 0x0D, 0x0A };
        public byte[] hexBytesGet = new byte[] { 0x94, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x0D, 0x0A };
        /// <summary>
        /// Returns false if the port is already open. A new open only counts as success once the
        /// wheel answers a position query.
        /// </summary>
        public bool Init(string _portName)
        {
            try
            {
                this._port.PortName = _portName;
                if (!_port.IsOpen)
                {
                    var portNames = SerialPort.GetPortNames();
                    var isInPortNames = false;
                    foreach (var portName in portNames)
                    {
                        if (portName == _portName)
                        {
                            isInPortNames = true;
                            break;
                        }
                    }
                    if (!isInPortNames)
                    {
                        MessageBox.Show($"The current serial port {_portName} does not exist. Please confirm the connection! \r\n当前串口_{_portName}_不存在，请确认连接！", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                    _port.Open();
                    // Open succeeds on any existing port, so a real reply is needed to tell the
                    // wheel apart from another device; without one the port is closed again.
                    if (Valid())
                        return true;
                    _port.Close();
                    return false;
                }
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Init error:" + ex.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }
        public bool DisInit()
        {
            try
            {
                if (_port.IsOpen)
                {
                    this._port.Close();
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show("DisInit error:" + ex.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// verify serial port permission
        /// </summary>
        /// <returns></returns>
        private bool Valid()
        {
            // 9999 is the failure value from GetCurrenFilter, also when Send fails.
            var resut = GetCurrenFilter() != 9999;
            if (!resut)
            {
                MessageBox.Show("Verify that the hardware is connected to the serial port!\r\n校验失败，请确认硬件连接串口！", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return resut;
        }
        /// <summary>
        /// The target and current positions, in degrees. Returns 0x01 when going from current up
        /// to target is no longer than going down.
        /// </summary>
        private byte GetDirec(uint target, uint current)
        {
            try
            {
                //转 360°
                if (target == 0)
                {
                    // A target of 0 is treated as 360 so the arithmetic below matches a full turn.
                    // For example, with target=0 and current=300, delta1 is 60 and delta2 is 300,
                    // which gives 0x01.
                    target = 360;
                }
                // The unsigned wraparound cancels out for target and current up to 360. For example,
                // with target=60 and current=300, delta1 is 120 and delta2 is 240, which gives 0x01.
                uint delta1 = (target - current + 360) % 360;
                uint delta2 = (current - target + 360) % 360;

                if (delta1 <= delta2)
                {
                    return 0x01; // 顺时针
                }
                else
                {
                    return 0x00; // 逆时针
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Set filter position
        /// </summary>
        /// <param name="index">0-300</param>
        /// <param name="clock">no used</param>
        /// <returns></returns>
        public bool Change(uint index, uint clock = 1)
        {
            try
            {
                // Any other index is refused, so the wheel is not sent the last target again.
                switch (index)
                {
                    case 0:
                        this.hexBytesSet[4] = 0x00;
                        this.hexBytesSet[5] = 0x00;
                        break;
                    case 60:
                        this.hexBytesSet[4] = 0x2C;
                        this.hexBytesSet[5] = 0x01;
                        break;
                    case 120:
                        this.hexBytesSet[4] = 0xF0;
                        this.hexBytesSet[5] = 0x00;
                        break;
                    case 180:
                        this.hexBytesSet[4] = 0xB4;
                        this.hexBytesSet[5] = 0x00;
                        break;
                    case 240:
                        this.hexBytesSet[4] = 0x78;
                        this.hexBytesSet[5] = 0x00;
                        break;
                    case 300:
                        this.hexBytesSet[4] = 0x3C;
                        this.hexBytesSet[5] = 0x00;
                        break;
                    default:
                        return false;
                };
                //确定方向
                var filterCurrent = GetCurrenFilter();
                hexBytesSet[1] = GetDirec(index, filterCurrent);
                //写入
                if (!this.Send(this.hexBytesSet))
                {
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// 实际位置在电机位置上的反方向
        /// </summary>
        /// <param name="motorPos"></param>
        /// <returns></returns>
        private uint GetRealPos(uint motorPos)
        {
            // The reported angle is the mirror of the motor angle. For example, 60 becomes 300,
            // and 0 becomes 0 instead of 360.
            var ret = 360 - motorPos;
            if (ret == 360)
            {
                ret = 0;
            }
            return ret;
        }
        /// <summary>
        /// 发送命令字
        /// </summary>
        /// <param name="hexBytes"></param>
        /// <returns></returns>
        private bool Send(byte[] hexBytes)
        {
            try
            {
                if (_port.IsOpen)
                {
                    this._port.Write(hexBytes, 0, hexBytes.Length);
                    // Gives the device time to reply before the caller reads BytesToRead. Without
                    // this pause, GetCurrenFilter would usually see an empty buffer.
                    Thread.Sleep(100);
                    return true;
                }
                else
                {
                    MessageBox.Show("Serial port disconnected!\r\n串口未连接！", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Send Error:" + ex.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }
        /// <summary>
        /// Get the current filter wheel position
        /// </summary>
        /// <returns></returns>
        public uint GetCurrenFilter()
        {
            // Stays 0 when the port is closed; a failed send gives the 9999 failure value.
            uint endResult = 0;
            try
            {
                if (_port.IsOpen)
                {
                    if (!this.Send(hexBytesGet))
                    {
                        return 9999;
                    }
                    int len = 0;
                    byte[] buffer = new byte[0];
                    if (_port.IsOpen)
                    {
                        len = _port.BytesToRead;
                        buffer = new byte[len];
                        // Reads only what has already arrived. A partial reply is not waited for.
                        _port.Read(buffer, 0, len);
                    }
                    if (buffer.Length == 0)
                    {
                        return 9999;
                    }
                    // Bytes 4 to 7 are read in machine byte order. A reply shorter than 8 bytes
                    // throws and ends up as 9999 with a message box.
                    var motorPos = ToUInt32(buffer.Skip(4).Take(4).ToArray(), 0);
                    endResult = GetRealPos(TranResult(motorPos));
                }
                return endResult;
            }
            catch (TimeoutException)
            {
                return 9999;
            }
            catch (Exception ex)
            {
                MessageBox.Show("GetCurrenFilter Error:" + ex.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return 9999;
            }
        }
        private uint TranResult(uint tran)
        {
            if (tran > 360)
            {
                // Values above 360 are taken as thousandths of a degree. For example, 60000
                // becomes 60.
                return (uint)Math.Round((double)tran / 1000);
            }
            return tran;
        }
    }
}
