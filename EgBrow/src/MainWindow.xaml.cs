/*
 * Loads tags, services, collectors, datasets and mailboxes from one edgeCode instance at startup
 * and binds each list to its tab. Each list then has its values refreshed by its own
 * DispatcherTimer. The timer periods come from the shared Intv object, which the settings dialog
 * edits and SetInterval applies again. The engine can close the window through Stop, and closing
 * stops the timers before the service and API are shut down.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

using EdgeCode;

namespace EgBrow
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        private edgeCode EgProc;
        private SettingIntv Intv = new SettingIntv(1000);

        private TagList tagList = new TagList();
        private ServList servList = new ServList();
        private ClctList clctList = new ClctList();
        private DsetList dsetList = new DsetList();
        private MboxList mboxList = new MboxList();

        // 一覧ごとの更新タイマ (周期は SettingIntv)
        private DispatcherTimer timerTag = new DispatcherTimer();
        private DispatcherTimer timerContainer = new DispatcherTimer();
        private DispatcherTimer timerCollector = new DispatcherTimer();
        private DispatcherTimer timerDataset = new DispatcherTimer();
        private DispatcherTimer timerMailbox = new DispatcherTimer();

        public MainWindow()
        {
            InitializeComponent();

            EgProc = new edgeCode();
            // Stop is attached before InitService and the list loads, so it is already in place
            // once the service is running.
            EgProc.mInstMainClose += new edgeCode.CallbackMainClose(Stop);
            EgProc.InitService();

            // 一覧の取得 (コレクタの種別はサービス一覧から決まる)
            EgProc.GetTagList(ref tagList);
            EgProc.GetServList(ref servList);
            // The collector list reads servList, so this call must stay after GetServList.
            EgProc.GetClctList(ref clctList, ref servList);
            EgProc.GetDsetList(ref dsetList);
            EgProc.GetMboxList(ref mboxList);
            tabTag.DataContext = tagList;
            tabContainer.DataContext = servList;
            tabCollector.DataContext = clctList;
            tabDataset.DataContext = dsetList;
            tabMailbox.DataContext = mboxList;

            // DispatcherTimer ticks run on the UI thread, so every periodic update of the bound
            // lists happens on the same thread that closing uses.
            timerTag.Tick += (s, e) => EgProc.UpdateTagsVal(ref tagList);
            timerContainer.Tick += (s, e) => EgProc.UpdateContainersVal(ref servList);
            timerCollector.Tick += (s, e) => EgProc.UpdateCollectorVal(ref clctList);
            timerDataset.Tick += (s, e) => EgProc.UpdateDsetTagsVal(ref dsetList);
            timerMailbox.Tick += (s, e) => EgProc.UpdateMboxVal(ref mboxList);
            // Intervals are set before any Start. A DispatcherTimer's default Interval is zero,
            // which would make it tick as often as the dispatcher allows.
            SetInterval();
            timerTag.Start();
            timerContainer.Start();
            timerCollector.Start();
            timerDataset.Start();
            timerMailbox.Start();
        }

        private void SetInterval()
        {
            timerTag.Interval = TimeSpan.FromMilliseconds(Intv.IntvTag);
            timerContainer.Interval = TimeSpan.FromMilliseconds(Intv.IntvContainer);
            timerCollector.Interval = TimeSpan.FromMilliseconds(Intv.IntvCollector);
            timerDataset.Interval = TimeSpan.FromMilliseconds(Intv.IntvDataset);
            timerMailbox.Interval = TimeSpan.FromMilliseconds(Intv.IntvMailbox);
        }

        /// <summary>
        /// Called on 101, on the engine's message thread. BeginInvoke: the window closes on its
        /// own thread, where closing finalises the API (EgFinalize does not wait for the message
        /// thread).
        /// </summary>
        public void Stop()
        {
            try
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.Close();
                }));
            }
            catch (Exception ex) { EgProc.LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message); }
        }

        /// <summary>
        /// SettingWindow closes only with valid intervals; the timers take them afterwards.
        /// </summary>
        private void SettingButton_Click(object sender, RoutedEventArgs e)
        {
            // The same Intv instance is handed over, so the dialog's edits are what SetInterval
            // reads afterwards.
            SettingWindow win = new SettingWindow(Intv);
            win.Owner = this;
            win.ShowDialog();
            SetInterval();
        }

        /// <summary>
        /// Writes the list of the shown tab.
        /// </summary>
        private void CsvButton_Click(object sender, RoutedEventArgs e)
        {
            // Cases 0 to 4 must match the order of the tabs in tabList. Any other index, such as
            // -1 when no tab is selected, writes nothing.
            switch (tabList.SelectedIndex)
            {
                case 0: CsvUtil.WriteCsv("Tag_", tagList.GetCsvOutData()); break;
                case 1: CsvUtil.WriteCsv("Container_", servList.GetCsvOutData()); break;
                case 2: CsvUtil.WriteCsv("Collector_", clctList.GetCsvOutData()); break;
                case 3: CsvUtil.WriteCsv("Dataset_", dsetList.GetCsvOutData()); break;
                case 4: CsvUtil.WriteCsv("Mailbox_", mboxList.GetCsvOutData()); break;
            }
        }

        private void TagDetailButton_Click(object sender, RoutedEventArgs e)
        {
            TagDetailWindow win = new TagDetailWindow(EgProc);
            // When no row is selected, SelectedItem is null and the dialog opens with a null
            // DataContext.
            win.DataContext = gridTag.SelectedItem;
            win.Owner = this;
            win.ShowDialog();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // The timers stop first, so no tick can call into EgProc after KillService,
                // EgFinalize or Release.
                timerTag.Stop();
                timerContainer.Stop();
                timerCollector.Stop();
                timerDataset.Stop();
                timerMailbox.Stop();
                // The order is service, then API finalize, then Release. If one step throws, the
                // exception is logged, the later steps are skipped, and the close still goes ahead
                // because Cancel is never set.
                EgProc.KillService();
                EgProc.EGAPI.EgFinalize();
                EgProc.Release();
            }
            catch (Exception ex) { EgProc.LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message); }
        }
    }
}
