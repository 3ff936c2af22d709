/*
 * Runs a sample edge service that takes records from two mailboxes, decodes them against a
 * dataset's tag layout into GraphData values and queues them in two bounded collections for
 * display. InitService registers MsgHandler with the edge API, builds the tag names, creates three
 * single-slot semaphores and then starts four loops: an input waiter, two output waiters and a
 * cyclic loop. The cyclic loop rereads the property tags each pass, kicks the output semaphores
 * while running in auto mode, and writes the indicator tags. Messages start, pause or stop the
 * service, and in semi-auto or manual mode a property change kicks the output loops. Release
 * cancels the loops, wakes them so they see the cancellation and then disposes the semaphores.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

using RTedge;
using DispSmplCommon;


namespace EdgeCode
{
    /// <summary>
    /// Holds fixed defaults and, per instance, the full tag names of the service; the names stay
    /// null until SET_EDGECONST is called with the service name.
    /// </summary>
    public class EDGECONST
    {
        //application use  service settings data fixed value
        public const string TAG_PREFIX = "SERVICE."; //service tags prefix

        //define IndStatus of service status value
        public const bool SERVICE_UP = true;//no error at start-up service
        public const bool SERVICE_DOWN = false;//error at start-up service

        //define mode of service operation state
        public const int MODE_AUTO = 1;
        public const int MODE_SEMIAUTO = 2;
        public const int MODE_MANUAL = 3;

        //define default value in var tab
        public const int DEFAULT_MODE = MODE_SEMIAUTO;
        /// <summary>
        /// GetProperty falls back to this when the cycle tag can't be read, and the cyclic loop
        /// sleeps Cycle milliseconds per pass.
        /// </summary>
        public const int DEFAULT_CYCLE = 1;    //1 msec
        public const int DEFAULT_INPRIO = 148;    //input function
        public const int DEFAULT_OUTPRIO = 149;    //Output function

        //set for each service unique , to sample is same name
        public string SERVICENAME;//saved mail box name , notification handle name

        //service tags variable in code
        public string IND_MYSERV_STATUS;
        /// <summary>
        /// UpdateIndicator writes these four names and skips any that are still null, so no
        /// indicator is written before SET_EDGECONST runs.
        /// </summary>
        public string IND_MYSERV_ERROR;
        public string IND_MYSERV_RUN;
        public string IND_MYSERV_LIVE;

        /// <summary>
        /// GetProperty reads these on every cyclic pass; a failed read of any of them falls back to
        /// the matching DEFAULT_ constant.
        /// </summary>
        public string PROP_MYSERV_MODE;
        public string PROP_MYSERV_CYCLE;
        public string PROP_MYSERV_INPRIO;
        public string PROP_MYSERV_OUTPRIO;

        public EDGECONST()
        {
        }

        /// <summary>
        /// create all tags name use global 
        /// </summary>
        public void SET_EDGECONST(string Name)
        {
            // Every tag name is TAG_PREFIX, the service name and a suffix; for a name such as
            // DispSmpl, the status tag becomes SERVICE.DispSmpl.Status.
            SERVICENAME = Name;
            /*** my service const*********/
            IND_MYSERV_STATUS = TAG_PREFIX + SERVICENAME + ".Status";
            IND_MYSERV_ERROR = TAG_PREFIX + SERVICENAME + ".Error";
            IND_MYSERV_RUN = TAG_PREFIX + SERVICENAME + ".Run";
            IND_MYSERV_LIVE = TAG_PREFIX + SERVICENAME + ".Live";

            PROP_MYSERV_MODE = TAG_PREFIX + SERVICENAME + ".Mode";
            PROP_MYSERV_CYCLE = TAG_PREFIX + SERVICENAME + ".Cycle";
            PROP_MYSERV_INPRIO = TAG_PREFIX + SERVICENAME + ".InPriority";
            PROP_MYSERV_OUTPRIO = TAG_PREFIX + SERVICENAME + ".OutPriority";
        }
    }

    /// <summary>
    /// Owns the edge API instance, the state shared by the handler and the loops, the token sources
    /// and the display queues; the semaphores only exist after InitService, so kicks before it fail
    /// and are only logged.
    /// </summary>
    public class edgeCode
    {
        /************************************
             * edge core variable and instance
        ************************************/
        public edge_API EGAPI;
        public MYSTATE STATE;
        /************************************
        * define service unique constand
        ************************************/
        public EDGECONST EGCONST;

        // Closeイベント処理
        public delegate void CallbackMainClose();
        /// <summary>
        /// When set, a stop message calls this delegate instead of KillService, leaving shutdown to
        /// its owner.
        /// </summary>
        public CallbackMainClose mInstMainClose;

        /************************************
        * thread service cancellation
        ************************************/
        private CancellationTokenSource mThreadAutoTS;
        /// <summary>
        /// Each loop gets its own source, so Release can cancel all of them; it also clears them.
        /// </summary>
        private CancellationTokenSource mThreadInServiceTS;
        private CancellationTokenSource mThreadOutService1TS;
        private CancellationTokenSource mThreadOutService2TS;

        //グラフ表示用のリングキュー
        public BlockingCollection<GraphData> EgClctCollection = new BlockingCollection<GraphData>(5000);
        /// <summary>
        /// ThreadOutService1 fills EgClctCollection and ThreadOutService2 fills MyClctCollection;
        /// each holds at most 5000 items, and once full a TryAdd fails after 1 ms instead of
        /// overwriting, which ends that loop's drain pass.
        /// </summary>
        public BlockingCollection<GraphData> MyClctCollection = new BlockingCollection<GraphData>(5000);

        /// <summary>
        /// Serializes MsgHandler so only one message is handled at a time; the worker loops do not
        /// take this lock.
        /// </summary>
        private object WMLOCK = new object();

        /// <summary>
        /// State read and written by the message handler and the loops; the constructor values hold
        /// only until the first GetProperty call overwrites Mode, Cycle and both priorities.
        /// </summary>
        public class MYSTATE
        {
            public MYSTATE()
            {
                State = false;
                Run = false;
                Error = false;
                Live = 0;
                StartTime = 0;
                Mode = 0;
                Cycle = 1000;
                InPriority = 149;
                OutPriority = 148;
                //service private service handle create var
                hInTrigSem = null;
                hOutTrigSem = null;
                hOutTrigSem2 = null;
            }

            public bool State;              // Service State
            public bool Run;                // RUNning flag
            public bool Error;              // Error flag
            /// <summary>
            /// Incremented once per cyclic pass and written to the Live tag, so a rising value
            /// shows the cyclic loop is still running.
            /// </summary>
            public uint Live;
            public UInt64 StartTime;

            public Byte Mode;		// Mode read form service tag
            public uint Cycle;      // Cycle read form service tag
            public byte InPriority;
            public byte OutPriority;
            /// <summary>
            /// InitService creates each with initial and maximum count 1, so each loop runs one
            /// pass right after it starts; they stay null until then.
            /// </summary>
            public SemaphoreSlim hInTrigSem;
            public SemaphoreSlim hOutTrigSem;
            public SemaphoreSlim hOutTrigSem2;
        }

        /// <summary>
        /// original class initialize
        /// </summary>
        public edgeCode()
        {
            // Only objects are built here; EgInit is not called until InitService.
            EGAPI = new edge_API();
            STATE = new MYSTATE();
            EGCONST = new EDGECONST();
        }

        /// <summary>
        ///  end of service deal
        /// </summary>
        public void Release()
        {
            // The tokens are cancelled, then the threads waiting on a semaphore are kicked so they
            // see the cancellation, before the semaphores are disposed.
            try
            {
                // Each source is cancelled and then set to null, so a second Release skips the
                // cancellation.
                if (mThreadInServiceTS != null)
                {
                    mThreadInServiceTS.Cancel();
                    mThreadInServiceTS = null;
                }
                if (mThreadOutService1TS != null)
                {
                    mThreadOutService1TS.Cancel();
                    mThreadOutService1TS = null;
                }
                if (mThreadOutService2TS != null)
                {
                    mThreadOutService2TS.Cancel();
                    mThreadOutService2TS = null;
                }
                if (mThreadAutoTS != null)
                {
                    mThreadAutoTS.Cancel();
                    mThreadAutoTS = null;
                }
                // The kicks raise each semaphore from 0 to 1 so a loop blocked in its wait
                // returns, sees its cancelled token and breaks out.
                KickInput();
                KickOutput();
                //service private service handle delete code
                if (STATE.hInTrigSem != null)
                {
                    STATE.hInTrigSem.Dispose();
                }
                if (STATE.hOutTrigSem != null)
                {
                    STATE.hOutTrigSem.Dispose();
                }
                if (STATE.hOutTrigSem2 != null)
                {
                    STATE.hOutTrigSem2.Dispose();
                }
            }
            catch (Exception e)
            {
                // Any exception ends the remaining steps here and is only logged.
                LOG(MethodBase.GetCurrentMethod().Name + " : " + e.Message);
            }
        }

        #region  =======message handler==============================================================
        /// <summary>
        /// message handle function of perticular message number
        /// </summary>
        public int MsgHandler(string senderName, int messNo, byte[] paramArray)
        {
            // Returns the start, stop or pause handler's result, 0 for a property change or any
            // unlisted number, and -1 if an exception escapes.
            int result = 0;
            try
            {
                // The lock keeps two messages from changing Run or running the stop path at the
                // same time.
                lock (WMLOCK)
                {

                    switch (messNo)
                    {
                        //getting service enable and disable controll value
                        case 102: //service start
                            result = StartService();
                            break;
                        case (int)EGDEFINE.emMessageDefine.MESS_SERVICE_STOP: //service end
                            // With a close delegate set, its outcome is not returned, so the reply
                            // stays 0.
                            if (mInstMainClose != null)
                            {
                                mInstMainClose();
                            }
                            else
                            {
                                result = KillService();
                            }
                            break;
                        case 103: //service pause
                            result = PauseService();
                            break;
                        //getting service property value
                        case 104: //property changed
                            // In auto mode the cyclic loop already kicks every pass while Run is
                            // set, so a property change needs no kick; in semi-auto and manual
                            // mode this is the handler's only kick, and it happens even while
                            // paused.
                            if (STATE.Mode == EDGECONST.MODE_AUTO)
                            {
                            }
                            else if (STATE.Mode == EDGECONST.MODE_SEMIAUTO)
                            {
                                this.KickOutput();
                            }
                            else if (STATE.Mode == EDGECONST.MODE_MANUAL)
                            {
                                this.KickOutput();
                            }
                            break;
                    }
                }
                return result;
            }
            catch (Exception e)
            {
                LOG(MethodBase.GetCurrentMethod().Name + " : " + e.Message);
                return -1;
            }
        }
        #endregion
        #region  =======thraed==============================================================
        /// <summary>
        /// Runs the cyclic loop on a pool thread; being async void, InitService does not wait for
        /// it and its exceptions are only logged.
        /// </summary>
        public async void ThreadAutoCycle(CancellationToken cancelToken)
        {
            try
            {
                await Task.Run(() =>
                {
                    try
                    {
                        while (true)
                        {
                            // Cancellation is checked once per pass, so after Release the loop
                            // ends within one Cycle of sleep.
                            if (cancelToken.IsCancellationRequested) break;

                            // UpdateIndicator writes Live at the end of the pass, after which the
                            // loop sleeps Cycle milliseconds, e.g. 1 ms when GetProperty had to
                            // fall back to DEFAULT_CYCLE.
                            STATE.Live++;

                            //getting service property value
                            GetProperty();

                            //inport signal kick if no semaphore signal
                            if (STATE.Run)
                            {
                                // Only auto mode kicks on a timer; a Mode value other than the
                                // three constants acts like manual here.
                                switch (STATE.Mode)
                                {
                                    case EDGECONST.MODE_AUTO:
                                        KickOutput();
                                        break;
                                    case EDGECONST.MODE_SEMIAUTO:
                                    case EDGECONST.MODE_MANUAL:
                                    default:
                                        break;
                                }

                            }

                            //update indicator
                            UpdateIndicator();
                            //watting next cycle
                            Thread.Sleep((int)STATE.Cycle);
                        }

                    }
                    catch (Exception e)
                    {
                        // An exception in any pass ends the loop for good; it is only logged, so
                        // Live stops rising and the indicators stop updating.
                        LOG(MethodBase.GetCurrentMethod().Name + " : " + e.Message);
                    }
                });
            }
            catch (Exception e)
            {
                LOG(MethodBase.GetCurrentMethod().Name + " : " + e.Message);
            }
        }

        /// <summary>
        /// Waits on the input semaphore and on each wake-up sets Error from result, which is 0
        /// here, so every kick clears the Error flag.
        /// </summary>
        public async void ThreadInService(CancellationToken cancelToken)
        {
            try
            {
                int result = 0;
                while (true)
                {
                    // WaitAsync frees the thread while waiting; the first call returns at once
                    // because the semaphore starts at 1.
                    await STATE.hInTrigSem.WaitAsync();
                    if (cancelToken.IsCancellationRequested) break;
                    STATE.Error = result != 0;
                }

            }
            catch (Exception e)
            {
                LOG(MethodBase.GetCurrentMethod().Name + " : " + e.Message);
            }
        }

        /// <summary>
        /// Each time it is kicked, drains the mailbox named by the first collect reference, decodes
        /// each record by that reference's dataset and queues it in EgClctCollection.
        /// </summary>
        public async void ThreadOutService1(CancellationToken cancelToken)
        {
            try
            {
                int result = 0;
                string senderName = "";
                int messageNo = 0;

                // The check runs once, at start; with no collect reference the loop never starts,
                // so later kicks of hOutTrigSem have no waiter.
                if (EGAPI.EGFW.clctRefList.Count == 0)
                {
                    STATE.Error = result != 0;
                    return;
                }

                // The blocking Wait runs on a pool thread, so the thread that calls InitService is
                // not held.
                await Task.Run(() =>
                {
                    while (true)
                    {
                        // Each output thread waits on its own semaphore, and a kick releases
                        // both, so a single kick serves both mailboxes.
                        STATE.hOutTrigSem.Wait();

                        // As with the input thread, a cancelled waiter ends at its next kick;
                        // Release gives that kick.
                        if (cancelToken.IsCancellationRequested) break;

                        //queueに空く余裕あれば
                        bool recRet;
                        // One kick drains records until a receive returns nonzero, a record can't
                        // be decoded or the queue stays full for 1 ms; a record whose TryAdd fails
                        // is not kept.
                        do
                        {
                            // Each receive gets a new 2048-byte buffer passed by ref, so a record
                            // never reuses the bytes of the one before it.
                            var data = new byte[2048];

                            //OutService myboxの受信
                            if (EGAPI.EgMailboxReceive(EGAPI.EGFW.clctRefList[0].Name, ref senderName, ref messageNo, ref data, 100u) != 0)
                            {
                                // A nonzero receive result ends this drain and the loop goes back
                                // to waiting for a kick.
                                break;
                            }

                            GraphData graphData = new GraphData();
                            //OutService 受信 => GraphData 変換
                            if (DecodeMailData(EGAPI.EGFW.clctRefList[0].DatasetName, data, ref graphData) != 0)
                            {
                                // A record that can't be decoded is not queued and ends this
                                // drain.
                                break;
                            }

                            //queue投入
                            recRet = EgClctCollection.TryAdd(graphData, 1);
                        } while (recRet);
                    }
                });
            }
            catch (Exception e)
            {
                LOG(MethodBase.GetCurrentMethod().Name + " : " + e.Message);
            }
        }

        /// <summary>
        /// Same drain as ThreadOutService1, but from the mailbox named CLCTMBOX into
        /// MyClctCollection, still decoding by the first collect reference's dataset.
        /// </summary>
        public async void ThreadOutService2(CancellationToken cancelToken)
        {
            try
            {
                string senderName = "";
                int messageNo = 0;

                await Task.Run(() =>
                {
                    while (true)
                    {
                        // The collect-reference check sits inside the loop here, so this loop
                        // keeps waiting and starts draining once a reference exists.
                        STATE.hOutTrigSem2.Wait();

                        if (cancelToken.IsCancellationRequested) break;

                        // With no collect reference there is no dataset to decode by, so the
                        // records stay in the mailbox.
                        if (EGAPI.EGFW.clctRefList.Count == 0) continue;

                        //queueに空く余裕あれば
                        bool recRet;
                        do
                        {
                            var data = new byte[2048];

                            //CLCTMBOXの受信
                            if (EGAPI.EgMailboxReceive("CLCTMBOX", ref senderName, ref messageNo, ref data, 100u) != 0)
                            {
                                break;
                            }

                            //データ表示用Class 作成
                            GraphData graphData = new GraphData();
                            //OutService 受信 => GraphData 変換
                            if (DecodeMailData(EGAPI.EGFW.clctRefList[0].DatasetName, data, ref graphData) != 0)
                            {
                                // A record that can't be decoded is not queued and ends this
                                // drain.
                                break;
                            }

                            //queue投入
                            recRet = MyClctCollection.TryAdd(graphData, 1);
                        } while (recRet);

                    }

                });
            }
            catch (Exception e)
            {
                LOG(MethodBase.GetCurrentMethod().Name + " : " + e.Message);
            }
        }

        #endregion
        #region  =======kick service================================================================
        /// <summary>
        /// Raises the input semaphore only from 0 to 1, so repeated kicks before the loop wakes
        /// fold into one pass; a null semaphore before InitService throws and is only logged.
        /// </summary>
        public void KickInput()
        {
            try
            {
                if (STATE.hInTrigSem.CurrentCount == 0)
                {
                    STATE.hInTrigSem.Release();
                }
            }
            catch (Exception e)
            {
                LOG(MethodBase.GetCurrentMethod().Name + " : " + e.Message);
            }
        }

        public void KickOutput()
        {
            try
            {
                // Releasing only at count 0 keeps each semaphore at most 1, so a burst of kicks
                // folds into one wake-up and Release never goes past the maximum of 1.
                if (STATE.hOutTrigSem.CurrentCount == 0)
                {
                    STATE.hOutTrigSem.Release();
                }
                if (STATE.hOutTrigSem2.CurrentCount == 0)
                {
                    STATE.hOutTrigSem2.Release();
                }
            }
            catch (Exception e)
            {
                LOG(MethodBase.GetCurrentMethod().Name + " : " + e.Message);
            }


        }

        #endregion
        #region  =======service control action functions==============================================
        /// <summary>
        /// Returns 0 without doing anything else; InitService treats a nonzero result as a warning
        /// only.
        /// </summary>
        public int CreateServiceTags()
        {
            try
            {
                return 0;
            }
            catch (Exception e)
            {
                LOG(MethodBase.GetCurrentMethod().Name + " : " + e.Message);
                return -1;
            }

        }
        /*** update indicator***/
        public int UpdateIndicator()
        {
            try
            {
                // Return codes are ORed, so the result is 0 only if every attempted write returned
                // 0 and a nonzero result can't tell which write failed; e.g. results 0, 2, 0 and 1
                // give 3.
                int result = 0;
                if (EGCONST.IND_MYSERV_STATUS != null)
                {
                    result |= EGAPI.EgTagWrite(EGCONST.IND_MYSERV_STATUS, STATE.State);
                }
                if (EGCONST.IND_MYSERV_RUN != null)
                {
                    result |= EGAPI.EgTagWrite(EGCONST.IND_MYSERV_RUN, STATE.Run);
                }
                if (EGCONST.IND_MYSERV_LIVE != null)
                {
                    result |= EGAPI.EgTagWrite(EGCONST.IND_MYSERV_LIVE, STATE.Live);
                }
                if (EGCONST.IND_MYSERV_ERROR != null)
                {
                    result |= EGAPI.EgTagWrite(EGCONST.IND_MYSERV_ERROR, STATE.Error);
                }

                return result;
            }
            catch (Exception e)
            {
                LOG(MethodBase.GetCurrentMethod().Name + " : " + e.Message);
                return -1;
            }
        }

        /// <summary>
        /// Reads each property tag into STATE, falling back to the DEFAULT_ constant when a read
        /// returns nonzero; returns 0 unless an exception is thrown.
        /// </summary>
        public int GetProperty()
        {
            try
            {
                // ret is reused across reads, so each read is expected to set it whenever it
                // returns 0.
                object ret = null;

                if (EGAPI.EgTagRead(EGCONST.PROP_MYSERV_MODE, ref ret, false) == 0)
                {
                    // The unboxing casts need the tag value boxed as exactly byte for Mode and the
                    // priorities and uint for Cycle; any other type throws InvalidCastException,
                    // the later properties keep their old values and -1 is returned.
                    STATE.Mode = (byte)ret;
                }
                else
                {
                    STATE.Mode = EDGECONST.DEFAULT_MODE;
                }
                if (EGAPI.EgTagRead(EGCONST.PROP_MYSERV_CYCLE, ref ret, false) == 0)
                {
                    STATE.Cycle = (uint)ret;
                }
                else
                {
                    // Falling back sets Cycle to 1, replacing the 1000 set by the MYSTATE
                    // constructor.
                    STATE.Cycle = EDGECONST.DEFAULT_CYCLE;
                }
                if (EGAPI.EgTagRead(EGCONST.PROP_MYSERV_INPRIO, ref ret, false) == 0)
                {
                    STATE.InPriority = (byte)ret;
                }
                else
                {
                    STATE.InPriority = EDGECONST.DEFAULT_INPRIO;
                }
                if (EGAPI.EgTagRead(EGCONST.PROP_MYSERV_OUTPRIO, ref ret, false) == 0)
                {
                    STATE.OutPriority = (byte)ret;
                }
                else
                {
                    STATE.OutPriority = EDGECONST.DEFAULT_OUTPRIO;
                }

                return 0;
            }
            catch (Exception e)
            {
                LOG(MethodBase.GetCurrentMethod().Name + " : " + e.Message);
                return -1;
            }
        }

        /// <summary>
        /// Sets Run and writes the indicators at once instead of waiting for the cyclic loop's next
        /// pass.
        /// </summary>
        public int StartService()
        {
            try
            {
                STATE.Run = true;
                UpdateIndicator();
                return 0;
            }
            catch (Exception e)
            {
                LOG(MethodBase.GetCurrentMethod().Name + " : " + e.Message);
                return -1;
            }
        }

        /// <summary>
        /// Clearing Run stops the timed kicks in auto mode; a property change in semi-auto or
        /// manual mode still kicks the output loops.
        /// </summary>
        public int PauseService()
        {
            try
            {
                STATE.Run = false;
                UpdateIndicator();
                return 0;
            }
            catch (Exception e)
            {
                LOG(MethodBase.GetCurrentMethod().Name + " : " + e.Message);
                return -1;
            }
        }

        /// <summary>
        /// Order matters: SET_EDGECONST takes the name from EGFW after EgInit, GetProperty needs
        /// those names, and the semaphores must exist before the loops start waiting on them.
        /// </summary>
        public int InitService()
        {
            try
            {
                //init
                int result = 0;
                LOG("[LOG] Start DispSmpl Service");

                edge_API.EDGECONFIG egconf = EGAPI.EDGE_CONFIG_DEFAULT;
                egconf.mInstMessFunc = MsgHandler;
                result = EGAPI.EgInit(egconf);
                // A failed step only prints a warning and startup continues; the value returned is
                // CreateServiceTags's result, as the last one assigned.
                if (result != 0)
                {
                    WARN(result);
                }

                //service name use 
                EGCONST.SET_EDGECONST(EGAPI.EGFW.ServiceRealName);
                result = GetProperty();
                if (result != 0)
                {
                    WARN(result);
                }
                result = CreateServiceTags();
                if (result != 0)
                {
                    WARN(result);
                }

                //service private service handle code
                STATE.hInTrigSem = new SemaphoreSlim(1, 1);
                STATE.hOutTrigSem = new SemaphoreSlim(1, 1);
                STATE.hOutTrigSem2 = new SemaphoreSlim(1, 1);

                //task start
                mThreadInServiceTS = new CancellationTokenSource();
                // Each async void call returns to InitService at its first blocking wait, or at
                // once if it exits early, so the loops keep running after InitService returns.
                this.ThreadInService(mThreadInServiceTS.Token);

                mThreadOutService1TS = new CancellationTokenSource();
                this.ThreadOutService1(mThreadOutService1TS.Token);

                mThreadOutService2TS = new CancellationTokenSource();
                this.ThreadOutService2(mThreadOutService2TS.Token);

                mThreadAutoTS = new CancellationTokenSource();
                this.ThreadAutoCycle(mThreadAutoTS.Token);

                // State is set only after every loop is started; the cyclic loop publishes it on
                // its next pass.
                STATE.State = true;
                return result;
            }
            catch (Exception e)
            {
                LOG(MethodBase.GetCurrentMethod().Name + " : " + e.Message);
                return -1;
            }
        }

        /// <summary>
        /// Pauses, clears State and writes the indicators; it does not cancel the loops or dispose
        /// the semaphores, which Release does.
        /// </summary>
        public int KillService()
        {
            try
            {
                PauseService();
                STATE.State = false;
                UpdateIndicator();
                LOG("[LOG] End " + EGCONST.SERVICENAME + " Service");
                return 0;
            }
            catch (Exception e)
            {
                LOG(MethodBase.GetCurrentMethod().Name + " : " + e.Message);
                return -1;
            }
        }
        #endregion

        #region  =======debug util function==========================================================
        /// <summary>
        /// Prints the service name, the caller's file and line filled in at the call site, and the
        /// reason as eight hex digits, e.g. reason 2 prints 0x00000002; output errors are
        /// swallowed.
        /// </summary>
        public void WARN(int reason, [System.Runtime.CompilerServices.CallerFilePath] string filePath = "", [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = 0)
        {
            try
            {
                Console.WriteLine(EGCONST.SERVICENAME + " service warning at file(" + filePath + ") ,line(" + lineNumber.ToString() + ")  ,reason " + "0x" + reason.ToString("x8"));
            }
            catch { ; }
        }

        /// <summary>
        /// Prefixes the message with the service name, which is null and prints as empty before
        /// SET_EDGECONST runs; output errors are swallowed.
        /// </summary>
        public void LOG(string message)
        {
            try
            {
                Console.WriteLine(EGCONST.SERVICENAME + " : " + message);
            }
            catch { ; }
        }
        #endregion

        // Graph表示用データ作成
        private int DecodeMailData(string dsetName, byte[] data, ref GraphData oneData)
        {
            // Walks the dataset's tag links in order and decodes each tag from the record at that
            // link's offset, storing the first three values in data1, data2 and data3. Returns 1
            // for an empty buffer, 2 when the first link can't be read, -1 on exception and
            // otherwise 0, including when an error mid-walk breaks out with only the fields set so
            // far.
            try
            {
                edge_API.TDSLINK TdsLink = new edge_API.TDSLINK();

                // A zero-length buffer has nothing to decode and returns 1 before the dataset is
                // touched.
                if (data.Length == 0)
                {
                    WARN(1);
                    return 1;
                }

                if (EGAPI.EgDatasetGetFirst(dsetName, ref TdsLink) == 0)
                {
                    if (TdsLink.pTagName.Length <= 0)
                    {
                        return 0;
                    }

                    // wCnt counts tags from 1; e.g. a dataset of four tags fills data1 to data3
                    // and decodes the fourth without storing it.
                    int wCnt = 1;
                    while (true)
                    {
                        byte[] dataEG = new byte[128];
                        object size = new object();
                        object type = new object();
                        uint readSize = 0;
                        var result = this.EGAPI.EgTagGetProperty(TdsLink.pTagName, "Size", ref size);
                        var result2 = this.EGAPI.EgTagGetProperty(TdsLink.pTagName, "Type", ref type);
                        // These casts run before the result check, so Size and Type must come back
                        // boxed as ushort; anything else throws and the method returns -1.
                        ushort wSize = (ushort)size;
                        ushort wType = (ushort)type;
                        if (result != 0 || result2 != 0 || wSize <= 0)
                        {
                            LOG("Error at EgTagGetProperty");
                            break;
                        }

                        // The address combines the link's offset with the tag size, and the
                        // decoded bytes land in the 128-byte dataEG.
                        int wRetEg = EGAPI.EgDecode(ref dataEG, data, EGAPI.EgMakeAddress((int)TdsLink.offset, (Int16)wSize), ref readSize);
                        if (wRetEg != 0)
                        {
                            LOG("Error at Decode");
                            break;
                        }

                        object EgData = egCommonFunc.GetTagAnyData(dataEG, (EGDEFINE.egTagDataType)wType);
                        if (wCnt == 1)
                        {
                            oneData.data1 = Convert.ToDouble(EgData);
                        }
                        else if (wCnt == 2)
                        {
                            oneData.data2 = Convert.ToDouble(EgData);
                        }
                        else if (wCnt == 3)
                        {
                            oneData.data3 = Convert.ToDouble(EgData);
                        }

                        // The walk ends when the next link can't be read or has an empty tag name.
                        if (EGAPI.EgDatasetGetNext(dsetName, ref TdsLink) != 0) break;
                        if (TdsLink.pTagName.Length == 0) break;
                        wCnt ++;
                    } // while
                }
                else
                {
                    WARN(2);
                    return 2;
                }
                return 0;
            }
            catch (Exception e)
            {
                LOG(MethodBase.GetCurrentMethod().Name + " : " + e.Message);
                return -1;
            }
        }
    }

}
