/*
 * Reports the running operating system's platform and version as one readable string.
 */
using System;

namespace Com.FenvoTo
{
    /// <summary>
    /// 操作系统名称与版本
    /// </summary>
    public static class WindowsVersionDetector
    {
        public static string GetVersion()
        {
            return Environment.OSVersion.VersionString;
        }
    }
}
