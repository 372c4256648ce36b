/*
 * Sends print jobs to a remote print server over HTTP and falls back to local printing. Print runs
 * on a thread-pool thread and posts the job, with a fresh mark, to the server's ReceiveToPrint
 * method. If three attempts fail, it calls Printer.PrintNow locally. ReceiveToPrint prints through
 * Printer.PrintNow and uses the mark to drop repeats of the same job.
 */
using Com.FenvoTo;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
namespace Com.VelsaTia
{
    public class PrintServer
    {
        public void Print(string printID,dynamic printContents, string buDaUID="")
        {
            // Returns immediately; the caller gets no result or exception from either the remote
            // or the local print.
            ThreadPool.QueueUserWorkItem(new WaitCallback(o =>
            {
                // The mark is a 32-character GUID, a dash and a yyyyMMddHHmmss timestamp, and it
                // is new for each call so the receiver can recognise a resent job.
                if (!PrintServerSync("ReceiveToPrint", new object[]{printID,printContents,Guid.NewGuid().ToString("N")+"-"+DateTime.Now.ToString("yyyyMMddHHmmss")
                ,buDaUID }))
                {
                    Printer.PrintNow(printID, printContents, buDaUID);
                }
            }));
        }

        /// <summary>
        /// Tries up to three times. An attempt succeeds only when the response body parses as a
        /// boolean true through bool.TryParse, so "True" or "true". Exceptions are logged and count
        /// as failed attempts.
        /// </summary>
        private bool PrintServerSync(string method, object[] parameters)
        {
            int MAX_TRY_PRINT = 3;
            int time_print = 1;
            bool isPrintSucc = false;
            string queueip= Settings.GetLocalSettings<string>("serveraddr", "");
            while (time_print <= MAX_TRY_PRINT)
            {


                try
                {
                    HttpWebRequest webrequest = (HttpWebRequest)WebRequest.Create("http://" + queueip + "/printremote?method=" + method);

                    if (!object.Equals(parameters, null))
                    {
                        webrequest.Method = "POST";
                        webrequest.Timeout = 20000;
                        Stream RequestStream = webrequest.GetRequestStream();



                        // The whole parameter array, dynamic contents included, goes through
                        // BinaryFormatter, so every value in it must be serializable.
                        BinaryFormatter formatter = new BinaryFormatter();
                        formatter.Serialize(RequestStream, parameters);
                        RequestStream.Close();
                    }
                    System.Net.WebResponse webresponse = webrequest.GetResponse();

                    Stream st = webresponse.GetResponseStream();

                    StreamReader sr = new StreamReader(st);

                    string str = sr.ReadToEnd();

                    sr.Close();
                    bool.TryParse(str, out isPrintSucc);
                }
                catch (Exception ex)
                {
                    Log.WriteLog("PrintServer PrintServerSync():\r\n" + ex.ToString());
                }


                if (!isPrintSucc) time_print++;
                else return isPrintSucc;
            }
            if (time_print >= MAX_TRY_PRINT && !isPrintSucc)
                Log.WriteLog("PrintServer PrintServerSync():尝试连接打印服务器3次,仍然打印不成功");

            return isPrintSucc;
        }
        private ConcurrentQueue<string> printMarks = new ConcurrentQueue<string>();
        public static PrintServer Instance = new PrintServer();
        public bool ReceiveToPrint(string printID, dynamic printContents, string printMark, string buDaUID = "")
        {
            // A mark already held returns true without printing again; Contains scans the whole
            // queue.
            if (printMarks.Contains(printMark)) return true;
            // Once more than 200 marks are held, the 50 oldest are dropped: 201 entries become 151
            // before the new mark is added.
            if (printMarks.Count > 200) for (int i = 0; i < 50; i++) printMarks.TryDequeue(out _);
            printMarks.Enqueue(printMark);
            return Printer.PrintNow(printID, printContents,buDaUID);
        }
    }


}
