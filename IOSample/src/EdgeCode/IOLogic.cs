/*
 * Runs an RT-edge service process that writes its own status tags and, when triggered, reads one
 * input tag and raises an event with the value it read. InitService registers MsgHandler with
 * EgInit, loads Mode and Cycle, creates the write-test tag, and then starts two loops that share
 * STATE. The first is a thread-pool loop that, every Cycle milliseconds, increments Live, re-reads
 * the properties, kicks the output semaphore in AUTO mode while running, and rewrites the
 * indicators. The second is an output loop that waits on that semaphore, reads InputTagName and
 * raises mRefreshEvent. Messages start, pause or stop the service, or kick the output in SEMIAUTO
 * and MANUAL modes; shutdown is KillService followed by Release.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

using RTedge;

/// <summary>
/// ã¦ã¼ã¶ã¼ã³ã¼ãé¨ åãµã³ãã«ã³ã¼ã IOã¹ãã¼ã¿ã¹å¤æã³ã³ãã­ã¼ã« RT-edgeå¶å¾¡ãã­ã»ã¹
/// </summary>
namespace EdgeCode
{
    /// <summary>
    /// Tag names, mode codes and defaults shared by the service code; the names edgeCode builds by
    /// concatenation give the same strings, e.g. "SERVICE." + SERVICENAME + ".Status" equals
    /// IND_MYSERV_STATUS.
    /// </summary>
    public static class EDGECONST
    {
        /// <summary>
        /// ãµã¼ãã¹åï¼Windowsãµã¼ãã¹åï¼å¿è¦
        /// </summary>
        /// <remarks>
        /// Windowsãµã¼ãã¹å "RT-edgeå¶å¾¡ãã­ã»ã¹"åã¨åãã«ããã¨
        /// </remarks>
        public const string SERVICENAME = "IOSample";
        /// <summary>
        /// ãã­ã»ã¹ç¶æ
        /// </summary>
        public const string IND_MYSERV_STATUS = "SERVICE.IOSample.Status";
        /// <summary>
        /// Values held in STATE.State and written to the Status tag: InitService sets it up and
        /// KillService sets it down.
        /// </summary>
        public const bool SERVICE_UP = true;
        public const bool SERVICE_DOWN = false;
        /// <summary>
        /// ã¨ã©ã¼æå
        /// </summary>
        public const string IND_MYSERV_ERROR = "SERVICE.IOSample.Error";
        /// <summary>
        /// å¶å¾¡ç¶æ
        /// </summary>
        public const string IND_MYSERV_RUN = "SERVICE.IOSample.Run";
        /// <summary>
        /// ãªãã¼ã«ã¦ã³ã
        /// </summary>
        public const string IND_MYSERV_LIVE = "SERVICE.IOSample.Live";
        /// <summary>
        /// åä½ã¢ã¼ã
        /// </summary>
        public const string PROP_MYSERV_MODE = "SERVICE.IOSample.Mode";
        /// <summary>
        /// Codes compared against STATE.Mode: AUTO is kicked from the cycle loop, while SEMIAUTO
        /// and MANUAL are kicked only when message 104 arrives.
        /// </summary>
        public const int MODE_AUTO = 1;
        public const int MODE_SEMIAUTO = 2;
        public const int MODE_MANUAL = 3;
        public const int DEFAULT_MODE = MODE_AUTO;
        /// <summary>
        /// å¨æ
        /// </summary>
        public const string PROP_MYSERV_CYCLE = "SERVICE.IOSample.Cycle";
        /// <summary>
        /// Cycle in milliseconds used when the Cycle tag can't be read; it is passed straight to
        /// Thread.Sleep.
        /// </summary>
        public const int DEFAULT_CYCLE = 500;
        /// <summary>
        /// Same string as the tag CreateServiceTags creates and MainWindow writes from its output
        /// button.
        /// </summary>
        public const string PROP_MYSERV_WRITETEST = "SERVICE.IOSample.WriteTest";
    }
    /// <summary>
    /// ãµã¼ãã¹ãã­ã»ã¹æ§é­
    /// </summary>
    public class edgeCode
    {
        /// <summary>
        /// Signature of the close callback that MsgHandler calls on the service-stop message in
        /// place of KillService.
        /// </summary>
        public delegate void CallbackMainClose();
        public delegate void RefreshInputValueEventHandler(object sender, RefreshValueInputEventArgs e);

        /// <summary>
        /// ãµã¼ãã¹æ©è½ {1} ãªã½ã¼ã¹
        /// </summary>
        public RTedge.edge_API EGAPI;
        /// <summary>
        /// ãµã¼ãã¹æ©è½ {1} æ§é­ä½
        /// </summary>
        public MYSTATE STATE;
        /// <summary>
        /// { 2 } ãªã½ã¼ã¹
        /// </summary>
        private CancellationTokenSource mThreadAutoTS;
        /// <summary>
        /// { 2 } ãªã½ã¼ã¹
        /// </summary>
        private CancellationTokenSource mThreadOutServiceTS;
        /// <summary>
        /// When non-null, service-stop messages go to this callback, which then owns shutting the
        /// service down.
        /// </summary>
        public CallbackMainClose mInstMainClose;
        /// <summary>
        /// Tag the output loop reads on each kick; InitService sets it from its argument.
        /// </summary>
        public string InputTagName;
        /// <summary>
        /// Raised from the output loop with each value read from InputTagName.
        /// </summary>
        public event RefreshInputValueEventHandler mRefreshEvent;

        #region æ§é­ä½å®ç¾©

        /// <summary>
        /// ãµã¼ãã¹æ©è½ {1} æ§é­ä½
        /// </summary>
        public class MYSTATE
        {
            /// <summary>
            /// UpdateIndicator writes State, Run, Live and Error to their tags; GetProperty
            /// refreshes Mode and Cycle from their tags.
            /// </summary>
            public bool State;
            public bool Run;
            public bool Error;
            public uint Live;
            public UInt64 StartTime;
            public byte Mode;
            public uint Cycle;
            /// <summary>
            /// Created by InitService with initial count 0 and maximum 1, so at most one kick can
            /// be pending at a time.
            /// </summary>
            public SemaphoreSlim hOutTrigSem;

            /// <summary>
            /// ã³ã³ã¹ãã©ã¯ã¿ï¼åæè¨å®å¥ãï¼
            /// </summary>
            public MYSTATE()
            {
                State = false;
                Run = false;
                Error = false;
                Live = 0;
                StartTime = 0;
                Mode = EDGECONST.DEFAULT_MODE;
                // Holds only until InitService calls GetProperty, which replaces it with the tag
                // value or DEFAULT_CYCLE (500).
                Cycle = 1000;
                hOutTrigSem = null;
            }
        }
        #endregion

        /// <summary>
        /// Serializes MsgHandler so that two messages are never handled at once.
        /// </summary>
        private object WMLOCK = new object();

        /// <summary>
        /// ã³ã³ã¹ãã©ã¯ã¿ï¼ãã­ã»ã¹æ§é­çæï¼
        /// </summary>
        public edgeCode()
        {
            //ãµã¼ãã¹æ©è½åæå
            EGAPI = new RTedge.edge_API();
            // Run and State start false and the semaphore starts null; InitService must run before
            // KickOutput can signal anything.
            STATE = new MYSTATE();
        }

        //=====================================  é¢æ°å®ç¾©é å  =======================================================
        #region äºæ³å¤åé¨é¢æ°å®ç¾©

        private void NotifyRefreshValue(uint value)
        {
            //ã¤ãã³ãçºè¡
            if (mRefreshEvent != null)
            {
                // Handlers run synchronously in the output loop, so a slow handler delays that
                // loop's next wait.
                mRefreshEvent(this, new RefreshValueInputEventArgs(value));
            }
        }

        /// <summary>
        /// Signals the output loop to do one read. Because the semaphore's maximum is 1, a kick
        /// while another is pending throws SemaphoreFullException, and before InitService the
        /// semaphore is null. Both exceptions are caught and only logged, so extra kicks merge into
        /// one.
        /// </summary>
        private void KickOutput()
        {
            try
            {
                STATE.hOutTrigSem.Release();
            }
            catch (Exception ex)
            {
                LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// ãµã¼ãã¹ãã­ã»ã¹ïçãµã¼ãã¹ç®¡çç¨ã®ã¿ã°ä½æï¼å¿è¦ã«å¿ãã¦ï¼
        /// </summary>
        /// <returns>ã¨ã©ã¼ç®æãªãï¼æ­£å¸¸ æ­£ä¸æon ã¨ã©ã¼è² </returns>
        public int CreateServiceTags()
        {
            try
            {
                // Results are ORed into reason, so any failing call leaves it non-zero; with a
                // single call here it is that call's status, and an exception returns -1.
                int reason = 0;
                //ã­ã¥ã¡ã³ãåã®ãªã½ã¼ã¹ç®¡çç¨ã¿ã°ä½æï¼ åï¼sample_tag_s forç¨ã®ã¿ã°ã¨ãã¦æå­åSERVICE.{ãµã¼ãã¹å}.WriteTestãã§ä½æï¼
                reason = reason |
                    EGAPI.EgTagCreate("SERVICE." + EDGECONST.SERVICENAME + ".WriteTest", (ushort)RTedge.edge_API.EG_DATATYPE.EG_UINT32, (ushort)(RTedge.edge_API.EG_ATTRIBUTE.EG_ATT_RDWR | RTedge.edge_API.EG_ATTRIBUTE.EG_ATT_WRONCE), "", "for write test tag");

                return reason;
            }
            catch (Exception ex)
            {
                LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// ãµã¼ãã¹ãã­ã»ã¹ï¼ãµã¼ãã¹ç®¡çç¨ã®ã¿ã°æ´æ°ï¼ä¸åº¦ãã®ã¿å¼ã³åºãï¼
        /// </summary>
        /// <returns>ã¨ã©ã¼ç®æãªãï¼æ­£å¸¸ æ­£ä¸æon ã¨ã©ã¼è² </returns>
        public int UpdateIndicator()
        {
            try
            {
                // The four writes are ORed together: 0 means every write succeeded, but merged
                // non-zero codes can't be told apart. Each call sends the current STATE values, so
                // later changes reach the tags only on the next call.
                return 0
                    | EGAPI.EgTagWrite("SERVICE." + EDGECONST.SERVICENAME + ".Status", STATE.State)
                    | EGAPI.EgTagWrite("SERVICE." + EDGECONST.SERVICENAME + ".Run", STATE.Run)
                    | EGAPI.EgTagWrite("SERVICE." + EDGECONST.SERVICENAME + ".Live", STATE.Live)
                    | EGAPI.EgTagWrite("SERVICE." + EDGECONST.SERVICENAME + ".Error", STATE.Error);
            }
            catch (Exception ex)
            {
                LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// ãµã¼ãã¹ãã­ã»ã¹ï¼ãµã¼ãã¹ãã­ãã£ã¼ã®åå¾ï¼
        /// </summary>
        /// <returns>ã¨ã©ã¼ç®æãªãï¼æ­£å¸¸ æ­£ä¸æon ã¨ã©ã¼è² </returns>
        public int GetProperty()
        {
            try
            {
                object data = null;

                // The same variable is reused for both reads; each successful read replaces its
                // value.
                if (EGAPI.EgTagRead("SERVICE." + EDGECONST.SERVICENAME + ".Mode", ref data, false) == 0)
                {
                    // The unboxing cast needs the tag to hold a byte. Any other boxed type throws
                    // and returns -1 before Cycle is read, leaving both fields as they were.
                    STATE.Mode = (byte)data;
                }
                else
                {
                    // A failed read falls back to the default instead of keeping the previous
                    // value, so an unreadable Mode tag reverts to AUTO.
                    STATE.Mode = EDGECONST.DEFAULT_MODE;
                }

                if (EGAPI.EgTagRead("SERVICE." + EDGECONST.SERVICENAME + ".Cycle", ref data, false) == 0)
                {
                    // Needs a boxed uint, as Mode above needs a byte.
                    STATE.Cycle = (uint)data;
                }
                else
                {
                    STATE.Cycle = EDGECONST.DEFAULT_CYCLE;
                }

                // Returns 0 even when both reads failed and the defaults were used.
                return 0;
            }
            catch (Exception ex)
            {
                LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// ãµã¼ãã¹ãã­ã»ã¹ï¼å¿ç­
        /// </summary>
        /// <returns>ã¨ã©ã¼ç®æãªãï¼æ­£å¸¸ æ­£ä¸æon ã¨ã©ã¼è²ï¼0ï¼</returns>
        public int StartService()
        {
            try
            {
                // Run is written at once instead of waiting for the cycle loop's next
                // UpdateIndicator; the write result is ignored and 0 is returned.
                STATE.Run = true;
                UpdateIndicator();
                return 0;
            }
            catch (Exception ex)
            {
                LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// ãµã¼ãã¹ãã­ã»ã¹ï¼åæ­¢
        /// </summary>
        /// <returns>ã¨ã©ã¼ç®æãªãï¼æ­£å¸¸ æ­£ä¸æon ã¨ã©ã¼è²ï¼0ï¼</returns>
        public int PauseService()
        {
            try
            {
                // Clearing Run stops AUTO kicks from the cycle loop, but both loops keep running
                // and message 104 still kicks in SEMIAUTO and MANUAL modes.
                STATE.Run = false;
                UpdateIndicator();
                return 0;
            }
            catch (Exception ex)
            {
                LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// ãµã¼ãã¹ãã­ã»ã¹ï¼åä½éå§
        /// </summary>
        /// <returns>ã¨ã©ã¼ç®æãªãï¼æ­£å¸¸ æ­£ä¸æon ã¨ã©ã¼è²ï¼0ï¼</returns>
        public int InitService(string inputTagName)
        {
            try
            {
                int reason = 0;

                LOG("[LOG] Start " + EDGECONST.SERVICENAME + " Service");

                //ä¸è¬ãµã¼ãé¢é£åæåï¼ RT-edgeï¼
                RTedge.edge_API.EDGECONFIG egconf = EGAPI.EDGE_CONFIG_DEFAULT;
                // EgInit receives the default config with only the message handler replaced.
                egconf.mInstMessFunc = new RTedge.edge_API.InstanceMessageHandler(MsgHandler);
                // Registers MsgHandler so that messages reach this instance; a failure only
                // produces a warning, and setup goes on.
                reason = EGAPI.EgInit(egconf);
                if (reason != (int)RTedge.edge_API.EG_STATUS.EG_NO_ERROR)
                    WARN(reason);
                //ãµã¼ãã¹æ©è½ã³ã³ãã­ã¼ã« ``é¢æ°ãç¨æ
                reason = GetProperty();
                if (reason != (int)RTedge.edge_API.EG_STATUS.EG_NO_ERROR)
                    WARN(reason);
                // Each step overwrites reason, so the returned value reflects only
                // CreateServiceTags; earlier failures appear only in the WARN output.
                reason = CreateServiceTags();
                if (reason != (int)RTedge.edge_API.EG_STATUS.EG_NO_ERROR)
                    WARN(reason);
                //æ±ç¨ãµã¼ãã¹åæåå¦ç
                STATE.hOutTrigSem = new SemaphoreSlim(0, 1);

                // The semaphore must exist before either loop starts, because the output loop
                // awaits it at once and the cycle loop may kick it on its first pass.
                mThreadOutServiceTS = new CancellationTokenSource();
                // Not awaited: the async void method runs up to its first WaitAsync and then
                // returns here, leaving the loop pending on the semaphore.
                ThreadOutService(mThreadOutServiceTS.Token);

                mThreadAutoTS = new CancellationTokenSource();
                // Also async void; it returns once the Task.Run work is queued, and the cycle runs
                // on a thread-pool thread.
                ThreadAutoCycle(mThreadAutoTS.Token);

                InputTagName = inputTagName;

                // State is set in memory only; the Status tag is written on the cycle loop's next
                // UpdateIndicator.
                STATE.State = EDGECONST.SERVICE_UP;
                return reason;
            }
            catch (Exception ex)
            {
                LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// ãµã¼ãã¹ãã­ã»ã¹ï¼çµäº
        /// </summary>
        /// <returns>ã¨ã©ã¼ç®æãªãï¼æ­£å¸¸ æ­£ä¸æon ã¨ã©ã¼è²ï¼0ï¼</returns>
        public int KillService()
        {
            try
            {
                // PauseService writes Run false, then the second UpdateIndicator writes State
                // down, so both end up cleared on the tags. The loops keep running; Release stops
                // them.
                PauseService();

                STATE.State = EDGECONST.SERVICE_DOWN;
                UpdateIndicator();

                LOG("[LOG] End " + EDGECONST.SERVICENAME + " Service");

                return 0;
            }
            catch (Exception ex)
            {
                LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// ãµã¼ãã¹ãã­ã»ã¹ï¼ã¡ãã»ã¼ã¸åãä»£
        /// </summary>
        /// <param name="senderName">éä¿¡åã­ã»ã¹å</param>
        /// <param name="messNo">ã¡ãã»ã¼ã¸çªå·</param>
        /// <param name="paramArray">ãã¤ãéå (æå¤§496byte)</param>
        /// <returns>ã¨ã©ã¼ç®æãªãï¼æ­£å¸¸ æ­£ä¸æon ã¨ã©ã¼è²ï¼0ï¼</returns>
        public int MsgHandler(string senderName, int messNo, byte[] paramArray)
        {
            try
            {
                int reason = 0;

                // The lock covers the whole dispatch, including KillService and the close
                // callback, so a second message waits until they return.
                lock (WMLOCK)
                {
                    //ã¡ãã»ã¼ã¸åãåããã£ã¦ãè¨ç½®ã§ããªãï¼ï¼RT-mainã«ãã£ã¦ã­ãã¯ããã¦ããï¼
                    switch (messNo)
                    {
                        // Message 102 starts the service; message numbers not listed fall through
                        // the switch and return 0.
                        case 102:        //åä½éå§

                            reason = StartService();
                            break;
                        case (int)EGDEFINE.emMessageDefine.MESS_SERVICE_STOP:        //ãµã¼ãã¹çµäº
                            //ãå¢è«å¯¾å¿ï¼ä¸è¬ã¯ãµã¼ãã¹çµäºæã«ï¼å¿ãã«ã¢ã©ã¼ãç¼çãã¦ããã£ã¤ãæéããããã¨ããï¼
                            //ãç¹å®ã³ã³ãã°ã®ä¿è­·ã«ï¼ä»ãµã¼ãã¹ã«æ»ããããã®ãå¿è¦ã§ã¯ï¼ã¨ããææ³ãä½¿ç¨ã§ããã ã³ã³ãã°çºã®ç¨éã«ã¤ã¾æ»ãªãæé§éã«ï¼ä»ãµã¼ãæ­¢ãã¦å¶å¾¡ãå¯è½
                            if (mInstMainClose != null)
                            {
                                // The callback runs inside the lock, and its outcome isn't
                                // captured, so reason stays 0 on this path.
                                mInstMainClose();
                            }
                            else
                            {
                                reason = KillService();
                            }
                            break;
                        case 103:        //åæ­¢
                            reason = PauseService();
                            break;
                        case 104:        //manual åä½
                            // Message 104 asks for one output read. AUTO ignores it because the
                            // cycle loop kicks; SEMIAUTO and MANUAL kick here whether or not Run
                            // is set. Mode values outside 1 to 3 do nothing.
                            switch (STATE.Mode)
                            {
                                case EDGECONST.MODE_AUTO://å¨åã§ã®ã¿åä½ãAUTOã¡ãã»ã¼ã¸ã«ãè¨å®ä¸å¯ã¨ãã
                                    break;
                                case EDGECONST.MODE_SEMIAUTO://è¦æ±ã§ã®ã¿åä½ãAUTO & ãã¥ã¢ã«æä½
                                    KickOutput();
                                    break;
                                case EDGECONST.MODE_MANUAL://è¦æ±ã§ã®ã¿åä½
                                    KickOutput();
                                    break;
                            }
                            break;
                    }
                }

                return reason;
            }
            catch (Exception ex)
            {
                LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// ãµã¼ãã¹ãã­ã»ã¹ï¼ãªã½ã¼ã¹ã®è§£æ¾å¦ç
        /// </summary>
        public void Release()
        {
            try
            {
                if (mThreadOutServiceTS != null)
                {
                    // Cancelling only flags the tokens. The cycle loop sees it at the top of its
                    // next pass, up to one Cycle later, and the output loop sees it only after its
                    // next wake-up.
                    mThreadOutServiceTS.Cancel();
                    mThreadOutServiceTS = null;
                }
                if (mThreadAutoTS != null)
                {
                    mThreadAutoTS.Cancel();
                    mThreadAutoTS = null;
                }
                // A waiting output loop is kicked so that it sees the cancellation. The semaphore is
                // disposed without being set to null, so any later KickOutput or wait throws.
                KickOutput();
                if (STATE.hOutTrigSem != null) STATE.hOutTrigSem.Dispose();

            }
            catch (Exception ex)
            {
                LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }
        /// <summary>
        /// ãµã¼ãã¹ãã­ã»ã¹ï¼WARNãã³ã°
        /// </summary>
        /// <param name="reason">ãã¬ã¼ã¨ã³ãã³ã¼ã</param>
        /// <param name="filePath">æ¡å¼µæ©è½ãç¨ããè¨è¿°ãããã¡ã¤ã«å</param>
        /// <param name="lineNumber">æ¡å¼µæ©è½ãç¨ããè¨è¿°ãããè¡çªå·</param>
        public void WARN(int reason,
        [CallerFilePath] string filePath = "",
        [CallerLineNumber] int lineNumber = 0)
        {
            try
            {
                // Prints the code as eight lowercase hex digits, e.g. -1 gives 0xffffffff and 16
                // gives 0x00000010. File and line come from the call site through the caller-info
                // attributes.
                Console.WriteLine(EDGECONST.SERVICENAME + " service warning at file(" + filePath + ") ," + "line(" + lineNumber + ")  ," + "reason 0x" + reason.ToString("x8"));
            }
            catch { }
        }

        /// <summary>
        /// æ¨æºãã¬ã¼ã¢ã¦ãåºå
        /// </summary>
        /// <param name="message">ã­ã°ã¡ãã»ã¼ã¸</param>
        public void LOG(string message)
        {
            try
            {
                // Any exception from the console write is swallowed so that logging can't break
                // the caller.
                Console.WriteLine(EDGECONST.SERVICENAME + " : " + message);
            }
            catch { }
        }

        /// <summary>
        /// ãµã¼ãã¹ãã­ã»ã¹ï¼Autoãµã¤ã¯ã«å¦ç
        /// </summary>
        public async void ThreadAutoCycle(CancellationToken cancelToken)
        {
            try
            {
                // The loop runs on a thread-pool thread; awaiting the task lets this async void
                // method log anything that escapes the inner catch.
                await Task.Run(() =>
                {
                    try
                    {
                        for (; ; )
                        {
                            if (cancelToken.IsCancellationRequested)
                            {
                                break;
                            }

                            // Live is a uint, so it wraps to 0 after 4294967295 passes; it is
                            // written on each pass as a heartbeat.
                            STATE.Live++;
                            // Properties are re-read on every pass, so a change to the Mode or
                            // Cycle tag takes effect by the next cycle.
                            GetProperty();

                            if (STATE.Run)
                            {
                                switch (STATE.Mode)
                                {
                                    case EDGECONST.MODE_AUTO://AUTOã³ã³ãã­ã¼ã«å¦ç
                                        // Only AUTO kicks from here, and only while Run is set; if
                                        // the previous kick is still pending, KickOutput logs a
                                        // full-semaphore error.
                                        KickOutput();
                                        break;
                                    case EDGECONST.MODE_SEMIAUTO://AUTO & ãã¥ã¢ã«æä½å¯è½
                                        break;
                                    case EDGECONST.MODE_MANUAL://ãã¥ã¢ã«æä½
                                        break;
                                }
                            }

                            // Indicators are written whether or not Run is set, so Live keeps
                            // rising while paused.
                            UpdateIndicator();
                            // A Cycle of 0 makes this a busy loop; values above int.MaxValue
                            // become negative and make Sleep throw, which ends the loop, except
                            // uint.MaxValue, which becomes -1 and makes Sleep wait forever.
                            Thread.Sleep((int)STATE.Cycle);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception ends the cycle loop for good; it is logged and the loop
                        // doesn't restart.
                        LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
                    }
                });
            }
            catch (Exception ex)
            {
                LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }

        /// <summary>
        /// Waits for kicks and, for each one, reads InputTagName and reports the value. Each await
        /// captures the caller's synchronization context, so the loop body resumes on the context
        /// InitService was called from.
        /// </summary>
        public async void ThreadOutService(CancellationToken cancelToken)
        {
            try
            {
                int reason = 0;
                for (; ; )
                {
                    // Each Release of the semaphore lets exactly one read through.
                    await STATE.hOutTrigSem.WaitAsync();

                    if (cancelToken.IsCancellationRequested)
                    {
                        break;
                    }

                    try
                    {
                        object data = null;

                        reason = EGAPI.EgTagRead(InputTagName, ref data, false);
                        // Error reflects only the latest read: a failure sets it, the next success
                        // clears it, and UpdateIndicator writes it on the next cycle.
                        if (reason == (int)RTedge.edge_API.EG_STATUS.EG_NO_ERROR)
                        {
                            STATE.Error = false;//ã¨ã©ã¼ãç¡ãè¨­å®
                        }
                        else
                        {
                            STATE.Error = true;//ã¨ã©ã¼ãæãè¨­å®
                        }

                        if (reason == (int)RTedge.edge_API.EG_STATUS.EG_NO_ERROR)
                        {
                            // The value must be a boxed uint. Any other type throws, the inner
                            // catch logs it, and the loop goes back to waiting with Error left
                            // false.
                            NotifyRefreshValue((uint)data);
                        }
                    }
                    catch (Exception ex)
                    {
                        LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }
    }

    /// <summary>
    /// Carries a value read from the input tag to mRefreshEvent handlers.
    /// </summary>
    public class RefreshValueInputEventArgs : EventArgs
    {
        public uint Value { get; set; }

        public RefreshValueInputEventArgs(uint value)
        {
            Value = value;
        }
    }
}
