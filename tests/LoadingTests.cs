/*
 * Drives the static Loading from the test thread and inspects the WaitingForm it opens, found
 * through Application.OpenForms. Reads of the controls go through the form's Invoke, and opening
 * and closing are polled with timeouts. Test parallelization is off, so no two tests share Loading
 * at once.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZALRIZA.Windows.SellTicket.Common;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZALRIZA.Windows.SellTicket.Tests
{
    public class LoadingTests
    {
        /// <summary>
        /// Looks for a visible WaitingForm every 100 ms, up to 100 times (about 10 seconds), then
        /// gives up with a TimeoutException.
        /// </summary>
        private static WaitingForm OpenWindow()
        {
            for (int i = 0; i < 100; i++)
            {
                WaitingForm form = Application.OpenForms.OfType<WaitingForm>().FirstOrDefault(f => f.Visible);
                if (form != null) return form;
                Thread.Sleep(100);
            }
            throw new TimeoutException("the waiting window did not open");
        }

        private static T OnWindow<T>(WaitingForm form, Func<T> read)
        {
            // Invoke runs read on the thread that owns the form's handle and returns the result as
            // object, hence the cast to T.
            return (T)form.Invoke(read);
        }

        private static void WaitClosed(WaitingForm form)
        {
            // Waits up to about 10 seconds for the window to hide, then asserts that it has.
            for (int i = 0; i < 100 && form.Visible; i++) Thread.Sleep(100);
            Assert.False(form.Visible);
        }

        [Fact]
        public void WindowFollowsStatusAndProgressUntilClosed()
        {
            Loading.Status = "正在连接打印机";
            // Status is set before Show and pBCurrent right after it, yet the window must show
            // both, with Maximum 10 from Show.
            Loading.Show(typeof(WaitingForm), 10);
            Loading.pBCurrent = 2;
            WaitingForm form = OpenWindow();
            Label label = form.Controls.OfType<Label>().Single();
            ProgressBar bar = form.Controls.OfType<ProgressBar>().Single();
            Assert.Equal("正在连接打印机", OnWindow(form, () => label.Text));
            Assert.Equal(10, OnWindow(form, () => bar.Maximum));
            Assert.Equal(2, OnWindow(form, () => bar.Value));

            Loading.Status = "正在打印";
            // The maximum drops to 4 before the value is set to 3, so the value stays within
            // range.
            Loading.pBMax = 4;
            Loading.pBCurrent = 3;
            Assert.Equal("正在打印", OnWindow(form, () => label.Text));
            Assert.Equal(4, OnWindow(form, () => bar.Maximum));
            Assert.Equal(3, OnWindow(form, () => bar.Value));

            Loading.Close();
            WaitClosed(form);
        }

        [Fact]
        public void CloseRightAfterShowClosesTheWindowAndEnablesTheForm()
        {
            // Close straight after Show must still leave no visible window once a second has
            // passed.
            Loading.Show(typeof(WaitingForm));
            Loading.Close();
            Thread.Sleep(1000);
            Assert.DoesNotContain(Application.OpenForms.OfType<WaitingForm>(), f => f.Visible);
            using (Form main = new Form())
            {
                main.Enabled = false;
                // The form overload: main starts disabled, and after Close with that form it must
                // be enabled.
                Loading.Show(typeof(WaitingForm), main);
                Loading.Close(main);
                Assert.True(main.Enabled);
                Thread.Sleep(1000);
                Assert.DoesNotContain(Application.OpenForms.OfType<WaitingForm>(), f => f.Visible);
            }
        }
    }
}
