/*
 * Writes log text to daily files under a log folder at the application root, either in that folder
 * or in a named subfolder, and deletes files older than a month. WriteLog with a folder name
 * writes a block framed by separator lines with a timestamp, while WriteLine writes the content as
 * a bare line. Both serialize on SequenceLockLog. The source-tagged WriteLog builds a record and
 * puts it in a shared queue, then schedules a thread-pool worker. The isWriting flag lets one
 * BeginWrite drain at a time, passing each record's content to WriteLine in the Operation
 * subfolder.
 */
using System;
using System.IO;
using System.Collections.Concurrent;
using System.Threading;

namespace Com.FenvoTo
{
    /// <summary>
    /// 日志类.
    ///</summary>
    public class Log
    {
        /// <summary>
        /// Shared between callers of the source-tagged WriteLog and the thread-pool drain; records
        /// wait here until BeginWrite writes them.
        /// </summary>
        private static ConcurrentQueue<Com.Dalvedex.Data.SysLocalLog> logQueue = new ConcurrentQueue<Com.Dalvedex.Data.SysLocalLog>();
        /// <summary>
        /// True while a drain runs; checked and set under a lock on logQueue so that extra workers
        /// return instead of draining at the same time.
        /// </summary>
        private static bool isWriting = false;
        //定义一个锁定对象，当多个线程同时写一个日志的时候，为了防止冲突，线程进入同步写入模式，通过此对象锁定实现
        private static readonly object SequenceLockLog = new object();
        /// <summary>
        /// 写入日志
        /// </summary>
        /// <param name="content">日志内容信息</param>
        public static void WriteLog(string content)
        {
            // An empty folder name puts the entry directly in the log folder, not in a subfolder.
            WriteLog("", content);
        }
        public static void WriteLog( string folderName, string content)
        {
            // WriteLine takes the same lock, so within one process framed blocks and bare lines
            // never interleave.
            lock (SequenceLockLog)
            {
                try
                {
                    string strFileDir = Settings.ApplicationRootPath + "log" + System.IO.Path.DirectorySeparatorChar;
                    if (!string.IsNullOrEmpty(folderName))
                        strFileDir = strFileDir + folderName + System.IO.Path.DirectorySeparatorChar;
                    // One file per day, named by the current year, month and day as eight digits
                    // plus .txt.
                    FileInfo file = new FileInfo(strFileDir + DateTime.Now.ToString("yyyyMMdd") + ".txt");
                    if (!Directory.Exists(file.DirectoryName)) Directory.CreateDirectory(file.DirectoryName);
                    // OpenOrCreate creates the day's file on the first write, and ReadWrite
                    // sharing lets other handles keep it open.
                    using (System.IO.FileStream fs = new System.IO.FileStream(file.FullName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        System.IO.StreamWriter sw = new System.IO.StreamWriter(fs);
                        // OpenOrCreate starts at position 0, so without this seek new text would
                        // overwrite the start of an existing file.
                        sw.BaseStream.Seek(0, System.IO.SeekOrigin.End);
                        sw.WriteLine("=====================================");
                        sw.Write("添加日期为:" + DateTime.Now.ToString() + "\r\n");
                        sw.Write("日志内容为:" + content + "\r\n");
                        sw.WriteLine("=====================================");
                        sw.Flush();
                        sw.Close();
                    }
                }
                catch (Exception ex)
                {
                    string strLogError = ex.ToString();
                }
            }
        }
        /// <summary>
        /// (递归)删除Log中,一个月以前的日志文件.
        /// </summary>
        public static void DeleteLogFile()
        {
            // This is the same root the writers use, so pruning reaches every subfolder they
            // create, such as Operation.
            string strFilePath = Settings.ApplicationRootPath + "log" + System.IO.Path.DirectorySeparatorChar;
            if (!System.IO.Directory.Exists(strFilePath))
                return;
            try
            {
                DeleteFolderFile(strFilePath);
            }
            catch (Exception ex)
            {
                WriteLog("Log DeleteLogFile():\r\n" + ex.ToString());
            }
        }

        /// <summary>
        /// Applies the same one-month rule to any folder the caller passes.
        /// </summary>
        public static void DeleteLogFile(string filePath)
        {
            if (!System.IO.Directory.Exists(filePath))
                return;
            try
            {
                DeleteFolderFile(filePath);
            }
            catch (Exception ex)
            {
                WriteLog("Log DeleteLogFile(filePath):\r\n" + ex.ToString());
            }
        }

        /// <summary>
        /// Walks the tree recursively and deletes only files. Subfolders are entered but never
        /// removed, even when they end up empty.
        /// </summary>
        private static void DeleteFolderFile(string dir)
        {
            if (!System.IO.Directory.Exists(dir))
                return;
            foreach (string fdir in Directory.GetFileSystemEntries(dir))
            {
                if (File.Exists(fdir))
                {
                    FileInfo fileInfo = new FileInfo(fdir);
                    DateTime time = fileInfo.CreationTime;
                    // The age is measured from the file's creation time, not its last write.
                    // AddMonths clamps to the month's end, so a file created on the 31st of
                    // January gets a cutoff on the last day of February.
                    time = time.AddMonths(1);//一个月以前的日志文件

                    if (time.CompareTo(DateTime.Now) < 0)
                    {
                        // File.Delete throws on a read-only file, so the attributes are reset
                        // first. The string test matches the ReadOnly flag name within the
                        // attribute list.
                        if (fileInfo.Attributes.ToString().IndexOf("ReadOnly") != -1) fileInfo.Attributes = FileAttributes.Normal;
                        File.Delete(fdir);
                    }
                }
                else
                    DeleteFolderFile(fdir);
            }
        }

        /// <summary>
        /// Unlike WriteLog, writes the content as given with a line ending, with no separators and
        /// no timestamp.
        /// </summary>
        public static void WriteLine(string folderName, string content)
        {
            lock (SequenceLockLog)
            {
                try
                {
                    string strFileDir = Settings.ApplicationRootPath + "log" + System.IO.Path.DirectorySeparatorChar;
                    if (!string.IsNullOrEmpty(folderName))
                        strFileDir = strFileDir + folderName + System.IO.Path.DirectorySeparatorChar;
                    FileInfo file = new FileInfo(strFileDir + DateTime.Now.ToString("yyyyMMdd") + ".txt");
                    if (!Directory.Exists(file.DirectoryName)) Directory.CreateDirectory(file.DirectoryName);
                    using (System.IO.FileStream fs = new System.IO.FileStream(file.FullName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        System.IO.StreamWriter sw = new System.IO.StreamWriter(fs);
                        sw.BaseStream.Seek(0, System.IO.SeekOrigin.End);
                        sw.Write(content + "\r\n");
                        sw.Flush();
                        sw.Close();
                    }
                }
                catch (Exception ex)
                {
                    string strLogError = ex.ToString();
                }
            }
        }
        public static void WriteLog(E_LOG_SOURCE source, string content, string userID = "", string memo = "")
        {
            // When the store ID is 0, the call returns without creating or queueing a record.
            int storeID =  UserManager.CurrentStoreID;
            if (storeID == 0)
                return;
            // A caller-supplied user ID takes precedence over the current user.
            if (string.IsNullOrEmpty(userID))
                userID = UserManager.CurrentUserID;
            var localLog = new Com.Dalvedex.Data.SysLocalLog();
            // The "N" format gives 32 hex digits without hyphens.
            localLog.UID = Guid.NewGuid().ToString("N"); ;
            localLog.StoreID = storeID;
            localLog.Source = (int)source;
            localLog.ClientName = CommonTool.GetHostName();
            localLog.Content = content;
            localLog.Memo = memo;
            localLog.AddTime = DateTime.Now;
            localLog.AddUser = userID;
            // BeginWrite writes only Content to the file; the other fields stay in the queued
            // record.
            AddLogToQueue(localLog);
        }
        private static void AddLogToQueue(Com.Dalvedex.Data.SysLocalLog localLog)
        {
            // The record is enqueued before the worker is scheduled, so either that worker or a
            // drain already running will find it.
            logQueue.Enqueue(localLog);
            try
            {
                // Every enqueue schedules a worker, and surplus workers exit at the isWriting
                // check.
                ThreadPool.QueueUserWorkItem(o => BeginWrite());
            }
            catch (Exception ex)
            {
                WriteLog("Log AddLogToQueue():\r\n" + ex.ToString());
            }
        }
        private static void BeginWrite()
        {
            // The lock guards only the check-and-set of the flag; the dequeues below rely on the
            // concurrent queue itself.
            lock (logQueue)
            {
                if (isWriting)
                    return;
                isWriting = true;
            }
            try
            {
                while (!logQueue.IsEmpty)
                {
                    Com.Dalvedex.Data.SysLocalLog localLog = null;
                    // A false result just leads back to the IsEmpty check.
                    bool dequeueSuccessful = logQueue.TryDequeue(out localLog);
                    if (dequeueSuccessful)
                    {
                        // WriteLine takes SequenceLockLog once for each record, so direct log
                        // writes can run between queued records.
                        WriteLine("Operation" , localLog.Content);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends this pass of the loop, and the finally block below restarts
                // the drain if records remain.
                WriteLog("Log BeginWrite():" + ex.ToString());
            }
            finally
            {
                // The flag is cleared even when a write throws, so the next enqueue can start a
                // new drain; a record enqueued after the loop's last check is drained here.
                isWriting = false;
                if (!logQueue.IsEmpty)
                    BeginWrite();
            }
        }

    }
}
