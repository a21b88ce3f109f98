/*
 * Runs a sample print job and then an update. It takes the IPAdderss value from the app settings
 * into StaticProperty and opens a WaitingForm through Loading. It prints the four vouchers on
 * COM1, while Step moves the status text and the progress from 1 to 5. It then cuts the paper,
 * closes the printer and the window, and calls StartDownload on UpdateMothed.
 */
using System;
using System.Configuration;
using System.Threading;
using ZALRIZA.Windows.SellTicket.Common;
using ZALRIZA.Windows.SellTicket.Model;

namespace ZALRIZA.Windows.SellTicket.Example
{
    /// <summary>
    /// 示例：显示等待窗体，打印四种凭证，然后自动升级
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            // AppSettings gives null when the key is missing from the .exe.config.
            StaticProperty.IPAdderss = ConfigurationManager.AppSettings["IPAdderss"];
            // Status is set before Show so that the window opens with this text, in the same order
            // that LoadingTests checks.
            Loading.Status = "正在连接打印机";
            // The 5 becomes the bar's maximum (LoadingTests shows Show(..., 10) giving Maximum
            // 10), which matches the five Step calls, so the bar is full at Step(5, ...).
            Loading.Show(typeof(WaitingForm), 5);

            Print print = new Print();
            // Pages reach the printer only while it is open, so OpenPrint must come before any
            // CreateImage call.
            print.OpenPrint("COM1");
            Step(1, "正在打印乘车凭证");
            // ReplaceWithSpecialChar keeps four characters at each end of an 18-character number,
            // so "650102199001011234" prints as "6501**********1234".
            print.CreateImage("T2026121300001", "", "张三", print.ReplaceWithSpecialChar("650102199001011234"), "乌鲁木齐", "昌吉", "R01",
                DateTime.Now.ToString("yyyy-MM-dd"), "10:30", "全票", "25", "BX2026121300001", "2", "乌昌线", "12", "6501022026121300001",
                DateTime.Now.ToString("yyyy-MM-dd HH:mm"), "1", "1001", "普通", "3", "5");
            Step(2, "正在打印报班单");
            print.CreateImageBaoBan("乌昌线", "新A12345", "李四", "BC20261213001");
            Step(3, "正在打印交款凭条");
            print.CreateImageJiaoKuan(DateTime.Now.ToString("yyyy-MM-dd"), "王五", "350", DateTime.Now.ToString("yyyy-MM-dd HH:mm"), "JK0001");
            Step(4, "正在打印退票凭证");
            print.CreateImageTuiPiao(new PrintRefuse { SetOutDate = DateTime.Now.ToString("yyyy-MM-dd"), SetOutTime = "10:30", TicketNo = "T2026121300001",
                RouteName = "乌昌线", EndSiteName = "昌吉", TicketMoney = "25", TicketrefundMoney = "2.5",
                UserIDCard = print.ReplaceWithSpecialChar("650102199001011234"), RefundTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm") }, "1001");
            // Cut and close follow the same order that PrintTests uses after each job.
            print.CutPager();
            print.ClosePrint();
            Step(5, "打印完成");
            Loading.Close();

            // This runs only after the window is closed; UpdateTests run this program to check
            // what StartDownload copies and starts.
            new UpdateMothed().StartDownload();
        }

        /// <summary>
        /// Each step sets the status text, moves the bar to current and pauses 500 ms so that the
        /// text stays readable.
        /// </summary>
        private static void Step(int current, string status)
        {
            Loading.Status = status;
            Loading.pBCurrent = current;
            Thread.Sleep(500);
        }
    }
}
