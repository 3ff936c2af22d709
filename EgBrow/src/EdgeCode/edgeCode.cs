/*
 * Wraps one edge_API instance as a service with a browser of edge objects. InitService registers
 * MsgHandler as the API message callback, creates two single-slot semaphores and starts three
 * loops: an auto-cycle loop and input and output loops that each wait on their own semaphore. The
 * auto-cycle loop, and notification messages, kick those semaphores according to STATE.Mode while
 * STATE.Run is true; Release cancels the loops and wakes them so they can exit. InitService must
 * run before any kick or Release, because the semaphores are created there. The remaining methods
 * enumerate tags, services, collectors, datasets and mailboxes into caller-supplied lists and
 * later refresh their live values in place.
 */
using RTedge;
using System;
using EgBrow;
using System.Threading;
using System.Threading.Tasks;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace EdgeCode
{
    public class edgeCode
    {
        public edge_API EGAPI;
        /// <summary>
        /// Shared by the message handler, the three loops and the Start/Pause/Kill methods; every
        /// loop reads Run, Mode and Cycle from here on each pass.
        /// </summary>
        public MYSTATE STATE;
        /// <summary>
        /// Each loop gets its own source so Release can cancel each of the three loops separately;
        /// Release sets these back to null after cancelling.
        /// </summary>
        private CancellationTokenSource mThreadAutoTS;
        private CancellationTokenSource mThreadInServiceTS;
        private CancellationTokenSource mThreadOutServiceTS;

        // message numbers
        private const int MSG_KILL = (int)EGDEFINE.emMessageDefine.MESS_SERVICE_STOP;
        /// <summary>
        /// Message numbers matched in MsgHandler; any other number is answered with 0 and ignored.
        /// </summary>
        private const int MSG_START = 102;
        private const int MSG_PAUSE = 103;
        private const int MSG_NOTIFICATION = 104;

        // tag types
        private const ushort TYPE_BOOL = (ushort)EGDEFINE.egTagDataType.egBOOL;
        private const ushort TYPE_I1 = (ushort)EGDEFINE.egTagDataType.egINT8;
        private const ushort TYPE_UI1 = (ushort)EGDEFINE.egTagDataType.egUINT8;
        private const ushort TYPE_I2 = (ushort)EGDEFINE.egTagDataType.egINT16;
        private const ushort TYPE_UI2 = (ushort)EGDEFINE.egTagDataType.egUINT16;
        private const ushort TYPE_I4 = (ushort)EGDEFINE.egTagDataType.egINT32;
        private const ushort TYPE_UI4 = (ushort)EGDEFINE.egTagDataType.egUINT32;
        private const ushort TYPE_I8 = (ushort)EGDEFINE.egTagDataType.egINT64;
        private const ushort TYPE_UI8 = (ushort)EGDEFINE.egTagDataType.egUINT64;
        private const ushort TYPE_R4 = (ushort)EGDEFINE.egTagDataType.egFLOAT32;
        private const ushort TYPE_R8 = (ushort)EGDEFINE.egTagDataType.egFLOAT64;
        private const ushort TYPE_STRING = (ushort)EGDEFINE.egTagDataType.egSTRING;
        private const ushort TYPE_BYTEARRAY = (ushort)EGDEFINE.egTagDataType.egSEGMENT;
        /// <summary>
        /// FIFO tags are the only type for which the property readers also fetch a record count and
        /// a remaining-space value.
        /// </summary>
        private const ushort TYPE_FIFO16 = (ushort)EGDEFINE.egTagDataType.egFIFO;

        // status codes
        private const int ERR_TAG_NOT_EXIST = (int)edge_API.EG_STATUS.ERR_TAG_NOT_EXIST;

        // for main app
        public delegate void CallbackMainClose();
        /// <summary>
        /// When set, a kill message calls this instead of KillService, so the main application
        /// decides how shutdown proceeds.
        /// </summary>
        public CallbackMainClose mInstMainClose;

        /// <summary>
        /// Mutable runtime state. The constructor starts it stopped, not running, with no error,
        /// Mode 0 and a 1000 ms cycle; the semaphores stay null until InitService.
        /// </summary>
        public class MYSTATE
        {
            public bool State;
            public bool Run;
            public bool Error;
            /// <summary>
            /// Incremented once per auto-cycle pass as a heartbeat; as a uint it wraps to 0 after
            /// 4294967295.
            /// </summary>
            public uint Live;
            public ulong StartTime;
            /// <summary>
            /// Selects which loops get kicked. Mode 1: the timer kicks both loops. Mode 2: the
            /// timer kicks input and a notification kicks output. Mode 3: a notification kicks
            /// both. Any other value: nothing is kicked.
            /// </summary>
            public byte Mode;
            // cycle
            public uint Cycle;
            // lock
            public SemaphoreSlim hInTrigSem;
            public SemaphoreSlim hOutTrigSem;
            // task
            public byte InPriority;
            public byte OutPriority;

            public MYSTATE()
            {
                State = false;
                Run = false;
                Error = false;
                Live = 0;
                StartTime = 0;
                Mode = 0;
                // Milliseconds the auto-cycle loop sleeps between passes; the value is cast to int
                // for Thread.Sleep.
                Cycle = 1000;
                InPriority = 149;
                OutPriority = 148;
                hInTrigSem = null;
                hOutTrigSem = null;
            }
        }

        /// <summary>
        /// Creates the API wrapper and default state only; nothing is initialised or started until
        /// InitService.
        /// </summary>
        public edgeCode()
        {
            EGAPI = new edge_API();
            STATE = new MYSTATE();
        }

        /// <summary>
        /// Cancels the three loops, kicks the in/out loops so their waits return and they see the
        /// cancellation, and disposes the semaphores.
        /// </summary>
        public void Release()
        {
            try
            {
                // Tokens are cancelled before the kicks below so that each woken loop sees the
                // cancellation and breaks instead of running another pass.
                if (mThreadInServiceTS != null)
                {
                    mThreadInServiceTS.Cancel();
                    mThreadInServiceTS = null;
                }

                if (mThreadOutServiceTS != null)
                {
                    mThreadOutServiceTS.Cancel();
                    mThreadOutServiceTS = null;
                }

                if (mThreadAutoTS != null)
                {
                    mThreadAutoTS.Cancel();
                    mThreadAutoTS = null;
                }

                // Wakes the in/out loops blocked in WaitAsync. If a kick is already pending,
                // Release on a full semaphore throws SemaphoreFullException, which the kick method
                // logs, and the pending count still wakes the loop. If InitService never ran, the
                // semaphores are null and the kick methods catch and log that exception.
                KickInput();
                KickOutput();
                // Disposal comes after the kicks, because a disposed semaphore cannot be released.
                if (STATE.hInTrigSem != null)
                {
                    STATE.hInTrigSem.Dispose();
                }
                if (STATE.hOutTrigSem != null)
                {
                    STATE.hOutTrigSem.Dispose();
                }
            }
            catch (Exception ex) { LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message); }
        }

        #region message handller

        /// <summary>
        /// Serialises message handling, so a start, pause, kill and notification never interleave
        /// with each other.
        /// </summary>
        private object WMLOCK = new object();

        /// <summary>
        /// Callback registered with EgInit; returns the status of the handled action, 0 for ignored
        /// messages, or -1 if handling throws.
        /// </summary>
        public int MsgHandler(string senderName, int messNo, byte[] paramArray)
        {
            try
            {
                int result = 0;

                // lock, to avoid concurrent access
                lock (WMLOCK)
                {
                    switch (messNo)
                    {
                        case MSG_START:
                            result = StartService();
                            break;
                        // With a main-close callback present the result stays 0, and KillService
                        // is not called here.
                        case MSG_KILL:
                            if (mInstMainClose != null)
                            {
                                mInstMainClose();
                            }
                            else
                            {
                                result = KillService();
                            }
                            break;
                        case MSG_PAUSE:
                            result = PauseService();
                            break;
                        case MSG_NOTIFICATION:
                            // A notification kicks only the output loop in mode 2 and both loops
                            // in mode 3, and none while paused. Mode 1 relies only on the timed
                            // cycle.
                            if (!STATE.Run) break;
                            // Run is false after a pause, so notifications are ignored until the
                            // next start message.
                            switch (STATE.Mode)
                            {
                                case 2:
                                    KickOutput();
                                    break;
                                case 3:
                                    KickInput();
                                    KickOutput();
                                    break;
                                default:
                                    break;
                            }
                            break;
                        default:
                            result = 0;
                            break;
                    }

                }

                return result;
            }
            catch (Exception ex) { LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message); return -1; }
        }

        #endregion

        #region task

        /// <summary>
        /// Runs on a thread-pool task and returns to the caller at the first await. Cancellation is
        /// checked only at the top of each pass, so stopping can take up to Cycle ms; for example,
        /// with the default of 1000 ms the loop may sleep up to one second after Release.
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
                            if (cancelToken.IsCancellationRequested)
                            {
                                break;
                            }

                            // heart-beat
                            STATE.Live += 1;

                            // Property refresh runs before Run and Mode are read, so a changed
                            // mode is applied in the same pass.
                            GetProperty();

                            if (STATE.Run)
                            {
                                // Timer-driven kicks: Mode 1 kicks both loops and Mode 2 kicks
                                // only input; Mode 3 relies on notifications, and paused or other
                                // modes kick nothing.
                                switch (STATE.Mode)
                                {
                                    case 1:
                                        KickInput();
                                        KickOutput();
                                        break;
                                    case 2:
                                        KickInput();
                                        break;
                                    default:
                                        break;
                                }
                            }

                            // The indicator is updated on every pass, running or paused.
                            UpdateIndicator();

                            // Blocks the thread-pool thread for the whole cycle; a Cycle above
                            // int.MaxValue becomes negative after the cast, and Thread.Sleep
                            // rejects that with an exception.
                            Thread.Sleep((int)STATE.Cycle);
                        }
                    }
                    catch (Exception ex) { LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message); }
                });
            }
            catch (Exception ex) { LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message); }
        }

        /// <summary>
        /// Async void, so the caller cannot await it, and exceptions end here in the catch. Each
        /// wake-up first checks cancellation and otherwise sets Error from result, which is 0 in
        /// this loop, so Error is cleared.
        /// </summary>
        public async void ThreadInService(CancellationToken cancelToken)
        {
            try
            {
                int result = 0;

                while (true)
                {
                    // The semaphore starts with count 1, so the first wait returns at once and one
                    // pass runs right after InitService.
                    await STATE.hInTrigSem.WaitAsync();
                    // Checked after waking rather than before waiting, because Release wakes this
                    // loop with a kick after cancelling.
                    if (cancelToken.IsCancellationRequested)
                    {
                        break;
                    }

                    // error handler off
                    STATE.Error = result != 0;
                }
            }
            catch (Exception ex) { LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message); }
        }

        /// <summary>
        /// Same wait/check/clear-Error cycle as the input loop, driven by the output semaphore.
        /// </summary>
        public async void ThreadOutService(CancellationToken cancelToken)
        {
            try
            {
                int result = 0;

                while (true)
                {
                    await STATE.hOutTrigSem.WaitAsync();
                    if (cancelToken.IsCancellationRequested)
                    {
                        break;
                    }

                    // error handler off
                    STATE.Error = result != 0;
                }
            }
            catch (Exception ex) { LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message); }
        }

        /// <summary>
        /// Adds one permit for the input loop. With a maximum of 1, a second kick before the loop
        /// consumes the first one throws and is logged, so several kicks coalesce into one pass.
        /// </summary>
        public void KickInput()
        {
            try
            {
                STATE.hInTrigSem.Release();
            }
            catch (Exception ex) { LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message); }
        }

        /// <summary>
        /// Output-loop counterpart of KickInput, with the same coalescing of repeated kicks.
        /// </summary>
        public void KickOutput()
        {
            try
            {
                STATE.hOutTrigSem.Release();
            }
            catch (Exception ex) { LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message); }
        }

        #endregion

        #region service function

        /// <summary>
        /// Returns 0 with no API calls, so InitService's tag-creation step reports success.
        /// </summary>
        public int CreateServiceTags()
        {
            try
            {
                return 0;
            }
            catch (Exception ex) { LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message); return -1; }
        }

        public int UpdateIndicator()
        {
            try
            {
                return 0;
            }
            catch (Exception ex) { LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message); return -1; }
        }

        public int GetProperty()
        {
            try
            {
                return 0;
            }
            catch (Exception ex) { LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message); return -1; }
        }

        /// <summary>
        /// Sets Run so that the auto-cycle loop and notifications begin kicking; the status of
        /// UpdateIndicator is not checked.
        /// </summary>
        public int StartService()
        {
            try
            {
                STATE.Run = true;

                // update state
                UpdateIndicator();

                return 0;
            }
            catch (Exception ex) { LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message); return -1; }
        }
        
        /// <summary>
        /// Clears Run; the loops keep running and can still be woken by a kick that is already
        /// pending.
        /// </summary>
        public int PauseService()
        {
            try
            {
                STATE.Run = false;

                UpdateIndicator();

                return 0;
            }
            catch (Exception ex) { LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message); return -1; }
        }

        /// <summary>
        /// Must be called once before any kick or Release. A failed step is reported through WARN
        /// but does not stop the later steps.
        /// </summary>
        public int InitService()
        {
            try
            {
                int result = 0;

                LOG("[LOG] Start EgBrow Service");

                // config edge API
                edge_API.EDGECONFIG _edgeConf = EGAPI.EDGE_CONFIG_DEFAULT;
                // Routes every API message to MsgHandler, which can therefore be called on the
                // API's thread as soon as EgInit returns.
                _edgeConf.mInstMessFunc = new edge_API.InstanceMessageHandler(MsgHandler);
                result = EGAPI.EgInit(_edgeConf);
                // WARN records the file and line of this call automatically, so each failed step
                // can be told apart in the output.
                if (result != 0) { WARN(result); }
                
                // get service property
                result = GetProperty();
                if (result != 0) { WARN(result); }

                // create service tags
                result = CreateServiceTags();
                if (result != 0) { WARN(result); }

                // create semaphore slim
                STATE.hInTrigSem = new SemaphoreSlim(1, 1);
                // Both semaphores are created before the loops start, because each loop awaits its
                // semaphore immediately. Initial count 1 with maximum 1 gives each loop one pass
                // at start and at most one pending kick.
                STATE.hOutTrigSem = new SemaphoreSlim(1, 1);

                // create task thread for receiver
                mThreadInServiceTS = new CancellationTokenSource();
                // The loop methods are async void and return at their first await, so the three
                // calls below do not block.
                ThreadInService(mThreadInServiceTS.Token);

                // create task thread for sender
                mThreadOutServiceTS = new CancellationTokenSource();
                ThreadOutService(mThreadOutServiceTS.Token);

                // create task thread for auto cycle
                mThreadAutoTS = new CancellationTokenSource();
                ThreadAutoCycle(mThreadAutoTS.Token);
                
                // update state
                STATE.State = true;

                // The value returned is CreateServiceTags' status, since later steps do not
                // reassign result; EgInit and GetProperty failures appear only as warnings.
                return result;
            }
            catch (Exception ex) { LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message); return -1; }
        }

        /// <summary>
        /// Stops the kicking and marks the service stopped, but does not cancel the loops; Release
        /// does that.
        /// </summary>
        public int KillService()
        {
            try
            {
                PauseService();

                // update state
                STATE.State = false;

                UpdateIndicator();

                LOG("[LOG] End EgBrow Service");

                return 0;
            }
            catch (Exception ex) { LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message); return -1; }
        }
        #endregion

        #region logger
        /// <summary>
        /// The compiler fills filePath and lineNumber with the caller's location.
        /// </summary>
        public void WARN(int reason, [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            try
            {
                // The reason is printed as eight lowercase hex digits: 42 becomes 0000002a and -1
                // becomes ffffffff.
                Console.WriteLine("EgBrow service warning at file(" + filePath + ") ,line(" + lineNumber.ToString() + ")  ,reason 0x" + reason.ToString("x8"));
            }
            catch { }
        }

        /// <summary>
        /// Console output errors are swallowed, so logging never throws into the caller's catch
        /// block.
        /// </summary>
        public void LOG(string message)
        {
            try
            {
                Console.WriteLine("EgBrow : " + message);
            }
            catch { }
        }
        #endregion

        #region Tag management
        /// <summary>
        /// An API failure returns 0 here, the same as an empty tag table.
        /// </summary>
        public uint GetTagListCount()
        {
            uint count = 0;

            if (EGAPI.EgTagGetCount(ref count) == 0)
            {
                return count;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Appends to the caller's list without clearing it, so calling this twice duplicates
        /// entries.
        /// </summary>
        public void GetTagList(ref TagList _taglist)
        {
            try
            {
                uint count = 0;
                // get count
                if (EGAPI.EgTagGetCount(ref count) != 0) return;

                // let's start to get all idx information
                edge_API.EGOBJINDEX[] eg_indexes = new edge_API.EGOBJINDEX[count];
                // Count is passed by ref and the loop below uses whatever count the enum call
                // leaves in it.
                if (EGAPI.EgTagGetEnum(ref eg_indexes, ref count) != 0) return;

                // i is the enumeration position, so a tag that fails to load leaves a gap in the
                // stored positions; for example, if entry 1 of 3 fails, the items get 0 and 2.
                for (int i = 0; i < count; i++)
                {
                    // get _tag rec
                    TagInfo _rec = GetTagProperty(eg_indexes[i]);

                    // Tags whose properties could not be read are skipped rather than aborting the
                    // whole list.
                    if (_rec == null) continue;
                    else
                    {
                        // add tag in list
                        _taglist.Add(new TagItem(i, eg_indexes[i], _rec));
                    }

                }

                // update
                _taglist.Refresh();
            }
            catch (Exception ex) { LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message); }

        }

        /// <summary>
        /// Reads every property by index and ORs the statuses, so one failed read fails the whole
        /// record. The logged value is the OR of the codes, not any single code; for example, 0x1
        /// and 0x4 are logged as 5.
        /// </summary>
        public TagInfo GetTagProperty(edge_API.EGOBJINDEX idx)
        {
            try
            {
                int result = 0;
                object _name = new object();
                object _type = new object();
                object _size = new object();
                object _src = new object();
                object _comm = new object();
                object _val = new object();
                ushort _fifo_remain = 0;
                object _fifo_rec_cnt = null;

                result |= EGAPI.EgTagGetPropertyByIndex(idx, "Name", ref _name);
                result |= EGAPI.EgTagGetPropertyByIndex(idx, "Type", ref _type);
                result |= EGAPI.EgTagGetPropertyByIndex(idx, "Size", ref _size);
                result |= EGAPI.EgTagGetPropertyByIndex(idx, "Source", ref _src);
                result |= EGAPI.EgTagGetPropertyByIndex(idx, "Comment", ref _comm);
                result |= EGAPI.EgTagReadByIndex(idx, ref _val, false);
                // The is-check guards the comparison when the Type read failed and _type is still
                // the plain placeholder object; only FIFO tags make the two extra reads.
                if (_type is ushort && (ushort)_type == TYPE_FIFO16)
                {
                    _fifo_rec_cnt = new object();
                    result |= EGAPI.EgTagGetPropertyByIndex(idx, "RecordCount", ref _fifo_rec_cnt);
                    result |= EGAPI.EgTagGetRemainFIFOByIndex(idx, ref _fifo_remain);
                }

                if (result == 0)
                {
                    TagInfo item = new TagInfo();
                    item.Name = _name.ToString();
                    // These unboxing casts need the API to box Type and Size as ushort; any other
                    // boxed type throws InvalidCastException, and the catch returns null.
                    item.Type = (ushort)_type;
                    item.Size = (ushort)_size;
                    item.Source = _src.ToString();
                    item.Comment = _comm.ToString();
                    item.Var = _val;
                    // For non-FIFO tags FIFO_RecordCount keeps TagInfo's default value, and
                    // FIFO_Remain is set to 0.
                    if (_fifo_rec_cnt != null)
                    {
                        item.FIFO_RecordCount = (ushort)_fifo_rec_cnt;
                    }
                    item.FIFO_Remain = _fifo_remain;
                    return item;
                }
                else
                {
                    LOG("GetTagProperty Error: " + result.ToString());
                    return null;
                }
            }
            catch (Exception ex) { LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message); return null; }
        }

        /// <summary>
        /// Name-based twin of the index overload, with the same OR-ed status, FIFO extras and
        /// null-on-failure rule; used for dataset members, which are known only by name.
        /// </summary>
        public TagInfo GetTagProperty(string name)
        {
            try
            {
                int result = 0;
                object _name = new object();
                object _type = new object();
                object _size = new object();
                object _src = new object();
                object _comm = new object();
                object _val = new object();
                ushort _fifo_remain = 0;
                object _fifo_rec_cnt = null;

                result |= EGAPI.EgTagGetProperty(name, "Name", ref _name);
                result |= EGAPI.EgTagGetProperty(name, "Type", ref _type);
                result |= EGAPI.EgTagGetProperty(name, "Size", ref _size);
                result |= EGAPI.EgTagGetProperty(name, "Source", ref _src);
                result |= EGAPI.EgTagGetProperty(name, "Comment", ref _comm);
                result |= EGAPI.EgTagRead(name, ref _val, false);
                if (_type is ushort && (ushort)_type == TYPE_FIFO16)
                {
                    _fifo_rec_cnt = new object();
                    result |= EGAPI.EgTagGetProperty(name, "RecordCount", ref _fifo_rec_cnt);
                    result |= EGAPI.EgTagGetRemainFIFO(name, ref _fifo_remain);
                }

                if (result == 0)
                {
                    TagInfo item = new TagInfo();
                    item.Name = _name.ToString();
                    item.Type = (ushort)_type;
                    item.Size = (ushort)_size;
                    item.Source = _src.ToString();
                    item.Comment = _comm.ToString();
                    item.Var = _val;
                    if (_fifo_rec_cnt != null)
                    {
                        item.FIFO_RecordCount = (ushort)_fifo_rec_cnt;
                    }
                    item.FIFO_Remain = _fifo_remain;
                    return item;
                }
                else
                {
                    LOG("GetTagProperty Error: " + result.ToString());
                    return null;
                }
            }
            catch (Exception ex) { LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message); return null; }
        }

        /// <summary>
        /// One boxed buffer is reused. If a read fails, the tag keeps its own last value.
        /// </summary>
        public void UpdateTagsVal(ref TagList _taglist)
        {
            try
            {
                object _val = new object();

                foreach (TagItem tag in _taglist)
                {
                    // Only a successful read replaces Var, so after a failed read the tag still
                    // shows its previous value.
                    if (EGAPI.EgTagReadByIndex(tag.index, ref _val, false) == 0) tag.rec.Var = _val;

                    if (tag.rec.Type == TYPE_FIFO16)
                    {
                        // The remaining count is written directly into the record through ref, and
                        // the status of this call is not checked.
                        EGAPI.EgTagGetRemainFIFOByIndex(tag.index, ref tag.rec.FIFO_Remain);
                    }

                    // Refresh is called once per tag, after both the value and the FIFO fields are
                    // updated.
                    tag.Refresh();
                }
            }
            catch (Exception ex) { LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message); }
        }

        /// <summary>
        /// Reads each dataset member by tag name, not by index, and keeps the last value when a
        /// read fails.
        /// </summary>
        public void UpdateDsetTagsVal(ref DsetList _list)
        {
            try
            {
                object _val = new object();

                foreach (DsetItem _dset in _list)
                {
                    foreach (TagItem tag in _dset.TagItems)
                    {
                        if (EGAPI.EgTagRead(tag.Name, ref _val, false) == 0) tag.rec.Var = _val;
                        tag.Refresh();
                    }
                }
            }
            catch (Exception ex) { LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message); }
        }

        /// <summary>
        /// Computes how many records are waiting in a mailbox ring buffer from its header. On
        /// failure both outputs stay 0 and the API status is returned.
        /// </summary>
        public int GetMailboxInfo(string mbName, out uint writePos, out uint rcvNum)
        {
            int result = 0;
            edge_API.RTCDHEADER _info = new edge_API.RTCDHEADER();
            writePos = 0;
            rcvNum = 0;

            result = EGAPI._EgMailboxGetInfo(mbName, ref _info);

            // Equal positions mean 0. If write is behind read, the count wraps: record_num 10,
            // read 7, write 2 gives 10 - 7 + 2 = 5. Otherwise it is the difference: read 2, write
            // 5 gives 3.
            if (result == 0)
            {
                uint _writePos = _info.write_pos;
                uint _readPos = _info.read_pos;
                uint _num = _info.record_num;
                uint _rcvNum = 0;

                // get rcvDataNum
                if (_writePos == _readPos) _rcvNum = 0;
                else if (_writePos < _readPos) _rcvNum = _num - _readPos + _writePos;
                else _rcvNum = _writePos - _readPos;

                writePos = _writePos;
                rcvNum = _rcvNum;
            }

            return result;
        }

        /// <summary>
        /// Turns the user's WriteValue text into a boxed value of the tag's type, ready for
        /// WriteTagValue. Unknown types, and byte input with a bad token, give null; parse
        /// exceptions are logged and rethrown.
        /// </summary>
        public object ConvertData(TagItem item)
        {
            object data = null;
            try
            {
                // The numeric Parse calls use the current culture and throw on text that is out of
                // range or badly formed; for example, "300" fails for an 8-bit type.
                switch (item.Type)
                {
                    case TYPE_BOOL:
                        data = bool.Parse(item.WriteValue);
                        break;
                    case TYPE_I1:
                        data = sbyte.Parse(item.WriteValue);
                        break;
                    case TYPE_UI1:
                        data = byte.Parse(item.WriteValue);
                        break;
                    case TYPE_I2:
                        data = short.Parse(item.WriteValue);
                        break;
                    case TYPE_UI2:
                        data = ushort.Parse(item.WriteValue);
                        break;
                    case TYPE_I4:
                        data = int.Parse(item.WriteValue);
                        break;
                    case TYPE_UI4:
                        data = uint.Parse(item.WriteValue);
                        break;
                    case TYPE_I8:
                        data = long.Parse(item.WriteValue);
                        break;
                    case TYPE_UI8:
                        data = ulong.Parse(item.WriteValue);
                        break;
                    case TYPE_R4:
                        data = float.Parse(item.WriteValue);
                        break;
                    case TYPE_R8:
                        data = double.Parse(item.WriteValue);
                        break;
                    case TYPE_STRING:
                        data = item.WriteValue;
                        break;
                    // Byte and FIFO payloads are hex bytes separated by '|': "0A|ff|3" becomes
                    // {0x0A, 0xFF, 0x03}.
                    case TYPE_BYTEARRAY:
                    case TYPE_FIFO16:
                        bool isErrorFlag = false;
                        // A null WriteValue makes Split throw here, and the catch below logs and
                        // rethrows it.
                        string[] splt = item.WriteValue.Split('|');
                        byte[] bytePayload = new byte[splt.Length];
                        for (int l = 0; l < bytePayload.Length; l++)
                        {
                            // An empty token, such as from "0A||ff", from a trailing '|', or from
                            // an empty WriteValue, rejects the whole payload, as does any token
                            // that is not hex or is above FF.
                            if (splt[l] == "")
                            {
                                isErrorFlag = true;
                                break;
                            }
                            else if (byte.TryParse(splt[l],System.Globalization.NumberStyles.HexNumber, null, out byte result))
                            {
                                bytePayload[l] = result;
                            }
                            else
                            {
                                isErrorFlag = true;
                                break;
                            }
                        }

                        // On error data stays null, and the caller receives null instead of an
                        // exception.
                        if (!isErrorFlag)
                        {
                            data = bytePayload;
                        }
                        break;
                    default:
                        break;
                }
                
                return data;
            }
            catch (Exception ex) { LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message); throw; }
        }

        /// <summary>
        /// Returns the API status unchanged; only exceptions are logged, and they are rethrown.
        /// </summary>
        public int WriteTagValue(string tagName, object val)
        {
            try
            {
                return EGAPI.EgTagWrite(tagName, val);
            }
            catch (Exception ex) { LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message); throw; }
        }
        #endregion

        #region Service management
        /// <summary>
        /// Returns 0 both on API failure and when there are no services.
        /// </summary>
        public uint GetServListCount()
        {
            uint count = 0;

            if (EGAPI.EgServiceGetCount(ref count) == 0)
            {
                return count;
            }
            else
            {
                return 0;
            }
        }
        
        /// <summary>
        /// Same count, enum, load, append and refresh pattern as GetTagList; the list is appended
        /// to, not cleared.
        /// </summary>
        public void GetServList(ref ServList _list)
        {
            try
            {
                uint count = 0;
                // get count
                if (EGAPI.EgServiceGetCount(ref count) != 0) return;

                // let's start to get all idx information
                edge_API.EGOBJINDEX[] eg_indexes = new edge_API.EGOBJINDEX[count];
                if (EGAPI.EgServiceGetEnum(ref eg_indexes, ref count) != 0) return;

                for (int i = 0; i < count; i++)
                {
                    // get _rec
                    ServInfo _rec = GetServProperty(eg_indexes[i]);

                    if (_rec == null) continue;
                    else
                    {
                        // add item in list
                        _list.Add(new ServItem(i, eg_indexes[i], _rec));
                    }

                }

                // update
                _list.Refresh();
            }
            catch (Exception ex) { LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message); }
        }
        
        /// <summary>
        /// Loads a service's registry properties and four live values from tags named
        /// SERVICE.&lt;Name&gt;.Status, .Error, .Run and .Live. All statuses are OR-ed, so any
        /// failed read returns null.
        /// </summary>
        public ServInfo GetServProperty(edge_API.EGOBJINDEX idx)
        {
            try
            {
                int result = 0;
                object _name = new object();
                object _path = new object();
                object _arg = new object();
                object _nodename = new object();

                object _var_Status = new object();
                object _var_Error = new object();
                object _var_Run = new object();
                object _var_Live = new object();
                object _mboxName = new object();

                result |= EGAPI.EgServiceGetPropertyByIndex(idx, "Name", ref _name);
                result |= EGAPI.EgServiceGetPropertyByIndex(idx, "Path", ref _path);
                result |= EGAPI.EgServiceGetPropertyByIndex(idx, "Arg", ref _arg);
                result |= EGAPI.EgServiceGetPropertyByIndex(idx, "NodeName", ref _nodename);
                result |= EGAPI.EgServiceGetPropertyByIndex(idx, "MailboxName", ref _mboxName);
                // These tag names use the Name just read; if that read failed, the names are built
                // from the placeholder object, but the record is rejected anyway because result is
                // already nonzero.
                result |= EGAPI.EgTagRead(string.Format("SERVICE.{0}.Status", _name.ToString()), ref _var_Status, false);
                result |= EGAPI.EgTagRead(string.Format("SERVICE.{0}.Error", _name.ToString()), ref _var_Error, false);
                result |= EGAPI.EgTagRead(string.Format("SERVICE.{0}.Run", _name.ToString()), ref _var_Run, false);
                result |= EGAPI.EgTagRead(string.Format("SERVICE.{0}.Live", _name.ToString()), ref _var_Live, false);

                if (result == 0)
                {
                    ServInfo item = new ServInfo();
                    item.Name = _name.ToString();
                    item.Path = _path.ToString();
                    item.Arg = _arg.ToString();
                    item.NodeName = _nodename.ToString();
                    item.Var_Status = _var_Status;
                    item.Var_Error = _var_Error;
                    item.Var_Run = _var_Run;
                    item.Var_Live = _var_Live;
                    item.MboxName = _mboxName.ToString();

                    return item;
                }
                else
                {
                    LOG("GetServProperty Error: " + result.ToString());
                    return null;
                }
            }
            catch (Exception ex) { LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message); return null; }
        }
        
        /// <summary>
        /// Reuses one value buffer across four reads; a field whose read fails keeps its own last
        /// value.
        /// </summary>
        public void UpdateContainersVal(ref ServList _list)
        {
            try
            {
                object _val = new object();

                foreach (ServItem item in _list)
                {
                    // Each field changes only when its own read succeeds, so one failed tag does
                    // not blank the others.
                    if (EGAPI.EgTagRead(string.Format("SERVICE.{0}.Status", item.Name), ref _val, false) == 0) item.rec.Var_Status = _val;
                    if (EGAPI.EgTagRead(string.Format("SERVICE.{0}.Error", item.Name), ref _val, false) == 0) item.rec.Var_Error = _val;
                    if (EGAPI.EgTagRead(string.Format("SERVICE.{0}.Run", item.Name), ref _val, false) == 0) item.rec.Var_Run = _val;
                    if (EGAPI.EgTagRead(string.Format("SERVICE.{0}.Live", item.Name), ref _val, false) == 0) item.rec.Var_Live = _val;

                    item.Refresh();
                }
            }
            catch (Exception ex) { LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message); }
        }
        #endregion

        #region Collector management
        /// <summary>
        /// Returns 0 both on API failure and when there are no collectors.
        /// </summary>
        public uint GetClctListCount()
        {
            uint count = 0;

            if (EGAPI.EgCollectorGetCount(ref count) == 0)
            {
                return count;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// The service list must already be filled, because each collector's Type is set by looking
        /// up its owner service in it; with an empty list every Type stays false.
        /// </summary>
        public void GetClctList(ref ClctList _list, ref ServList _servList)
        {
            try
            {
                uint count = 0;
                // get count
                if (EGAPI.EgCollectorGetCount(ref count) != 0) return;

                // let's start to get all idx information
                edge_API.EGOBJINDEX[] eg_indexes = new edge_API.EGOBJINDEX[count];
                if (EGAPI.EgCollectorGetEnum(ref eg_indexes, ref count) != 0) return;

                for (int i = 0; i < count; i++)
                {
                    // get _rec
                    ClctInfo _rec = GetClctProperty(eg_indexes[i], ref _servList);

                    if (_rec == null) continue;
                    else
                    {
                        // add item in list
                        _list.Add(new ClctItem(i, eg_indexes[i], _rec));
                    }

                }

                // update
                _list.Refresh();
            }
            catch (Exception ex) { LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message); }
        }

        /// <summary>
        /// Reads the collector's properties, then sets Type from its owner service. The unboxing
        /// casts to uint and byte throw if the API boxes other types, and the catch turns that into
        /// null.
        /// </summary>
        public ClctInfo GetClctProperty(edge_API.EGOBJINDEX idx, ref ServList _servList)
        {
            try
            {
                int result = 0;
                object _clctName = new object();
                object _ownerName = new object();
                object _interval = new object();
                object _priority = new object();
                object _ColSize = new object();
                object _RowSize = new object();
                object _dsetName = new object();

                result |= EGAPI.EgCollectorGetPropertyByIndex(idx, "Name", ref _clctName);
                result |= EGAPI.EgCollectorGetPropertyByIndex(idx, "OwnerName", ref _ownerName);
                result |= EGAPI.EgCollectorGetPropertyByIndex(idx, "Interval", ref _interval);
                result |= EGAPI.EgCollectorGetPropertyByIndex(idx, "Priority", ref _priority);
                result |= EGAPI.EgCollectorGetPropertyByIndex(idx, "ColSize", ref _ColSize);
                result |= EGAPI.EgCollectorGetPropertyByIndex(idx, "RowSize", ref _RowSize);
                result |= EGAPI.EgCollectorGetPropertyByIndex(idx, "DatasetName", ref _dsetName);

                if (result == 0)
                {
                    ClctInfo item = new ClctInfo();
                    item.Name = _clctName.ToString();
                    item.OwnerName = _ownerName.ToString();
                    item.Interval = (uint)_interval;
                    item.Priority = (byte)_priority;
                    item.ColSize = (uint)_ColSize;
                    item.RowSize = (uint)_RowSize;
                    item.DsetName = _dsetName.ToString();
                    item.Type = false;
                    // Type stays false when no service has the owner's name.
                    foreach (ServItem _serv in _servList)
                    {
                        // The match is by exact, case-sensitive name, and the search stops at the
                        // first service with that name.
                        if (_serv.Name.Equals(item.OwnerName))
                        {
                            // Only the extension ".rta" in exactly this case sets Type to true;
                            // ".RTA" or any other extension leaves it false.
                            if (System.IO.Path.GetExtension(_serv.Path).Equals(".rta"))
                            {
                                item.Type = true;
                            }
                            break;
                        }
                    }

                    return item;
                }
                else
                {
                    LOG("GetClctProperty Error: " + result.ToString());
                    return null;
                }
            }
            catch (Exception ex) { LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message); return null; }
        }

        /// <summary>
        /// The collector's own name is used as the mailbox name. When the lookup fails, the item
        /// keeps its previous counters and is not refreshed.
        /// </summary>
        public void UpdateCollectorVal(ref ClctList _list)
        {
            try
            {
                foreach (ClctItem item in _list)
                {
                    uint writePos;
                    uint rcvNum;
                    if (GetMailboxInfo(item.Name, out writePos, out rcvNum) == 0)
                    {
                        item.rec.WritePos = writePos;
                        item.rec.RcvDataNum = rcvNum;

                        item.Refresh();
                    }
                }
            }
            catch (Exception ex) { LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message); }
        }
        #endregion

        #region Dataset management
        /// <summary>
        /// Returns 0 both on API failure and when there are no datasets.
        /// </summary>
        public uint GetDsetListCount()
        {
            uint count = 0;

            if (EGAPI.EgDatasetGetCount(ref count) == 0)
            {
                return count;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Same enumeration pattern as the other Get*List methods; each dataset loads its member
        /// tags inside GetDsetProperty.
        /// </summary>
        public void GetDsetList(ref DsetList _list)
        {
            try
            {
                uint count = 0;
                // get count
                if (EGAPI.EgDatasetGetCount(ref count) != 0) return;

                // let's start to get all idx information
                edge_API.EGOBJINDEX[] eg_indexes = new edge_API.EGOBJINDEX[count];
                if (EGAPI.EgDatasetGetEnum(ref eg_indexes, ref count) != 0) return;

                for (int i = 0; i < count; i++)
                {
                    // get _rec
                    DsetInfo _rec = GetDsetProperty(eg_indexes[i]);

                    if (_rec == null) continue;
                    else
                    {
                        // add item in list
                        _list.Add(new DsetItem(i, eg_indexes[i], _rec));
                    }

                }

                // update
                _list.Refresh();
            }
            catch (Exception ex) { LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message); }
        }
        
        /// <summary>
        /// Reads the name and item count, then walks the members with a first/next cursor and
        /// resolves each member by tag name. The member walk only adds fewer members; it never
        /// makes the method return null.
        /// </summary>
        public DsetInfo GetDsetProperty(edge_API.EGOBJINDEX idx)
        {
            try
            {
                int result = 0;
                object _dsetName = new object();
                object _itemNum = new object();
                edge_API.TDSLINK tdsLink = new edge_API.TDSLINK();

                result |= EGAPI.EgDatasetGetPropertyByIndex(idx, "Name", ref _dsetName);
                result |= EGAPI.EgDatasetGetPropertyByIndex(idx, "ItemNum", ref _itemNum);

                if (result == 0)
                {
                    DsetInfo item = new DsetInfo();
                    item.Name = _dsetName.ToString();
                    item.Count = (uint)_itemNum;

                    // ItemNum limits the walk; for example, with ItemNum 3 there is one GetFirst
                    // call and at most two GetNext calls.
                    for (uint i = 0; i < item.Count; i++)
                    {
                        if (i == 0)
                        {
                            result = EGAPI.EgDatasetGetFirst(item.Name, ref tdsLink);
                        }
                        else
                        {
                            result = EGAPI.EgDatasetGetNext(ref tdsLink);
                        }
                        // GetTagProperty can return null, and that null is added to tagInfo as it
                        // is.
                        if (result == 0)
                        {
                            item.tagInfo.Add(GetTagProperty(tdsLink.pTagName));
                        }
                        else if (result == ERR_TAG_NOT_EXIST)
                        {
                            // A missing tag ends the walk early, so tagInfo can hold fewer entries
                            // than Count.
                            break;
                        }
                        else
                        {
                            // Other errors are only logged; the loop goes on and calls GetNext
                            // with the same cursor.
                            LOG(string.Format("# [ERROR] : EgDatasetGetFirst/Next Status:0x{0}\n", result.ToString("X")));
                        }
                    }
                    return item;
                }
                else
                {
                    LOG("GetClctProperty Error: " + result.ToString());
                    return null;
                }
            }
            catch (Exception ex) { LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message); return null; }
        }
        #endregion

        #region Mailbox management
        /// <summary>
        /// Returns 0 both on API failure and when there are no mailboxes.
        /// </summary>
        public uint GetMboxListCount()
        {
            uint count = 0;

            if (EGAPI.EgMailboxGetCount(ref count) == 0)
            {
                return count;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Same enumeration pattern as GetTagList; the list is appended to and refreshed once at
        /// the end.
        /// </summary>
        public void GetMboxList(ref MboxList _list)
        {
            try
            {
                uint count = 0;
                // get count
                if (EGAPI.EgMailboxGetCount(ref count) != 0) return;

                // let's start to get all idx information
                edge_API.EGOBJINDEX[] eg_indexes = new edge_API.EGOBJINDEX[count];
                if (EGAPI.EgMailboxGetEnum(ref eg_indexes, ref count) != 0) return;

                for (int i = 0; i < count; i++)
                {
                    // get _rec
                    MboxInfo _rec = GetMboxProperty(eg_indexes[i]);

                    if (_rec == null) continue;
                    else
                    {
                        // add item in list
                        _list.Add(new MboxItem(i, eg_indexes[i], _rec));
                    }

                }

                // update
                _list.Refresh();
            }
            catch (Exception ex) { LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message); }
        }

        /// <summary>
        /// All three statuses are OR-ed, so any failed read returns null; ColSize and RowSize must
        /// be boxed as uint, or the catch returns null.
        /// </summary>
        public MboxInfo GetMboxProperty(edge_API.EGOBJINDEX idx)
        {
            try
            {
                int result = 0;
                object _name = new object();
                object _colSize = new object();
                object _rowSize = new object();

                result |= EGAPI.EgMailboxGetPropertyByIndex(idx, "Name", ref _name);
                result |= EGAPI.EgMailboxGetPropertyByIndex(idx, "ColSize", ref _colSize);
                result |= EGAPI.EgMailboxGetPropertyByIndex(idx, "RowSize", ref _rowSize);

                if (result == 0)
                {
                    MboxInfo item = new MboxInfo();
                    item.Name = _name.ToString();
                    item.ColSize = (uint)_colSize;
                    item.RowSize = (uint)_rowSize;

                    return item;
                }
                else
                {
                    LOG("GetMboxProperty Error: " + result.ToString());
                    return null;
                }
            }
            catch (Exception ex) { LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message); return null; }
        }

        /// <summary>
        /// Uses GetMailboxInfo's ring-buffer count; a mailbox whose header read fails keeps its
        /// previous values and is not refreshed.
        /// </summary>
        public void UpdateMboxVal(ref MboxList _list)
        {
            try
            {
                foreach (MboxItem item in _list)
                {
                    uint writePos;
                    uint rcvNum;
                    if (GetMailboxInfo(item.Name, out writePos, out rcvNum) == 0)
                    {
                        item.rec.WritePos = writePos;
                        item.rec.RcvDataNum = rcvNum;

                        item.Refresh();
                    }
                }
            }
            catch (Exception ex) { LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message); }
        }
        #endregion
    }
}
