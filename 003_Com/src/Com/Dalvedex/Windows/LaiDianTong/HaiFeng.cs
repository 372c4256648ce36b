/*
 * Starts an external caller-ID program from the working directory, watches the text file it writes
 * there, and passes the number from each new last line to LaiDianTongCommon.getLaiDianTongPhone.
 * loadLaiDianTongData is the entry point: when no process with the configured name is running, it
 * empties the data and backup files and starts the program, and in every case it sets up the
 * watcher. Each change event copies the data file to the backup under objLock and reads the copy.
 * closeProcesses ends the program by killing processes with that name.
 */
using System;
using System.IO;
using Com.FenvoTo;
using System.Windows.Forms;
using System.Diagnostics;

namespace Com.Dalvedex.Windows.LaiDianTong
{
    /// <summary>
    /// 海风客户端来电通服务
    /// </summary>
    public class HaiFeng
    {
        /// <summary>
        /// 文件路径
        /// </summary>
        public static string filePath = Environment.CurrentDirectory + Path.DirectorySeparatorChar;
        //文件名称
        public static string fileName = "CID.txt";
        //备份文件名称
        public static string fileNameBak = "CIDBAK.txt";
        //来店通进程名称
        public static string laiDianTongShiFu = "Genius";
        //文件锁住对象
        private static object objLock = new object();
        //文件监控对象,保存在字段中以免被回收
        private static FileSystemWatcher watcher;
        //最后处理的来电行
        private static string lastLine;
        /// <summary>
        /// 检查应用程序是否已经启动
        /// </summary>
        /// <param name="appName">应用程序名称</param>
        /// <returns>True if already running ,otherwise False</returns>
        public static bool AppRunAlready(string appName)
        {
            // GetProcessesByName matches the name without the ".exe" extension, so
            // laiDianTongShiFu holds the bare process name.
            Process[] localByNameProcesses = Process.GetProcessesByName(appName);
            return localByNameProcesses.Length != 0;
        }

        /// <summary>
        /// 清空文件内容
        /// </summary>
        public static void ClearEmptyFile()
        {
            try
            {
                if (File.Exists(filePath + fileName))
                {
                    File.WriteAllText(filePath + fileName, string.Empty);
                }
                else
                {
                    // CreateText returns an open writer, and closing it at once leaves an empty
                    // file with no handle held.
                    File.CreateText(filePath + fileName).Close();
                }
                //清空备份文件
                if (File.Exists(filePath + fileNameBak))
                    File.WriteAllText(filePath + fileNameBak, string.Empty);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// 关闭进程
        /// </summary>
        public static void closeProcesses()
        {
            try
            {
                Process[] processes = Process.GetProcesses();
                foreach (Process process in processes)
                {
                    // The comparison is exact and case-sensitive. Because the try wraps the whole
                    // loop, an exception from one Kill leaves any later matching processes
                    // running.
                    if (laiDianTongShiFu == process.ProcessName)
                        process.Kill();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// 加载来电通数据
        /// </summary>
        public static void loadLaiDianTongData()
        {
            try
            {

                //检测来电通是否已经打开,如果没有打开则启动
                if (!AppRunAlready(laiDianTongShiFu))
                {
                    ClearEmptyFile();
                    // Clearing the files first means the first change event sees only lines
                    // written by this run of the program.
                    Process.Start(HaiFeng.filePath + laiDianTongShiFu + ".exe");

                    //创建文件监控对象
                }
                // A watcher is created even when the program was already running. filePath is the
                // working directory read when the class was initialised, so a later change of
                // directory does not move the watched folder.
                watcher = new FileSystemWatcher();
                //设置监控目录
                watcher.Path = HaiFeng.filePath;
                watcher.Changed += new FileSystemEventHandler(watcherChanged);
                watcher.Filter = HaiFeng.fileName;
                //手动开始监控
                watcher.EnableRaisingEvents = true;
            }
            catch (Exception ex)
            {
                Log.WriteLog("来电通运行失败," + ex.Message);
            }
        }

        /// <summary>
        /// 监视文件内容变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void watcherChanged(object sender, FileSystemEventArgs e)
        {
            // Watcher events arrive on pool threads, and the lock makes them run one at a time.
            // The one-second sleep inside the lock also delays every event queued behind it.
            lock (objLock)
            {
                try
                {
                    //延缓1秒防止文件被占用无法复制
                    System.Threading.Thread.Sleep(1000);

                    //备份文件
                    File.Copy(filePath + fileName, filePath + fileNameBak, true);

                    // The lines are read from the backup copy, not from the data file the external
                    // program writes to.
                    String[] lines = File.ReadAllLines(filePath + fileNameBak);

                    // One write can raise several events; a last line already handled is skipped.
                    if (lines.Length > 0 && lines[lines.Length - 1] != lastLine)
                    {
                        lastLine = lines[lines.Length - 1];
                        // The number is the second comma-separated field, trimmed, so a line "x,
                        // 13812345678" gives "13812345678". A line without a comma throws here and
                        // is only logged by the catch below, and since lastLine is already set,
                        // that line is not tried again.
                        string number = lines[lines.Length - 1].Split(',')[1].ToString().Trim();
                        LaiDianTongCommon.getLaiDianTongPhone(number);
                    }
                }
                catch (Exception ex)
                {
                    Log.WriteLog("文件改变事件异常," + ex.Message);
                }
            }
        }
    }
}
