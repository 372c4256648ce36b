/*
 * Exposes PrintServer.Instance over HTTP. Start registers a prefix and runs Listen on a background
 * thread, which hands each request to the thread pool. Answer picks a public instance method
 * declared on PrintServer by the method query value, requires the path /printremote and a bool
 * return type, reads the body as a BinaryFormatter object[] of arguments, and invokes the method.
 * The response body is True or False, and any failure is logged and answered False.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Com.FenvoTo;

namespace Com.VelsaTia
{
    /// <summary>
    /// 打印服务器端：应答 /printremote?method=方法名，请求体为BinaryFormatter序列化的参数object[]，
    /// 调用PrintServer.Instance的该方法并返回其结果True或False
    /// </summary>
    public class PrintServerListener
    {
        private readonly HttpListener listener = new HttpListener();

        /// <summary>
        /// 开始监听，prefix如 http://127.0.0.1:8080/
        /// </summary>
        public static PrintServerListener Start(string prefix)
        {
            PrintServerListener server = new PrintServerListener();
            server.listener.Prefixes.Add(prefix);
            server.listener.Start();
            // A background thread, so the listener does not keep the process alive.
            new Thread(server.Listen) { IsBackground = true }.Start();
            return server;
        }

        public void Stop()
        {
            // Closing the listener makes GetContext throw, which ends the Listen loop.
            listener.Close();
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                // The context is captured per iteration, so each work item answers its own
                // request.
                ThreadPool.QueueUserWorkItem(o => Answer(context));
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            bool result = false;
            try
            {
                // DeclaredOnly excludes inherited members such as Equals. An overloaded name makes
                // GetMethod throw AmbiguousMatchException, which is logged and answered False.
                MethodInfo method = typeof(PrintServer).GetMethod(context.Request.QueryString["method"] ?? "", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (context.Request.Url.AbsolutePath == "/printremote" && method != null && method.ReturnType == typeof(bool))
                {
                    object[] parameters = (object[])new BinaryFormatter().Deserialize(context.Request.InputStream);
                    result = (bool)method.Invoke(PrintServer.Instance, parameters);
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("PrintServerListener Answer():\r\n" + ex.ToString());
            }
            // Written even after an exception; disposing the writer closes the output stream,
            // which ends the response.
            using (StreamWriter writer = new StreamWriter(context.Response.OutputStream))
                writer.Write(result.ToString());
        }
    }
}
