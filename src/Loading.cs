/*
 * Shows a waiting or splash form on its own background STA thread and lets other threads drive it
 * through static members. Show starts the thread, which builds the form by reflection and runs it.
 * Status, pBCurrent, pBMax and Close first wait for the form's window handle and then run their
 * work on that thread through Invoke. All state is static, so only one such form exists at a time:
 * Show does nothing while a thread is recorded, and Close clears it so the next Show can start
 * again. A status set before any form exists is kept and applied when the form is created.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace ZALRIZA.Windows.SellTicket.Common
{
    public class Loading
    {
        private static Form m_WaitingForm = null;
        private static IWaitingForm m_WaitingInterface = null;
        private static Thread m_WaitingThread = null;

        /// <summary>
        /// Holds status text that arrived before a form existed; CreateInstance applies it, and it
        /// is never cleared, so every later form starts with it too.
        /// </summary>
        private static string m_TempStatus = string.Empty;
        /// <summary>
        /// 显示启动窗体，设置启动窗体的最大值
        /// </summary>
        public static void Show(Type splashFormType,int iMax)
        {
            if (m_WaitingThread != null) return;
            if (null == splashFormType)
                throw (new Exception("必须设置启动窗体"));
            // Application.Run gives the form a message loop on this thread. Making the thread a
            // background thread keeps it from holding the process open, and Windows Forms needs
            // STA.
            m_WaitingThread = new Thread(() =>
            {
                CreateInstance(splashFormType, iMax);
                Application.Run(m_WaitingForm);
            });
            m_WaitingThread.IsBackground = true;
            m_WaitingThread.SetApartmentState(ApartmentState.STA);
            m_WaitingThread.Start();
        }
        /// <summary>
        /// 显示启动窗体
        /// </summary>
        public static void Show(Type splashFormType)
        {
            if (m_WaitingThread != null) return;
            if (null == splashFormType)
                throw (new Exception("必须设置启动窗体"));
            m_WaitingThread = new Thread(() =>
            {
                CreateInstance(splashFormType);
                // ShowDialog runs a modal loop on this thread instead of Application.Run, and no
                // progress maximum is set.
                m_WaitingForm.ShowDialog();
            });
            m_WaitingThread.IsBackground = true;
            m_WaitingThread.SetApartmentState(ApartmentState.STA);
            m_WaitingThread.Start();
        }
        /// <summary>
        /// 显示启动窗体
        /// </summary>
        public static void Show(Type splashFormType, Form f)
        {
            if (m_WaitingThread != null) return;
            if (null == splashFormType)
                throw (new Exception("必须设置启动窗体"));
            m_WaitingThread = new Thread(()=>
            {
                CreateInstance(splashFormType);
                m_WaitingForm.ShowDialog();
            });
            m_WaitingThread.IsBackground = true;
            m_WaitingThread.SetApartmentState(ApartmentState.STA);
            m_WaitingThread.Start();
        }
        /// <summary>
        /// 设置启动窗体的状态信息
        /// </summary>
        public static string Status
        {
            set
            {
                // Waits for the handle or for the thread to end. If there is still no form, as
                // when Show has not been called, the text is saved for CreateInstance rather than
                // lost.
                WaitForWindow();
                if (m_WaitingInterface == null || m_WaitingForm == null)
                {
                    m_TempStatus = value;
                    return;
                }
                // Invoke is synchronous, so the setter returns only after the form has taken the
                // text on its own thread.
                m_WaitingForm.Invoke(new SplashStatusChangedHandle((str) =>
                {
                    m_WaitingInterface.SetStatusInfo(str);
                }), new object[] { value });
            }
        }
        /// <summary>
        /// 设置启动窗体完成值
        /// </summary>
        public static int pBCurrent
        {
            set
            {
                // Unlike Status, a value set before the form exists is discarded.
                WaitForWindow();
                if (m_WaitingInterface == null || m_WaitingForm == null)
                    return;
                m_WaitingForm.Invoke(new SplashSetProgressHandle((i) =>
                {
                    m_WaitingInterface.SetProgressBar(i);
                }), new object[] { value });
            }
        }
        /// <summary>
        /// 设置启动窗体的最大值
        /// </summary>
        public static int pBMax
        {
            set
            {
                WaitForWindow();
                if (m_WaitingInterface == null || m_WaitingForm == null)
                    return;
                m_WaitingForm.Invoke(new SplashSetProgressMaxHandle((i) =>
                {
                    m_WaitingInterface.SetProgressBarMax(i);
                }), new object[] { value });
            }
        }
        /// <summary>
        /// 关闭启动窗口
        /// </summary>
        public static void Close()
        {
            // Waiting first stops a Close issued right after Show from running before the form
            // exists. An Invoke failure, for instance on a form the user already closed, is
            // ignored, and the static references are then cleared either way.
            WaitForWindow();
            if (m_WaitingThread == null || m_WaitingForm == null) return;
            try
            {
                m_WaitingForm.Invoke(new MethodInvoker(m_WaitingForm.Close));
            }
            catch (Exception )
            {
            }
            m_WaitingThread = null;
            m_WaitingForm = null;
        }

        public static void Close(Form f)
        {
            WaitForWindow();
            if (m_WaitingThread == null || m_WaitingForm == null) return;
            try
            {
                m_WaitingForm.Invoke(new MethodInvoker(m_WaitingForm.Close));
            }
            catch (Exception )
            {
            }
            m_WaitingThread = null;
            m_WaitingForm = null;
            // f is re-enabled only when a waiting form was closed; the early return above leaves
            // it as it was.
            f.Enabled = true;
        }

        /// <summary>
        /// 等待启动窗体创建完成，窗体句柄创建之前不能Invoke
        /// </summary>
        private static void WaitForWindow()
        {
            // Polls every 10 ms with no timeout. It stops once the handle exists, once the thread
            // has ended (as when CreateInstance throws), or when no thread was started.
            while (m_WaitingThread != null && m_WaitingThread.IsAlive && (m_WaitingForm == null || !m_WaitingForm.IsHandleCreated))
                Thread.Sleep(10);
        }

        private static void CreateInstance(Type FormType, int iMax)
        {
            // Creates the instance through the type's parameterless constructor, public or not. A
            // type that is not a Form implementing IWaitingForm throws on the waiting thread.
            object o = FormType.InvokeMember(null,
                                             BindingFlags.DeclaredOnly |
                                             BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance |
                                             BindingFlags.CreateInstance, null, null, null);
            m_WaitingForm = o as Form;
            m_WaitingInterface = o as IWaitingForm;
            if (m_WaitingForm == null)
                throw (new Exception("启动窗体类型必须是System.Windows.Forms.Form的子类"));
            if (m_WaitingInterface == null)
                throw (new Exception("启动窗体必须实现ISplashForm接口"));
            if (!string.IsNullOrEmpty(m_TempStatus))
                m_WaitingInterface.SetStatusInfo(m_TempStatus);
            m_WaitingInterface.SetProgressBarMax(iMax);
        }

        private static void CreateInstance(Type FormType)
        {
            object o = FormType.InvokeMember(null,
                                             BindingFlags.DeclaredOnly |
                                             BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance |
                                             BindingFlags.CreateInstance, null, null, null);
            m_WaitingForm = o as Form;
            m_WaitingInterface = o as IWaitingForm;
            if (m_WaitingForm == null)
                throw (new Exception("启动窗体类型必须是System.Windows.Forms.Form的子类"));
            if (m_WaitingInterface == null)
                throw (new Exception("启动窗体必须实现ISplashForm接口"));
            if (!string.IsNullOrEmpty(m_TempStatus))
                m_WaitingInterface.SetStatusInfo(m_TempStatus);
        }
        /// <summary>
        /// These are concrete delegate types for Control.Invoke, which takes a Delegate and cannot
        /// accept a bare lambda.
        /// </summary>
        private delegate void showdlg(Form f);
        private delegate void SplashStatusChangedHandle(string NewStatusInfo);
        private delegate void SplashSetProgressMaxHandle(int iEnd);
        private delegate void SplashSetProgressHandle(int iCurrent);
    }
}
