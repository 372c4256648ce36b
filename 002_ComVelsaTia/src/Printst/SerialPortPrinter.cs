/*
 * Sends printer bytes through a serial port. InitParameter builds the SerialPort from PortName and
 * BaudRate, using 9600 when the rate is missing or not positive, with a one-second read timeout
 * and a five-second write timeout. It must run before Open, Close or any write, because the port
 * object is created there. Open only opens a closed port, so repeated calls reuse the open one.
 */
using System;
using System.Collections.Specialized;
using System.IO.Ports;
using Com.FenvoTo;

namespace Com.VelsaTia.Printst
{
    /// <summary>
    /// 串口打印机：PortName与BaudRate(默认9600)
    /// </summary>
    public class SerialPortPrinter : BasePrinterClass
    {
        private SerialPort port;

        public override PrintType GetPrinterType()
        {
            return PrintType.串口打印机;
        }

        public override void InitParameter(NameValueCollection paramJson)
        {
            base.InitParameter(paramJson);
            int baudRate;
            port = new SerialPort(paramJson["PortName"], int.TryParse(paramJson["BaudRate"], out baudRate) && baudRate > 0 ? baudRate : 9600);
            port.ReadTimeout = 1000;
            port.WriteTimeout = 5000;
        }

        public override bool Open()
        {
            try
            {
                if (!port.IsOpen) port.Open();
                return true;
            }
            catch (Exception ex)
            {
                Log.WriteLog("SerialPortPrinter Open():" + port.PortName + "\r\n" + ex.Message);
                return false;
            }
        }

        public override void Close()
        {
            if (port.IsOpen) port.Close();
        }

        protected override void Write(byte[] bytes)
        {
            port.Write(bytes, 0, bytes.Length);
        }

        public override int ReadStatus(out byte[] buffer)
        {
            buffer = new byte[256];
            int count = 0;
            try
            {
                // The first Read waits up to one second; later reads drain only bytes already
                // buffered, up to 256 in total. If the first read times out, the result is 0.
                count = port.Read(buffer, 0, buffer.Length);
                while (count < buffer.Length && port.BytesToRead > 0)
                    count += port.Read(buffer, count, buffer.Length - count);
            }
            catch (TimeoutException)
            {
            }
            return count;
        }
    }
}
