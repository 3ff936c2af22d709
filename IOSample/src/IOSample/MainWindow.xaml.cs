/*
 * Hosts the edge service in a WPF window. The constructor starts the service with its own Live tag
 * as input, and each value the output loop reports is shown in txtInput. Start and Stop pause or
 * run the service, and the output button writes a parsed number to the WriteTest tag. A
 * service-stop message closes the window through Stop, and closing shuts the service down.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;

using EdgeCode;

using RTedge;

namespace IOSample
{
    /// <summary>
    /// MainWindow.xaml ã®çžäºä½çšãããžãã¯
    /// </summary>
    public partial class MainWindow : Window
    {

        /// <summary>
        /// The input tag is the Live counter the service itself increments, so the display follows
        /// that heartbeat.
        /// </summary>
        private static string TAG_INPUT_VALUE = "SERVICE.IOSample.Live";
        private static string TAG_OUTPUT_VALUE = "SERVICE.IOSample.WriteTest";

        private edgeCode EgProc;
        /// <summary>
        /// Separate from EgProc.EGAPI; only BtnOutput_Click uses it.
        /// </summary>
        private edge_API EGAPI;

        public MainWindow()
        {
            InitializeComponent();
            txtInputTAG.Text = TAG_INPUT_VALUE;
            txtOutputTAG.Text = TAG_OUTPUT_VALUE;

            //ã­ãã£åãã³EgAPIåæå
            EGAPI = new edge_API();
            EgProc = new edgeCode();
            //ã¡ã¤ã³éæé¢æ°ã®ç»é²
            EgProc.mInstMainClose += new edgeCode.CallbackMainClose(Stop);
            EgProc.mRefreshEvent += new EdgeCode.edgeCode.RefreshInputValueEventHandler(MainWindow_refreshEvent);
            EgProc.InitService(TAG_INPUT_VALUE);
            
        }

        #region å±é¨é¢æ°

        /// <summary>
        /// ãWindowsãµã¼ãã¹ã¯ã©ã¹ãåºæã®é¢æ°
        /// </summary>
        public void Stop()
        {
            try
            {
                // MsgHandler may call Stop from another thread, so Invoke runs Close on the UI
                // thread and blocks until it has run.
                this.Dispatcher.Invoke(() =>
                {
                    this.Close();
                });
            }
            catch (Exception ex)
            {
                EgProc.LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// æ§å¶åºãã¿ã³ã¤ãã³ãã®ã¤ãã³ãããã³ãã©
        /// </summary>
        /// <param name="sender">ã¤ãã³ãç¼çå </param>
        /// <param name="e">ã¤ãã³ãçºçã¡ãã»ã¼ã¸</param>
        private void BtnOutput_Click(object sender, RoutedEventArgs e)
        {
            uint val;
            // Only text that parses as a uint is written: "42" writes 42, while "-1" or "abc"
            // writes nothing.
            if (uint.TryParse(txtOutput.Text, out val))
            {
                EGAPI.EgTagWrite(TAG_OUTPUT_VALUE, val);
            }
        }

        private void BtnStart_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EgProc.StartService();
            }
            catch (Exception ex)
            {
                EgProc.LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }

        /// <summary>
        /// ã¦ã¼ã¶ã¼ãå¦ç ãUIãã³ã³ãã­ã¼ã«ãåæ­¢ããæéãã¿ã³ãæ¼ãããæã®å¦ç
        /// </summary>
        /// <param name="sender">ã¤ãã³ãç¼çå </param>
        /// <param name="e">ã¤ãã³ãçºçã¡ãã»ã¼ã¸</param>
        private void BtnStop_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EgProc.PauseService();
            }
            catch (Exception ex)
            {
                EgProc.LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }

        /// <summary>
        /// Sets a control directly, relying on the output loop resuming on the UI context that
        /// InitService was called from in the constructor.
        /// </summary>
        private void MainWindow_refreshEvent(object sender, RefreshValueInputEventArgs e)
        {
            //CALL BACK
            txtInput.Text = e.Value.ToString();
        }

        /// <summary>
        /// ã¦ã¼ã¶ã¼ãå¦ç
        /// </summary>
        /// <param name="sender">ã¤ãã³ãç¼çå </param>
        /// <param name="e">ã¤ãã³ãçºçã¡ãã»ã¼ã¸</param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // KillService writes the stopped indicators before EgFinalize; Release then
                // cancels the loops and disposes the semaphore.
                EgProc.KillService();
                EgProc.EGAPI.EgFinalize();
                EgProc.Release();
            }
            catch (Exception ex)
            {
                EgProc.LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }
    }
}
