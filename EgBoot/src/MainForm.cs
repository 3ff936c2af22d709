/*
 * Hosts the engine connection for the boot service. The constructor creates the engine API and the
 * definition-file converter, passing the log mailbox record to the converter by reference.
 * Initialize then reads the XML file next to the executable and initialises the engine; on success
 * it creates tags, the log mailbox, boot tags, a one-shot trigger timer and a per-second
 * heartbeat. From then on UserMessageHandler routes engine messages to the stop, convert and
 * reload handlers. Each shutdown path (the tray menu, a stop message, form closing) goes through
 * CloseProcess, which deletes the log mailbox before finalising the engine.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Threading.Tasks;

using RTedge;

namespace EgBoot
{
    /// <summary>
    /// Tray-resident form that starts the engine, publishes heartbeat tags and dispatches engine
    /// messages to the handlers below.
    /// </summary>
    public class MainForm : Form
    {
        //--------------------------------
        // RT-edgeオブジェクト
        //--------------------------------
        private edge_API EGAPI;

        //--------------------------------
        // 変換クラス
        //--------------------------------
        private MnConvertDefFile CNV;

        //--------------------------------
        // メイルボックスデータ
        //--------------------------------
        private edge_API.RTCDMEMINFO m_LogMBoxInfo;

        //--------------------------------
        // 稼働状態
        //--------------------------------
        private uint Live = 0;


        /// <summary>
        /// EDGE_VER_* are packed into the EdgeVersion tag, so each minor and revision part must
        /// stay below 10.
        /// </summary>
        public const ushort EDGE_VER_MAJOR = 3;
        public const ushort EDGE_VER_MINOR = 8;
        public const ushort EDGE_VER_REVISION = 3;
        /// <summary>
        /// Countdown shared by the trigger timer handler and ConvertXml2ObjAsync; both set it to
        /// 60000, and the Elapsed handler steps it down to zero in steps of 1000.
        /// </summary>
        public ushort limitEntryDist = 0;

        /// <summary>
        /// Owns the tray icon and context menu created in InitializeComponent, so Dispose releases
        /// them together.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Tray icon that carries the exit menu; both stop paths hide it explicitly before calling
        /// Application.Exit.
        /// </summary>
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        /// <summary>
        /// Only item in the tray menu; its Click is wired to 終了ToolStripMenuItem_Click.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem 終了ToolStripMenuItemEnd;
        private System.Windows.Forms.Label label1;

        /// <summary>
        /// System.Timers timer, so Elapsed runs on a thread-pool thread rather than the UI thread;
        /// AutoReset keeps its default of true, which is why its handler turns the timer off
        /// itself.
        /// </summary>
        private System.Timers.Timer lastTagTrigEntry = new System.Timers.Timer(1000);


        //////////////////////////////////////////////
        // Functions
        //////////////////////////////////////////////
        public MainForm()
        {
            // Runs first so notifyIcon1 exists before Initialize registers the message callback,
            // which can reach fnStop.
            InitializeComponent();

            //--------------------------------
            // RT-edgeオブジェクト作成
            //--------------------------------
            EGAPI = new edge_API();

            //--------------------------------
            // 変換クラス作成
            //--------------------------------
            CNV = new MnConvertDefFile(ref EGAPI, ref m_LogMBoxInfo);


            // Engine start-up runs inside the constructor, so any error message boxes appear
            // before the form is ever shown.
            Initialize();
        }

        /// <summary>
        /// The order matters: the XML must be read before InitEgBootXml and EgInit use it, and
        /// tags, the mailbox and the timers are only created after EgInit succeeds. Any exception
        /// ends startup with one message box and leaves whatever was already set up in place.
        /// </summary>
        private void Initialize()
        {
            try
            {
                //--------------------------------
                // xml ファイル名
                //--------------------------------
                string fileName = Path.ChangeExtension(Assembly.GetEntryAssembly().Location, ".xml");

                //--------------------------------
                // xml ファイル読み込み
                //--------------------------------
                RTedgeXmlObj.RTedge eg = CNV.ReadXmlFile(fileName);

                //--------------------------------
                // RT-edge初期化
                //--------------------------------
                int res = CNV.InitEgBootXml(eg);
                // A nonzero result is only reported; startup still goes on to EgInit.
                if (res != 0)
                {
                    // The code is shown as eight lowercase hex digits; for example, -1 appears as
                    // 0xffffffff.
                    MessageBox.Show("Failed to initialize." + Environment.NewLine + 
                                    "Please check the environment." + Environment.NewLine + 
                                    "EgInit error: 0x" + res.ToString("x8"), "EgBoot error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                //--------------------------------
                // RT-edge初期化
                //--------------------------------
                edge_API.EDGECONFIG c_egf = EGAPI.EDGE_CONFIG_DEFAULT;
                // Starts from the default engine configuration and changes only two fields:
                // bReadXmlF is set to 0 and the message callback is set.
                c_egf.bReadXmlF = 0;

                // Engine messages from other services reach UserMessageHandler through this
                // callback.
                c_egf.mInstMessFunc = UserMessageHandler;

                // res is reused, so the InitEgBootXml result is overwritten here and only EgInit's
                // result decides the branch below.
                res = EGAPI.EgInit(c_egf);
                // Tags, the log mailbox, boot tags, tag triggers and the heartbeat are set up only
                // when EgInit returns 0.
                if (res != 0)
                {
                    // The failure goes to the system log as well as a dialog. The form still
                    // starts, but with no tags, mailbox or heartbeat.
                    edge_FW._PrintSysLog("EgBoot", "ERR", "Failed to initialize. Please check the environment.");
                    MessageBox.Show("Failed to initialize." + Environment.NewLine +
                                    "Please check the environment." + Environment.NewLine + 
                                    "EgInit error: 0x" + res.ToString("x8"), "EgBoot error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    //--------------------------------
                    // タグ追加
                    //--------------------------------
                    EgBootTagAdd();

                    //--------------------------------
                    // メイルボックス作成
                    //--------------------------------
                    CNV.StartEgLog(eg);
                    
                    //--------------------------------
                    // BOOTタグ作成
                    //--------------------------------
                    CNV.ConvertEgBootXml2Obj(eg);
                            
                    //--------------------------------
                    // TAGトリガ初期化
                    //--------------------------------

                    TagTrigTimerInit();

                    //--------------------------------
                    // Timer作成、開始
                    //--------------------------------
                    System.Windows.Forms.Timer aTimer = new System.Windows.Forms.Timer();
                    aTimer.Interval = 1000;
                    // Forms timer, so Tick runs on the UI thread; Live rises by one per second and
                    // wraps to 0 after uint.MaxValue.
                    aTimer.Tick += new EventHandler((ss, ee) => { EGAPI.EgTagWrite("SERVICE.EgBoot.Live", ++Live); EGAPI.EgTagWrite("SERVICE.EgBoot.Run", true); });
                    // aTimer is kept only in this local, so no other member can stop or dispose
                    // it.
                    aTimer.Enabled = true;
                }

                //--------------------------------
                // 終了ログ出力
                //--------------------------------
                edge_FW._PrintSysLog("EgBoot", "DBG", "Initialize Finished.");
            }
            catch (Exception ex) {
                // Any exception from the steps above ends up here. The remaining steps, such as
                // the heartbeat, are skipped, but the constructor still finishes normally.
                MessageBox.Show("Failed to initialize." + Environment.NewLine + ex.Message, "EgBoot error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Wired to Load in InitializeComponent but does nothing; all startup work runs in the
        /// constructor.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Creates the two system tags. EdgeVersion is written once with the packed version number,
        /// while LogLostCnt is only created here. Exceptions are swallowed, so a failed create does
        /// not stop the later startup steps.
        /// </summary>
        private void EgBootTagAdd()
        {
            try
            {
                EGAPI.EgTagCreate("EDGESYSTEM.EdgeVersion", (ushort)edge_API.EgTagDataType.TYPE_UINT16, 1, "", "RT-edge version");
                // Example: 3 * 100 + 8 * 10 + 3 = 383.
                EGAPI.EgTagWrite("EDGESYSTEM.EdgeVersion", (ushort)(EDGE_VER_MAJOR * 100 + EDGE_VER_MINOR * 10 + EDGE_VER_REVISION));
                EGAPI.EgTagCreate("EDGESYSTEM.LogLostCnt", (ushort)edge_API.EgTagDataType.TYPE_UINT32, 4, "", "LogMsg Lost Count");
            }
            catch (Exception) {
            }

        }


        /// <summary>
        /// Does the same steps as the tray menu handler: the engine is released first, then the
        /// icon is hidden and the message loop exits.
        /// </summary>
        private void fnStop()
        {
            CloseProcess();
            // The tray icon is hidden before exit so it does not linger in the notification area.
            notifyIcon1.Visible = false;
            Application.Exit();
        }

        /// <summary>
        /// Also runs after Application.Exit closes the form, so CloseProcess can run twice on a
        /// stop; its errors are swallowed.
        /// </summary>
        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            CloseProcess();
        }

        /// <summary>
        /// Runs on a thread-pool thread; the sender learns of completion only through
        /// MESS_CONVERTXML_END.
        /// </summary>
        private async Task ConvertXml2ObjAsync(String senderName, Byte[] paramArray)
        {
            // ParamArray：BOOTタグ情報
            await Task.Run(() =>
            {
                // Converts the BOOT tag data sent by senderName; this has to finish before
                // triggers are re-attached below.
                CNV.ConvertXml2Obj(senderName, paramArray);
                // Resets the countdown to the same 60000 start value TagTrigTimerInit uses.
                this.limitEntryDist = 60000;
                // Here triggers are re-attached with false, unlike the true passed by the startup
                // timer, and only when the converter holds at least one.
                if (CNV.ListTagTriggers.Count > 0)
                {
                    CNV.AttachServiceTagTrigger(false);
                }
                // The reply goes back to senderName, names this service as the sender and carries
                // a null parameter array.
                EGAPI.EgMailboxSendSC(senderName, EGAPI.EGFW.ServiceName, (int)EGDEFINE.emMessageDefine.MESS_CONVERTXML_END, null);
            }
            );
        }

        /// <summary>
        /// Writes configured default values back to their tags and replies with the last nonzero
        /// write result, or 0; with -1 when an exception stops it.
        /// </summary>
        private void ReloadTagDefaultValues(String senderName, Byte[] paramArray)
        {
            // ercd starts at 0, so a run where every write succeeds, or where nothing is written,
            // replies with 0.
            int res = 0;
            int ercd = 0;
            UInt32 woGroup = 0;

            try
            {
                // A null or too-short paramArray is not an error: _param stays as newly
                // constructed and the loop still runs with it.
                SETDEFAULTVALUEDESC _param = new SETDEFAULTVALUEDESC();
                // Held in an object variable because fnByToObj fills a ref object; the filled
                // value is cast back into _param.
                object _paramobj = _param;

                // ParamArray：SETDEFAULTVALUEDESC
                if (paramArray != null && paramArray.Length >= (egCommonFunc.fngetSizeOf(_param)))
                {
                    egCommonFunc.fnByToObj(paramArray, ref _paramobj);
                    _param = (SETDEFAULTVALUEDESC)_paramobj;
                }

                // タグ値毎にループ
                foreach (MnConvertDefFile.TagVal wkTagVal in CNV.TagVals)
                {
                    // タグ値がブランクの場合無視
                    if (wkTagVal.Value == null || wkTagVal.Value.Length == 0)
                    {
                        continue;
                    }

                    // 対象グループ存在チェック
                    if (_param.byTarget != 0)
                    {
                        // With a target group set, tags that have no init group are skipped.
                        if (wkTagVal.InitGroup == null || wkTagVal.InitGroup == "")
                        {
                            continue;
                        }

                        // 比較用 初期設定グループを UInt32 に変換
                        woGroup = CUtility.fStringToUshort(wkTagVal.InitGroup);
                        // 対象グループ存在チェック
                        if (_param.woGroup != woGroup)
                        {
                            // Example: with woGroup 2 in the request, a tag whose InitGroup
                            // converts to 2 is written, and one that converts to 3 is skipped.
                            continue;
                        }
                    }

                    object wkTagValData;

                    // タグデータタイプごとにデータ型を変更する
                    // 比較用
                    // TAGデータタイプを数値に変換。
                    // 文字列とstringの比較は遅いらしい。
                    switch (CUtility.fStringToUshort(wkTagVal.Type))
                    {
                        // Each type code picks the matching CUtility parser. The resulting object
                        // is what EgTagWrite receives, so its runtime type follows the tag's
                        // declared type.
                        case (ushort)edge_API.EgTagDataType.TYPE_BOOL: wkTagValData = CUtility.fStringToBool(wkTagVal.Value); break;
                        case (ushort)edge_API.EgTagDataType.TYPE_CHAR: wkTagValData = CUtility.fStringToChar(wkTagVal.Value); break;
                        case (ushort)edge_API.EgTagDataType.TYPE_INT8: wkTagValData = CUtility.fStringToSbyte(wkTagVal.Value); break;
                        case (ushort)edge_API.EgTagDataType.TYPE_INT16: wkTagValData = CUtility.fStringToShort(wkTagVal.Value); break;
                        case (ushort)edge_API.EgTagDataType.TYPE_INT32: wkTagValData = CUtility.fStringToInt(wkTagVal.Value); break;
                        case (ushort)edge_API.EgTagDataType.TYPE_INT64: wkTagValData = CUtility.fStringToLong(wkTagVal.Value); break;
                        case (ushort)edge_API.EgTagDataType.TYPE_UINT8: wkTagValData = CUtility.fStringToByte(wkTagVal.Value); break;
                        case (ushort)edge_API.EgTagDataType.TYPE_UINT16: wkTagValData = CUtility.fStringToUshort(wkTagVal.Value); break;
                        case (ushort)edge_API.EgTagDataType.TYPE_UINT32: wkTagValData = CUtility.fStringToUint(wkTagVal.Value); break;
                        case (ushort)edge_API.EgTagDataType.TYPE_UINT64: wkTagValData = CUtility.fStringToUlong(wkTagVal.Value); break;
                        case (ushort)edge_API.EgTagDataType.TYPE_FLOAT: wkTagValData = CUtility.fStringToFloat(wkTagVal.Value); break;
                        case (ushort)edge_API.EgTagDataType.TYPE_DOUBLE: wkTagValData = CUtility.fStringToDouble(wkTagVal.Value); break;
                        case (ushort)edge_API.EgTagDataType.TYPE_DATE: wkTagValData = CUtility.fStringToDateTime(wkTagVal.Value); break;
                        // Strings pass through unchanged and are later sent through
                        // EgTagWriteString instead of EgTagWrite.
                        case (ushort)edge_API.EgTagDataType.TYPE_STRING: wkTagValData = wkTagVal.Value; break;
                        // An unknown type is logged here and then logged again as invalid data
                        // below before the tag is skipped.
                        default:
                            // 未定義のタグデータタイプ
                            edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "ERR", "ReloadAllTagDefaultValues -> TAG Invalid type setting. Name : {0}, Type : {1}", wkTagVal.Name, wkTagVal.Type);
                            wkTagValData = null;
                            break;
                    }

                    // 値データ有効チェック
                    if (wkTagValData == null)
                    {
                        // Skipped tags do not change ercd, so they never affect the reply code.
                        edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "ERR", "ReloadAllTagDefaultValues -> EgTagWrite Value is Invalid Data. Name : {0}, Value : {1}, Type : {2}", wkTagVal.Name, wkTagVal.Value, wkTagVal.Type);
                        continue;
                    }

                    // 文字列TYPEのみ別関数サポート
                    if (CUtility.fStringToUshort(wkTagVal.Type) == (ushort)edge_API.EgTagDataType.TYPE_STRING)
                    {
                        // Type is parsed a second time here to route strings to the string write
                        // call.
                        res = EGAPI.EgTagWriteString(wkTagVal.Name, (string)wkTagValData);
                    }
                    else
                    {
                        res = EGAPI.EgTagWrite(wkTagVal.Name, wkTagValData);
                    }

                    // リターンコードチェック
                    if (res != 0)
                    {
                        // Only the most recent failure code is kept for the reply.
                        ercd = res;
                        edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "ERR", "ReloadAllTagDefaultValues -> EgTagWrite Error. Name : {0}, state : {1}", wkTagVal.Name, res.ToString());
                    }
                }

                // レスポンス送信
                EGAPI.EgMailboxSendSC(senderName, EGAPI.EGFW.ServiceName, (int)EGDEFINE.emMessageDefine.MESS_EGBOOT_RELOAD_DVAL_END, BitConverter.GetBytes(ercd));
            }
            catch (Exception ex)
            {
                // An exception stops the loop part-way: tags written before it keep their new
                // values, while the reply reports -1.
                edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "FER", "ReloadAllTagDefaultValues : {0}", ex.Message);
                EGAPI.EgMailboxSendSC(senderName, EGAPI.EGFW.ServiceName, (int)EGDEFINE.emMessageDefine.MESS_EGBOOT_RELOAD_DVAL_END, BitConverter.GetBytes(-1));
            }
        }


        //////////////////////////////////////////////
        // RT-edge固有処理
        //////////////////////////////////////////////
        public int UserMessageHandler(string senderName, Int32 messNo, byte[] paramArray)
        {   
            try
            {
                // res is never reassigned, so the callback returns 0 unless an exception escapes a
                // synchronous handler, in which case it returns -1.
                int res = 0;

                switch (messNo)
                {
                    // fnStop finalises the engine and exits the application from inside this
                    // callback.
                    case (int)EGDEFINE.emMessageDefine.MESS_SERVICE_STOP:       fnStop();                                   break;
                    // Not awaited: the handler returns before conversion ends, and exceptions
                    // inside the task do not reach the catch below.
                    case (int)EGDEFINE.emMessageDefine.MESS_CONVERTXML_2OBJ:    ConvertXml2ObjAsync(senderName, paramArray);break;
                    // Runs synchronously, so the callback returns only after every tag has been
                    // written and the reply sent.
                    case (int)EGDEFINE.emMessageDefine.MESS_EGBOOT_RELOAD_DVAL: ReloadTagDefaultValues(senderName, paramArray); break;
                    // Unknown message numbers are ignored and still return 0.
                    default: break;
                }
                return res;
            }
            catch (Exception) { return -1; }
        }

        /// <summary>
        /// One-shot timer: the first Elapsed, about 1 s after start, attaches tag triggers with
        /// true and then disables itself.
        /// </summary>
        private void TagTrigTimerInit()
        {
            // Countdown start value; 60000 takes 60 steps of 1000 to reach zero.
            this.limitEntryDist = 60000;
            //--------------------------------
            // ignore to mass entry
            //--------------------------------
            lastTagTrigEntry.Elapsed += new System.Timers.ElapsedEventHandler((object sender, System.Timers.ElapsedEventArgs e) =>
            {
                // The loop ends only when limitEntryDist equals zero exactly, so the start value
                // must be a multiple of 1000.
                bool remainTimeLoop = true;
                // The loop has no sleep, so it finishes at once and adds no delay beyond the timer
                // interval.
                while(remainTimeLoop){
                    this.limitEntryDist -= 1000;
                    if (this.limitEntryDist == 0) { remainTimeLoop = false; }
                }

                // If no triggers were collected, nothing is attached, but the timer still turns
                // itself off below.
                if (CNV.ListTagTriggers.Count > 0)
                {
                    CNV.AttachServiceTagTrigger(true);
                }
                // Needed because AutoReset is true by default; without this line the handler would
                // attach triggers again every second.
                lastTagTrigEntry.Enabled = false;
                return;
            }
            );

            //--------------------------------
            // Start Timer
            //--------------------------------
            lastTagTrigEntry.Start();
        }


        //--------------------------------
        // coreの停止
        //--------------------------------
        private void 終了ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Same order as fnStop: the engine is released before the icon is hidden and the
            // message loop exits.
            CloseProcess();
            notifyIcon1.Visible = false;
            Application.Exit();
        }

        //--------------------------------
        // 終了処理
        //--------------------------------
        private void CloseProcess()
        {
            // The log mailbox is deleted before EgFinalize, while the engine is still up.
            try
            {
                // If EgMailboxDelete throws, EgFinalize is skipped for this call and the exception
                // is discarded, so a repeated call after shutdown shows no error.
                EGAPI.EgMailboxDelete(CNV.m_LogMBoxInfo);
                // 終了
                EGAPI.EgFinalize();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Releases the tray icon and menu through components, which removes the icon from the
        /// notification area; the engine is not touched here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The tray icon is visible with its exit menu from construction on, and the form itself
        /// starts minimized with a single label.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.終了ToolStripMenuItemEnd = new System.Windows.Forms.ToolStripMenuItem();
            this.label1 = new System.Windows.Forms.Label();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "RT-edge";
            this.notifyIcon1.Visible = true;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.終了ToolStripMenuItemEnd});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(99, 26);
            // 
            // 終了ToolStripMenuItemEnd
            // 
            this.終了ToolStripMenuItemEnd.Name = "終了ToolStripMenuItemEnd";
            this.終了ToolStripMenuItemEnd.Size = new System.Drawing.Size(98, 22);
            this.終了ToolStripMenuItemEnd.Text = "終了";
            this.終了ToolStripMenuItemEnd.Click += new System.EventHandler(this.終了ToolStripMenuItem_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(67, 26);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(42, 12);
            this.label1.TabIndex = 1;
            this.label1.Text = "EgBoot";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(184, 68);
            this.Controls.Add(this.label1);
            this.Name = "MainForm";
            this.Text = "EgBoot";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
