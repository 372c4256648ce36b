/*
 * Starts the upgrade window on the STA thread and hands it the first five command-line arguments,
 * in the order listed on Main.
 */
using System;
using System.Windows.Forms;

namespace Com.Belrilix.UpgradeTool
{
	static class Program
	{
		/// <summary>
		/// 参数：进程名、升级文件名、下载地址、服务器版本、本地版本
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			Application.Run(new Form1(args[0], args[1], args[2], args[3], args[4]));
		}
	}
}
