/*
 * Extracts a zip archive into a folder by streaming entries one at a time through a
 * ZipInputStream. The main UnZip overload does the work, and the shorter overloads forward to it
 * with an empty password and/or overwrite set to true. Each entry's target path is checked against
 * the resolved extraction root before any folder or file is created, and entries that resolve
 * outside it are skipped.
 */
using System;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;

namespace Com.FenvoTo.ZipLib
{
    public class UnZipFile
    {
        #region 解压zip格式的文件
        /// <summary>
        /// 解压zip格式的文件。
        /// </summary>
        /// <param name="zipFileName">压缩文件路径。</param>
        /// <param name="extractLocation">解压文件存放路径,为空时默认为当前目录。</param>
        /// <param name="password">压缩文件解压密码。</param>
        /// <param name="overWrite">已存在的文件是否覆盖。</param>
       public static void UnZip(string zipFileName, string extractLocation, string password,bool overWrite)
        {
            string NewFile = "";
            string directoryName="";
            string pathToDecompressTo = extractLocation;


            if (pathToDecompressTo == "") pathToDecompressTo = Directory.GetCurrentDirectory();
            // Entry paths are appended to this string directly, so it must end with a separator.
            if (!pathToDecompressTo.EndsWith(Path.DirectorySeparatorChar.ToString())) pathToDecompressTo += Path.DirectorySeparatorChar;

            // The normalised absolute root that every entry path is compared against; the trailing
            // separator keeps a root such as /tmp/out from matching a sibling folder such as
            // /tmp/outside.
            string baseFullPath = WithTrailingSeparator(Path.GetFullPath(pathToDecompressTo));


            ZipInputStream s = new ZipInputStream(File.OpenRead(zipFileName));
            s.Password = password;



            ZipEntry theEntry;

            // GetNextEntry returns null once the archive has no more entries, which ends the loop.
            while ((theEntry = s.GetNextEntry()) != null)
            {
                directoryName = "";
                NewFile = "";
                NewFile = theEntry.Name;

                if (NewFile != "")
                {

                    // The directory part of the entry name is joined to the root with a separator
                    // that depends on the platform. For entry "a/b.txt" this gives "a/". A
                    // root-level entry yields just a separator, which GetFullPath later collapses.
                    if (Environment.OSVersion.Platform != PlatformID.Unix)  directoryName = Path.GetDirectoryName(NewFile) + @"\";
                    
                        else directoryName = Path.GetDirectoryName(NewFile) + @"/";
                   }

                
                
                
                string fileName = Path.GetFileName(NewFile);
                // For example, with root "/tmp/out/" the entry "../x.txt" resolves to
                // "/tmp/x.txt/", which does not start with the root, so the entry is skipped.
                if (!IsWithin(baseFullPath, pathToDecompressTo + directoryName + fileName)) continue;
                Directory.CreateDirectory(pathToDecompressTo + directoryName);

                // Directory entries such as "a/" have an empty file name, so only their folder is
                // created.
                if (fileName != "")
                {
                    try
                    {
                        // The file is written when it does not exist yet, or when it exists and
                        // overWrite is true.
                        if ((File.Exists(pathToDecompressTo + directoryName + fileName) & overWrite)
                          || (File.Exists(pathToDecompressTo + directoryName + fileName) == false))
                        {
                            using (FileStream streamWriter = File.Create(pathToDecompressTo + directoryName + fileName))
                            {
                                int size = 2048;
                                byte[] data = new byte[2048];
                                while (true)
                                {
                                    // Read returns the data of the current entry only and returns
                                    // 0 at the end of that entry.
                                    size = s.Read(data, 0, data.Length);
                                    if (size > 0) { streamWriter.Write(data, 0, size); }
                                    else { break; }
                                }
                            }
                        }
                    }
                    catch (ZipException z)
                    {

                        // A ZipException, such as one from a wrong password, is appended to
                        // log.txt in the application base directory. Extraction then continues
                        // with the next entry.
                        FileStream logfile = new FileStream(System.AppDomain.CurrentDomain.BaseDirectory  + "log.txt", FileMode.Append, FileAccess.Write);
                        StreamWriter swlog = new StreamWriter(logfile);
                        swlog.WriteLine(z.Message);
                        swlog.Close();
                    }

                }
            }
            s.Close();
        }

        /// <summary>
        /// 解压zip格式的文件。
        /// </summary>
        /// <param name="zipFileName">压缩文件路径。</param>
        /// <param name="extractLocation">解压文件存放路径,为空时默认为当前目录。</param>
        /// <param name="password">压缩文件解压密码。</param>
        public static void UnZip(string zipFileName, string extractLocation, string password)
        {
            // The default is to overwrite existing files.
            UnZip(zipFileName, extractLocation, password, true);
        }
        public static void UnZip(string zipFileName, string extractLocation, bool overWrite)
        {
            // An empty password is used for archives that are not encrypted.
            UnZip(zipFileName, extractLocation, "", overWrite);
        }
        public static void UnZip(string zipFileName, string extractLocation)
        {
            UnZip(zipFileName, extractLocation, "", true);
        }

        private static string WithTrailingSeparator(string path)
        {
            if (!path.EndsWith(Path.DirectorySeparatorChar.ToString())) path += Path.DirectorySeparatorChar;
            return path;
        }

        /// <summary>
        /// Resolves the candidate path and compares it with the root using ordinal comparison. The
        /// comparison is case-sensitive on Unix and case-insensitive elsewhere.
        /// </summary>
        private static bool IsWithin(string baseFullPath, string path)
        {
            string fullPath = WithTrailingSeparator(Path.GetFullPath(path));
            StringComparison comparison = Environment.OSVersion.Platform == PlatformID.Unix
                ? StringComparison.Ordinal
                : StringComparison.OrdinalIgnoreCase;
            return fullPath.StartsWith(baseFullPath, comparison);
        }
        #endregion




    }
}
