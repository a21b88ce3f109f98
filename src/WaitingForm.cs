/*
 * Builds a small fixed dialog, centred on screen and with no control box, that holds a status
 * label docked at the top and a progress bar docked at the bottom. The three IWaitingForm methods
 * write straight into these two controls.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZALRIZA.Windows.SellTicket.Common
{
    /// <summary>
    /// 等待窗体，由 Loading 显示
    /// </summary>
    public class WaitingForm : Form, IWaitingForm
    {
        private Label lblStatus;
        private ProgressBar progressBar;

        public WaitingForm()
        {
            lblStatus = new Label();
            lblStatus.Dock = DockStyle.Top;
            lblStatus.Height = 40;
            lblStatus.TextAlign = ContentAlignment.MiddleCenter;
            progressBar = new ProgressBar();
            progressBar.Dock = DockStyle.Bottom;
            Controls.Add(lblStatus);
            Controls.Add(progressBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(360, 70);
            ControlBox = false;
            Text = "请稍候";
        }

        public void SetStatusInfo(string NewStatusInfo)
        {
            lblStatus.Text = NewStatusInfo;
        }

        public void SetProgressBar(int iCurrent)
        {
            // ProgressBar throws ArgumentOutOfRangeException for a value outside Minimum..Maximum,
            // so the maximum has to cover iCurrent first: 2 with Maximum 10 works.
            progressBar.Value = iCurrent;
        }

        public void SetProgressBarMax(int iEnd)
        {
            progressBar.Maximum = iEnd;
        }
    }
}
