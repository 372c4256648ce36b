/*
 * Runs an upgrade dialog that offers the server version. On confirmation it kills the running
 * target program, downloads a zip from the server path into a temp folder and unzips it. It then
 * backs up two files, kills related processes, copies the unzipped tree over the startup
 * directory, writes version.ini, deletes cache files and restarts the program. The button handler
 * sets PInfo on the UI thread before starting a worker thread for BeginUpdate, which reads PInfo
 * at the end and marshals every control change through Invoke. Failures are logged, some are shown
 * in a message box, and the form closes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Net;
using Com.FenvoTo;
using System.Collections.Generic;
using Com.FenvoTo.ZipLib;

namespace Com.Belrilix.UpgradeTool
{
	/// <summary>
	/// Form1 的摘要说明。
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Name given to GetProcessesByName: matching processes are killed before the upgrade, and
		/// the program is relaunched afterwards from the executable path they were running.
		/// </summary>
		private string ProcessName;
		/// <summary>
		/// Address passed to WebRequest.Create for the download.
		/// </summary>
		private string ServerPath;

		/// <summary>
		/// Shown in the prompt and written to version.ini only when copying the new files succeeds.
		/// </summary>
		private string ServerVersion;
		private string LocalVersion;
		/// <summary>
		/// Name of the downloaded file inside the temp folder; the part before its last dot names
		/// the unzip folder, so a name without a dot makes Substring throw inside BeginUpdate's
		/// outer try.
		/// </summary>
		private string FileName;
        /// <summary>
        /// Stays null unless handleProcess found a running process; BeginUpdate relaunches only
        /// when it is set.
        /// </summary>
        private ProcessStartInfo PInfo;
		
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnUpgrade;
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ProgressBar progressBar1;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// 为Form1类生成新的实例。
		/// </summary>
		public Form1(string processName,string fileName,string path,string serverversion,string localVersion)
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();

		    ProcessName=processName;
			ServerPath=path;
			ServerVersion=serverversion;
			LocalVersion=localVersion;
			FileName=fileName;
			lblInfo.Text="检测到系统有新版本"+serverversion+"，是否升级？";
		}
		


		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// btnCancel also has DialogResult Cancel, so the form closes without starting the
			// upgrade.
			this.Close();
		}

		private void btnUpgrade_Click(object sender, System.EventArgs e)
		{
           // Runs synchronously on the UI thread, so PInfo is already set when the worker thread
           // reads it.
           handleProcess();
		   this.progressBar1.Visible=true;
		   this.label1.Visible=true;
		   this.btnUpgrade.Visible=false;
		   this.btnCancel.Visible=false;
		   // The download and copy run off the UI thread so the progress bar can repaint.
		   Thread t=new Thread(new ThreadStart(BeginUpdate));
		   t.Start();
	
		}
        /// <summary>
        /// 处理运行程序
        /// </summary>
        public void handleProcess()
        {
            // GetProcessesByName returns an empty array when nothing matches, so the Length checks
            // carry the no-process case.
            Process[] tempProcess = System.Diagnostics.Process.GetProcessesByName(ProcessName);
            string processPath = "";
            Log.WriteLog("1、" + ProcessName);
            Log.WriteLog("2、"+tempProcess);
            Log.WriteLog("3、" + tempProcess.Length.ToString());
            if (!Object.Equals(tempProcess,null) && tempProcess.Length != 0) Log.WriteLog("4、" + tempProcess[0].StartInfo?.ToString());
            if (!Object.Equals(tempProcess,null) && tempProcess.Length!= 0)
            {
                foreach (Process p in tempProcess)
                {
                    // After the loop processPath holds the executable path of the last matching
                    // process.
                    processPath = p.MainModule.FileName;
                    p.Kill();
                }
            }
            if (!Object.Equals(tempProcess,null)&& tempProcess.Length!=0)
            {
                PInfo = tempProcess[0].StartInfo;
                // Replaces FileName with the real executable path so Process.Start at the end
                // relaunches that program.
                PInfo.FileName = processPath;
            }
        }
		private void setUpgradeInfo(string info)
		{
			// Invoke blocks the worker until the label is set; any exception it throws, for
			// example once the form is gone, is only logged.
			try
			{
				this.Invoke((MethodInvoker)delegate(){
					lblInfo.Text=info;
				});
			}
			catch(Exception e)
			{
				Log.WriteLog("upgradeTool setUpgradeInfo():"+e.ToString());
			}
		}
		private void setProgressBar(int percent)
		{
			// The bar keeps its default 0–100 range; a value outside it throws inside Invoke and
			// is only logged.
			try
			{
				this.Invoke((MethodInvoker)delegate(){
					progressBar1.Value=percent;
				});
			}
			catch(Exception e)
			{
				Log.WriteLog("upgradeTool setProgressBar():"+e.ToString());
			}
		}
		/// <summary>
		/// 开始升级
		/// </summary> 
		private void BeginUpdate()
		{
			try
			{
			   string reason="";
			   string tempPath=DownLoadFile();
			   bool upgrade=true;
			   // Null means DownLoadFile already showed the error; Invoke runs the delegate before
			   // returning, so upgrade is false by the time it is checked below.
			   if(object.Equals(tempPath,null))
			   {
				   this.Invoke((MethodInvoker)delegate(){
					  upgrade=false;
					  this.Close();
				   });
			   }
			   if(!upgrade)
				   return;
			   setUpgradeInfo("下载成功，正在解压缩文件...");
			   setProgressBar(20);
			   string UnzipPath=Path.GetTempPath()+"Preordain"+Path.DirectorySeparatorChar+FileName.Substring(0,FileName.LastIndexOf("."))+Path.DirectorySeparatorChar+"unzip";
			   try
			   {
			   		UnZipFile.UnZip(tempPath,UnzipPath);
			   }
			   catch(Exception ex)
			   {
			   		Log.WriteLog("UnZipFile():\r\n"+ex.ToString());
			   		this.Invoke((MethodInvoker)delegate(){
					  upgrade=false;
					  MessageBox.Show("升级过程中发生错误，请重启程序！\r\n原因："+ex.Message,"错误",MessageBoxButtons.OK,MessageBoxIcon.Error,MessageBoxDefaultButton.Button1,MessageBoxOptions.DefaultDesktopOnly);
					  this.Close();
				   });
				   return;
			   }
			   if(!upgrade)
			   	return;
			   setProgressBar(40);
			   backUpFile();
			   setProgressBar(60);
			   // Related processes are killed before copying so their files are not locked.
			   this.ClearRelatedProcesses();//升级前一定要关闭所有相关联的进程
			   if(this.upgradeNewFile(UnzipPath,out reason))
			   {
					// Relative path, so version.ini lands in the current working directory.
					File.WriteAllText("version.ini",ServerVersion);
			   }
			   else
			   {
					this.Invoke((MethodInvoker)delegate(){
						  MessageBox.Show("升级过程中发生错误，请重启程序！\r\n原因："+reason,"错误",MessageBoxButtons.OK,MessageBoxIcon.Error,MessageBoxDefaultButton.Button1,MessageBoxOptions.DefaultDesktopOnly);
					});
			   }
				
			   // Reached after a failed copy too, so cache is still cleared and the program still
			   // relaunched.
			   setProgressBar(85);
			   setProgressBar(95);
			   this.clearCache();
			   setProgressBar(100);
			   this.Invoke((MethodInvoker)delegate(){
                   if (!object.Equals(this.PInfo, null))
                       Process.Start(this.PInfo);
				   this.Close();
			   });
			}
			catch(Exception ex)
			{
				Log.WriteLog("upgradeTool BeginUpdate():\r\n"+ex.ToString());
				this.Invoke((MethodInvoker)delegate(){
					  MessageBox.Show("升级过程中发生错误，请重启程序！\r\n原因："+ex.Message,"错误",MessageBoxButtons.OK,MessageBoxIcon.Error,MessageBoxDefaultButton.Button1,MessageBoxOptions.DefaultDesktopOnly);
					  this.Close();
				});
			}
		}
		/// <summary>
		/// 备份旧文件
		/// </summary>
		private void backUpFile()
		{  
			try
			{
				setUpgradeInfo("正在删除旧的备份文件...");
				// Target is Documents\dalvedexPreordain\BAK plus the date in yyyyMMdd; a second
				// backup on the same day gets HHmmss appended so it gets its own folder.
				string bakFilePath=Environment.GetFolderPath(System.Environment.SpecialFolder.Personal)+Path.DirectorySeparatorChar+"dalvedexPreordain"+Path.DirectorySeparatorChar+"BAK"+DateTime.Now.ToString("yyyyMMdd");
				// Pruning runs before the new folder is made, so the two newest existing backups
				// survive.
				this.DeleteBakFiles(Environment.GetFolderPath(System.Environment.SpecialFolder.Personal)+Path.DirectorySeparatorChar+"dalvedexPreordain");
				setUpgradeInfo("正在备份文件...");
				if(Directory.Exists(bakFilePath)) bakFilePath+=DateTime.Now.ToString("HHmmss");
				if(!Directory.Exists(bakFilePath))
					 Directory.CreateDirectory(bakFilePath);
				FileInfo f1=new FileInfo(Application.StartupPath+Path.DirectorySeparatorChar+"PreordainUpgradeTool.exe");
				if(f1.Exists)
				{
					// CopyTo without overwrite throws if the file exists; the catch only logs, so
					// a failed backup never stops the upgrade.
					f1.CopyTo(bakFilePath+Path.DirectorySeparatorChar+"PreordainUpgradeTool.exe");
				}
				FileInfo f2=new FileInfo(Application.StartupPath+Path.DirectorySeparatorChar+"CanYin.db");
				if(f2.Exists)
				{
					f2.CopyTo(bakFilePath+Path.DirectorySeparatorChar+"CanYin.db");
				}
			}
			catch(Exception ex)
			{
				Log.WriteLog("upgradeTool 备份旧文件异常:"+ex.ToString());
			}    
		}
		/// <summary>
		/// 升级新增文件
		/// </summary>
		private bool upgradeNewFile(string sourcePath,out string reason)
		{
			bool isSuccess=false;
			reason="";
			try
			{
				setUpgradeInfo("正在更新文件...");
				// CopyDir throws on the first failure, which becomes the returned reason.
				CopyDir(sourcePath,Application.StartupPath);
			    
				// The patch folder is removed only after every file was copied.
				this.DeleteFolder(Application.StartupPath+Path.DirectorySeparatorChar+"patch");
				isSuccess=true;
			}
			catch(Exception ex)
			{
				isSuccess=false;
				reason=ex.Message;
				Log.WriteLog("upgradeTool upgradeNewFile()升级新文件异常:"+ex.ToString());
			}
			return isSuccess;
		}
		public   void   DeleteFolder(string   dir)  
		{  
			// A missing folder is a no-op; files go first because Directory.Delete needs an empty
			// folder.
			if   (Directory.Exists(dir))   //如果存在这个文件夹删除之  
			{                           
				foreach   (string   d   in   Directory.GetFileSystemEntries(dir))  
				{  
					if   (File.Exists(d))  
					{  
						FileInfo   fi   =   new   FileInfo(d);  
						// File.Delete fails on read-only files; the flag shows in the attribute
						// text as, say, "ReadOnly, Archive".
						if   (fi.Attributes.ToString().IndexOf("ReadOnly")   !=   -1)  
							fi.Attributes   =   FileAttributes.Normal;  
						File.Delete(d);//直接删除其中的文件                          
					}  
					else  
						DeleteFolder(d);//递归删除子文件夹  
				}  
				Directory.Delete(dir);  
			}         
		}  
		public void  DeleteBakFiles(string   dir)
		{
			// Keeps only the two most recently created backup folders.
			if(!Directory.Exists(dir)) return ;
			DirectoryInfo d=new DirectoryInfo(dir);
			DirectoryInfo [] dirs=d.GetDirectories();
			if(dirs.Length>2)
			{
				DirectoryComparer t=new DirectoryComparer();
				Array.Sort(dirs,t);
				// With five folders sorted oldest first, indices 0–2 are deleted and progress
				// reads (1/3) to (3/3); two or fewer folders are left alone.
				for(int i=0;i<dirs.Length-2;i++)
				{
					if(Directory.Exists(dirs[i].FullName))
					{
						try
						{
						   setUpgradeInfo("正在删除旧的备份文件("+(i+1).ToString()+"/"+(dirs.Length-2).ToString()+")...");
						   DeleteFolder(dirs[i].FullName);
						}
						catch(Exception)
						{
							// A folder that cannot be deleted is logged and the rest are still
							// tried.
							Log.WriteLog("删除文件夹"+dirs[i].FullName+"失败 !");
						}
					}
				}
			}
		}
		
		public class DirectoryComparer: IComparer
		{
			int IComparer.Compare(Object o1, Object o2) 
			{
				DirectoryInfo d1 = o1 as DirectoryInfo;
				DirectoryInfo d2 = o2 as DirectoryInfo;
				// Orders by creation time, oldest first; both arguments must be DirectoryInfo.
				return d1.CreationTime.CompareTo(d2.CreationTime);
			}	
		}
		
		/// <summary>
		/// 获取下一个升级文件名
		/// </summary>
		/// <param name="version"></param>
		/// <returns></returns>
		private string getNextVersionFile(string version)
		{
			// Anything other than three dot-separated parts yields an empty string; a non-numeric
			// part makes int.Parse throw.
			string[] versionInfo=version.Split('.');
			if(versionInfo.Length!=3)
			   return "";
			int a=int.Parse(versionInfo[0]);
			int b=int.Parse(versionInfo[1]);
			int c=int.Parse(versionInfo[2]);
			// Minor and build digits roll over at ten: 1.2.9 gives 1.3.0 and 1.9.9 gives 2.0.0.
			if((c+1)==10)
			{
				c=0;
				if((b+1)==10)
				{
					b=0;
					a=a+1;
				}
				else
					b=b+1; 
			}
			else
			   c=c+1;
			return a.ToString()+"."+b.ToString()+"."+c.ToString(); 
		}
        
		private string DownLoadFile()
		{
			// Streams the response in 1 KB chunks into the temp file and returns its path, or null
			// after showing the error.
			setUpgradeInfo("正在下载文件...");
			string tempPath=Path.GetTempPath()+"Preordain"+Path.DirectorySeparatorChar;
			if(!Directory.Exists(tempPath))
				Directory.CreateDirectory(tempPath);
			string tempFile=tempPath+FileName;
			try
			{
			    WebRequest req=WebRequest.Create(ServerPath);
				using(WebResponse res=req.GetResponse())
				using(Stream sr=res.GetResponseStream())
				using(FileStream fs=new FileStream(tempFile,FileMode.Create))
				{
					// ContentLength is -1 when the server sends no length; progress updates are
					// then skipped.
					long totalLen=res.ContentLength;
					byte[] buffer=new byte[1024];
					int size=sr.Read(buffer,0,buffer.Length);
					// The first chunk counts toward progress, so 2048 of 4096 bytes shows 50.
					long totalReadLen=size;
					while(size>0)
					{
						fs.Write(buffer,0,size);
						size=sr.Read(buffer,0,buffer.Length);
						totalReadLen+=size;
						if(totalLen>0)
						{
							// Invoke runs the delegate before returning, so it reads the current
							// totalReadLen; the cap at 100 guards a server sending more than it
							// announced.
							this.Invoke((MethodInvoker)delegate(){
							    int curPercent=(int)(totalReadLen*100/totalLen);
								progressBar1.Value=(curPercent<=100?curPercent:100);
							});
						}
					}
					sr.Close();
					fs.Close();
				}
			    return tempFile;
			}
			catch(Exception ex)
			{
				Log.WriteLog("DownLoadFile():\r\n"+ex.ToString());
				this.Invoke((MethodInvoker)delegate(){
						  MessageBox.Show("升级过程中发生错误，请重启程序！\r\n原因："+ex.Message,"错误",MessageBoxButtons.OK,MessageBoxIcon.Error,MessageBoxDefaultButton.Button1,MessageBoxOptions.DefaultDesktopOnly);
				});
				return null;
			}
		}

		private void CopyDir(string diSource, string diDestination)
		{
			// No filters, overwrite on, no folder limit.
			CopyDir(new DirectoryInfo(diSource), new DirectoryInfo(diDestination),null,null,true,Int32.MaxValue);
		}

		private void CopyDir(DirectoryInfo diSource, DirectoryInfo diDestination, string FileFilter, string DirectoryFilter, bool Overwrite, int FolderLimit)
		{
			// Folders is walked breadth-first while it grows; FolderCount is both the read index
			// and the count scanned, capped by FolderLimit.
			int FolderCount = 0;
			List<DirectoryInfo> Folders = new List<DirectoryInfo>();
			List<FileInfo> Files = new List<FileInfo>();
			try
			{
				// Exception Handling
				if (diSource == null)throw new ArgumentException("Source Directory: NULL");
				if (diDestination == null)throw new ArgumentException("Destination Directory: NULL");
				if (!diSource.Exists)throw new IOException("Source Directory: Does Not Exist");
				if (FolderLimit <= 0)throw new ArgumentException("Folder Limit: Less Than 1");
				//End Exception Handling

				//Sets Filters to Wild card if Empty or Null
				if (DirectoryFilter == null || DirectoryFilter == string.Empty)DirectoryFilter = "*";
				if (FileFilter == null || FileFilter == string.Empty) FileFilter = "*";

				//Adds Parent Directory
				Folders.Add(diSource);

				//Gets Sub- Directories
				while (FolderCount < Folders.Count && FolderCount < FolderLimit)
				{
					//Get Sub Directories from Parent(based on counter)
					foreach (DirectoryInfo dr in Folders[FolderCount].GetDirectories(DirectoryFilter))
						Folders.Add(dr);

					//Gets Files from Parent(based on counter)
					foreach (FileInfo fi in Folders[FolderCount].GetFiles(FileFilter))
						Files.Add(fi);
					FolderCount++;
				}

				//Creates Directories
				foreach (DirectoryInfo folder in Folders)
				{
					if (folder.Exists)
					{
						// The source prefix is cut off, so <unzip>\bin becomes the destination, a
						// separator, then \bin; the source root itself maps onto the destination.
						string outputPath = diDestination.FullName + Path.DirectorySeparatorChar + folder.FullName.Remove(0, diSource.FullName.Length);
						if (!Directory.Exists(outputPath))
							Directory.CreateDirectory(outputPath);
					}
				}

				//Copies Files
				foreach (FileInfo file in Files)
				{
					if (file.Exists)
					{
						string outputPath = diDestination.FullName + Path.DirectorySeparatorChar + file.FullName.Remove(0, diSource.FullName.Length);
						if (Overwrite)
							file.CopyTo(outputPath, true);
						else
						{
							if (!File.Exists(outputPath))
								file.CopyTo(outputPath, true);
						}
					}
				}
			}
			catch
			{
				// Rethrows so upgradeNewFile can report the reason.
				throw;
			}
		}

		/// <summary>
		/// 清除缓存
		/// </summary>
		public void clearCache()
		{
			try
			{
				// Only cache\data_0 to data_4 are deleted; errors are logged and do not stop the
				// upgrade.
				setUpgradeInfo("正在删除缓存文件，请耐心等待...");
				if(Directory.Exists(Application.StartupPath+Path.DirectorySeparatorChar+"cache"))
				{
					for(int i=0;i<5;i++)
					{
						if(System.IO.File.Exists(Application.StartupPath+Path.DirectorySeparatorChar+"cache"+Path.DirectorySeparatorChar+"data_"+i.ToString()))
						{
							System.IO.File.Delete(Application.StartupPath+Path.DirectorySeparatorChar+"cache"+Path.DirectorySeparatorChar+"data_"+i.ToString());
						}
					}
				}
			}
			catch(Exception ex)
			{
				Log.WriteLog("clearCache():\r\n"+ex.ToString());
			}
		}

		private void ClearRelatedProcesses()
		{
			// Runs on the worker thread; a Kill that throws ends BeginUpdate through its outer
			// catch.
			Process[] processes=System.Diagnostics.Process.GetProcesses();
			foreach(Process p in processes)
			{
				// Names are compared exactly, case included.
				if(p.ProcessName.Equals("DalveDexClient")||p.ProcessName.Equals("FastExt")||p.ProcessName.Equals("HuaDan")||p.ProcessName.Equals("Preordain"))
				{
					p.Kill();
				}
			}
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// InitializeComponent never assigns components, so it stays null here.
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnUpgrade = new System.Windows.Forms.Button();
			this.lblInfo = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(192, 45);
			this.btnCancel.Margin = new System.Windows.Forms.Padding(2);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(64, 28);
			this.btnCancel.TabIndex = 11;
			this.btnCancel.Text = "取消";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnUpgrade
			// 
			this.btnUpgrade.Location = new System.Drawing.Point(88, 45);
			this.btnUpgrade.Margin = new System.Windows.Forms.Padding(2);
			this.btnUpgrade.Name = "btnUpgrade";
			this.btnUpgrade.Size = new System.Drawing.Size(64, 28);
			this.btnUpgrade.TabIndex = 10;
			this.btnUpgrade.Text = "升级";
			this.btnUpgrade.UseVisualStyleBackColor = true;
			this.btnUpgrade.Click += new System.EventHandler(this.btnUpgrade_Click);
			// 
			// lblInfo
			// 
			this.lblInfo.AutoSize = true;
			this.lblInfo.Location = new System.Drawing.Point(52, 21);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(185, 12);
			this.lblInfo.TabIndex = 9;
			this.lblInfo.Text = "检测到系统有新版本，是否升级？";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(86, 84);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(161, 12);
			this.label1.TabIndex = 8;
			this.label1.Text = "系统正在升级，请稍候......";
			this.label1.Visible = false;
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(54, 45);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(249, 23);
			this.progressBar1.TabIndex = 7;
			this.progressBar1.Visible = false;
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Bisque;
			this.ClientSize = new System.Drawing.Size(355, 116);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnUpgrade);
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.progressBar1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Form1";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "新版本升级";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
