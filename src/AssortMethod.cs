/*
 * Keeps session-wide values in static properties and updates the application in place.
 * UpdateMothed downloads one fixed zip package into a temp folder under the startup directory and
 * extracts it there. It then copies the extracted tree over the startup directory, deletes temp
 * and starts a separate updater executable. StaticProperty.HttpPost is the shared form-POST helper
 * and also carries error reports: each update step catches its exceptions and posts the message to
 * the address in IPAdderss instead of rethrowing, so IPAdderss must be set for failures to be
 * recorded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Web.Security;
using ZALRIZA.Windows.SellTicket.Model;
using ICSharpCode.SharpZipLib.Zip;
using System.ComponentModel;

namespace ZALRIZA.Windows.SellTicket.Common
{
    /// <summary>
    /// Unsynchronized process-wide values; nothing in this class assigns them, so each is null
    /// until other code sets it.
    /// </summary>
    public static class StaticProperty
    {

        /// <summary>
        /// Api访问路径
        /// </summary>
        public static string IPAdderss { get; set; }
        /// <summary>
        ///用户真实姓名
        /// </summary>
        public static string name { get; set; }
        /// <summary>
        ///用户是否为临时员工（固定0：公司员工，1：临时员工）
        /// </summary>
        public static string role { get; set; }
        /// <summary>
        /// 车机构息签
        /// </summary>
        public static string routecode { get; set; }
        /// <summary>
        /// 当前机构ID
        /// </summary>
        public static string siteid { get; set; }
        /// <summary>
        /// 当前机构名称
        /// </summary>
        public static string sitename { get; set; }
        /// <summary>
        /// 用户id 
        /// </summary>
        public static string userid { get; set; }
        /// <summary>
        /// 用户直属公司
        /// </summary>
        public static string companyId { get; set; }
        /// <summary>
        /// 当前连接ip
        /// </summary>
        public static string stationratio { get; set; }

        /// <summary>
        /// 凭证打印图标
        /// </summary>
        public static string appid { get; set; }
        public static string userrole { get; set; }

        /// <summary>
        /// Sends formData as a UTF-8 url-encoded POST body and returns the response body decoded as
        /// UTF-8. Any exception returns an empty string, so a failure looks the same as an empty
        /// reply; this includes the 30-second timeout and an error status that GetResponse raises
        /// as WebException.
        /// </summary>
        public static string HttpPost(string formUrl, string formData)
        {
            try
            {
                byte[] bs = Encoding.UTF8.GetBytes(formData);
                HttpWebRequest webRequest = WebRequest.Create(formUrl) as HttpWebRequest;
                webRequest.Method = "POST";
                webRequest.Timeout = 30000;
                webRequest.ProtocolVersion = HttpVersion.Version10;
                // This sets the allowed TLS versions for the whole process, so it also affects
                // every later request, not just this one.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                webRequest.KeepAlive = false;
                webRequest.AllowAutoRedirect = true;
                webRequest.ContentType = "application/x-www-form-urlencoded";
                webRequest.UserAgent = @"Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1; SV1; .NET CLR 2.0.50727; .NET CLR  3.0.04506.648; .NET CLR 3.5.21022; .NET CLR 3.0.4506.2152; .NET CLR 3.5.30729)";
                // The length is the encoded byte count; for non-ASCII text it is larger than
                // formData.Length.
                webRequest.ContentLength = bs.Length;
                var reqStream = webRequest.GetRequestStream();
                reqStream.Write(bs, 0, bs.Length);
                reqStream.Close();
                var response = webRequest.GetResponse();
                var sr = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding("UTF-8"));
                string postresult = sr.ReadToEnd();
                sr.Close();
                return postresult;
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// 安心保方案列表
        /// </summary>
        public static List<SalfPlan> safelist { get; set; }
    }

    /// <summary>
    /// Holds only the package name and base URL; StartDownload drives the whole chain of DownLoad,
    /// Init, UnZipFile, copyDirectory and RunSystem on the calling thread.
    /// </summary>
    public class UpdateMothed
    {
        private string _fileName;  //要进行下载的文件名
        private string _url;

        /// <summary>
        /// Posts the message with func=setapperror and a token that is the MD5 hash of a fixed
        /// string. The message is URL-encoded so an &amp; or = inside it cannot split the form
        /// fields, and the post result is ignored.
        /// </summary>
        private static void AddErrorLog(string content)
        {
            var token = FormsAuthentication.HashPasswordForStoringInConfigFile(@"YOUR_ERROR_LOG_TOKEN_SECRET", "MD5");
            StaticProperty.HttpPost(StaticProperty.IPAdderss + "?func=setapperror", @"token=" + token + "&errorlog=" + System.Web.HttpUtility.UrlEncode(content));
        }
        /// <summary>
        /// 下载文件, 下载完成后执行自动升级
        /// </summary>
        public void StartDownload()
        {
            try
            {
                // The base URL comes from the UpdateUrl app setting, or a built-in default when
                // the key is absent; the file name is appended directly, so the URL needs a
                // trailing slash.
                _url = System.Configuration.ConfigurationManager.AppSettings["UpdateUrl"] ?? "https://updates.example/uplodefiles/winform/";
                string[] tmpsArr = new string[] { "PC_Update.zip" };
                if (tmpsArr.Length > 0)
                {
                    // The list has one fixed entry, so only PC_Update.zip is fetched. Because
                    // async is false, DownLoad blocks and then calls Init itself;
                    // client_DownloadFileCompleted is not reached on this path.
                    _fileName = tmpsArr[0];
                    //下载更新包
                    DownLoad(_url + tmpsArr[0], Application.StartupPath + @"\temp\" + _fileName, false);
                }
            }
            catch (Exception ex)
            {
                AddErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// 异步时跳转到升级程序
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Only subscribed when DownLoad runs with async true; it goes on to Init whatever the
            // outcome reported in e.
            try
            {
                Init();
            }
            catch (Exception error)
            {
                AddErrorLog(error.Message);
            }
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="downAddress">下载地址</param>
        /// <param name="savePath">下载到本地存储地址</param>
        /// <param name="async">是否异步下载</param>
        private void DownLoad(string downAddress, string savePath, bool async)
        {
            try
            {
                // The parent folder is created first because WebClient.DownloadFile does not
                // create missing directories.
                DirectoryInfo parentDic = Directory.GetParent(savePath);
                if (!parentDic.Exists)
                    parentDic.Create();

                using (WebClient client = new WebClient())
                {
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    if (async)
                    {
                        client.DownloadFileCompleted += client_DownloadFileCompleted;
                        client.DownloadFileAsync(new Uri(downAddress), savePath);
                    }
                    else
                    {
                        // If the download throws, Init is skipped and only the message is logged.
                        client.DownloadFile(new Uri(downAddress), savePath);
                        Init();
                    }
                }
            }
            catch (Exception error)
            {
                AddErrorLog(error.Message);
            }
        }

        /// <summary>
        /// 初始化升级
        /// </summary>
        private void Init()
        {
            // The order matters: extract into temp, delete the zip so it is not copied into the
            // startup folder, copy temp over the startup folder, delete temp, then start the
            // updater. An exception stops the chain at that step and is logged, so files copied so
            // far stay in place.
            try
            {
                string UpdateDir = Application.StartupPath;

                //判断是否存在更新文件
                DirectoryInfo Updir = new DirectoryInfo(UpdateDir + @"\temp");

                UnZipFile(UpdateDir + @"\temp\PC_Update.zip", UpdateDir + @"\temp");
                File.Delete(UpdateDir + @"\temp\PC_Update.zip");
                if (Updir.Exists)
                    copyDirectory(UpdateDir + @"\temp", UpdateDir);
                if (System.IO.Directory.Exists(UpdateDir + @"\temp\"))
                    System.IO.Directory.Delete(UpdateDir + @"\temp\", true);
                // Process.Start does not wait for the updater, so Init returns while it runs.
                RunSystem();
            }
            catch (Exception error)
            {
                AddErrorLog(error.Message);
            }
        }

        /// <summary>
        /// 解压文件
        /// </summary>
        /// <param name="zipFilePath"></param>
        /// <param name="targetDir"></param>
        private static void UnZipFile(string zipFilePath, string targetDir)
        {
            try
            {
                FastZip fz = new FastZip(new FastZipEvents());
                fz.ExtractZip(zipFilePath, targetDir, "");
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 拷贝文件目录
        /// </summary>
        /// <param name="directoryPath"></param>
        /// <param name="dirAddress"></param>
        private void copyDirectory(string directoryPath, string dirAddress)
        {
            // Recursively mirrors directoryPath into dirAddress, creating folders as needed; each
            // subfolder recurses with both paths extended by the folder name. Any copy error
            // propagates and aborts the rest, which here ends in Init's catch.
            try
            {
                if (!Directory.Exists(dirAddress))//如果文件夹不存在则创建
                {
                    Directory.CreateDirectory(dirAddress);
                }
                DirectoryInfo directory = new DirectoryInfo(directoryPath);
                FileInfo[] fileInfo = directory.GetFiles();//获取源文件夹中的文件
                DirectoryInfo[] Directoryinfo = directory.GetDirectories();//获取源文件夹中的文件夹
                foreach (FileInfo fileItem in fileInfo)
                {
                    try
                    {
                        // File.Copy without overwrite throws when the target exists, so an
                        // existing file is deleted first.
                        if (File.Exists(dirAddress + @"\" + Path.GetFileName(fileItem.FullName))) //先删除文件
                            File.Delete(dirAddress + @"\" + Path.GetFileName(fileItem.FullName));
                        File.Copy(fileItem.FullName, dirAddress + @"\" + Path.GetFileName(fileItem.FullName));
                    }
                    catch
                    {
                        throw;
                    }
                }
                foreach (DirectoryInfo dir in Directoryinfo)
                {
                    copyDirectory(directoryPath + @"\" + dir.Name, dirAddress + @"\" + dir.Name);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 运行系统升级工具
        /// </summary>
        private void RunSystem()
        {
            try
            {
                // Starts the updater from the startup folder; if it is missing or cannot start,
                // the error is only logged.
                System.Diagnostics.Process.Start(Application.StartupPath + @"\ZALRIZA.Windows.AutoUpdate.exe");
            }
            catch (Exception error)
            {
                AddErrorLog(error.Message);
            }
        }
    }
}
