/*
 * Sends printer bytes over TCP to IPAddress and Port, using port 9100 when the port is missing,
 * zero or negative. Open drops any earlier connection, waits up to three seconds to connect, and
 * leaves a stream with a one-second read timeout. Write and ReadStatus use that stream and need a
 * successful Open first. Close clears both the client and the stream, so Open can be called again.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net.Sockets;
using Com.FenvoTo;

namespace Com.VelsaTia.Printst
{
    /// <summary>
    /// 网络打印机：TCP连接IPAddress，端口默认9100
    /// </summary>
    public class NetPrinter : BasePrinterClass
    {
        private TcpClient client;
        private NetworkStream stream;
        private string ipAddress;
        private int port;

        public override PrintType GetPrinterType()
        {
            return PrintType.网络打印机;
        }

        public override void InitParameter(NameValueCollection paramJson)
        {
            base.InitParameter(paramJson);
            // A missing address becomes an empty string, with surrounding whitespace trimmed.
            ipAddress = (paramJson["IPAddress"] ?? "").Trim();
            int value;
            port = int.TryParse(paramJson["Port"], out value) && value > 0 ? value : 9100;
        }

        public override bool Open()
        {
            Close();
            try
            {
                client = new TcpClient();
                // Wait returns false on timeout, and a refused connection surfaces as an exception
                // from Wait that is handled by the catch block.
                if (!client.ConnectAsync(ipAddress, port).Wait(3000))
                {
                    Close();
                    return false;
                }
                stream = client.GetStream();
                // This timeout limits how long ReadStatus waits.
                stream.ReadTimeout = 1000;
                return true;
            }
            catch (Exception ex)
            {
                Log.WriteLog("NetPrinter Open():" + ipAddress + ":" + port + "\r\n" + ex.Message);
                Close();
                return false;
            }
        }

        public override void Close()
        {
            if (client != null) client.Close();
            client = null;
            stream = null;
        }

        protected override void Write(byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// 等待回传最多1秒，无回传时返回0
        /// </summary>
        public override int ReadStatus(out byte[] buffer)
        {
            buffer = new byte[256];
            int count = 0;
            try
            {
                // The first Read blocks up to the timeout; later reads take only bytes already
                // waiting, until the 256-byte buffer is full. A timeout surfaces as IOException
                // and returns what was read so far, usually 0.
                count = stream.Read(buffer, 0, buffer.Length);
                while (count > 0 && count < buffer.Length && stream.DataAvailable)
                    count += stream.Read(buffer, count, buffer.Length - count);
            }
            catch (IOException)
            {
            }
            return count;
        }
    }
}
