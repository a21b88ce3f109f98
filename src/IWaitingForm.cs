/*
 * These are the three calls a waiting window answers: set its status text, its progress value and
 * its progress maximum.
 */
namespace ZALRIZA.Windows.SellTicket.Common
{
    /// <summary>
    /// 等待窗体接口
    /// </summary>
    public interface IWaitingForm
    {
        void SetStatusInfo(string NewStatusInfo);
        void SetProgressBar(int iCurrent);
        void SetProgressBarMax(int iEnd);
    }
}
