using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using EdgeCode;
using RTedge;
using Xunit;

namespace Tests
{
    /// <summary>IOSample's edgeCode (IOLogic.cs) as its MainWindow joins it.</summary>
    public class IOSampleTests : EngineTest
    {
        /// <summary>EgInit registers this process under its own name, the test host's file name.</summary>
        static readonly string Own = Path.GetFileNameWithoutExtension(Environment.GetCommandLineArgs()[0]);

        /// <summary>The window's input tag.</summary>
        const string Input = "SERVICE.IOSample.Live";

        /// <summary>
        /// The window's start: IOSample's service tags as the engine creates them for a service, the
        /// configuration's end already in this process's mailbox, then InitService.
        /// </summary>
        void Init(edgeCode p)
        {
            foreach (var tag in new[] { Tuple.Create("Status", 3), Tuple.Create("Error", 1), Tuple.Create("Run", 1),
                Tuple.Create("Live", 7), Tuple.Create("State2Depend", 3) })
            {
                api.EgTagCreate("SERVICE.IOSample." + tag.Item1, (ushort)tag.Item2, 0, "", "");
                api.EgTagWrite("SERVICE.IOSample." + tag.Item1, 0);
            }
            edge_API.RTCDMEMINFO info = new edge_API.RTCDMEMINFO();
            api.EgMailboxCreate(Own, ref info);
            Send(Own, EGDEFINE.EGFW_SIGNAL.SIG_EGFW_INITEND_REQ, null);
            // edgeCode's loops are async void and one never ends: started under xunit's context the
            // test would wait for them; the window's dispatcher does not
            SynchronizationContext.SetSynchronizationContext(null);
            p.InitService(Input);
        }

        /// <summary>The window's Window_Closing.</summary>
        static void Close(edgeCode p)
        {
            p.KillService();
            p.EGAPI.EgFinalize();
            p.Release();
        }

        void Message(int no)
        {
            Assert.Equal(0, api.EgMailboxSendSC(Own, "Tester", no, null));
        }

        [Fact]
        public void Start_CreatesWriteTestAndWritesTheIndicatorsEachCycle_CloseTakesThemDown()
        {
            edgeCode p = new edgeCode();
            Init(p);
            try
            {
                object type = null;
                Assert.Equal(0, api.EgTagGetProperty("SERVICE.IOSample.WriteTest", "Type", ref type));
                Assert.Equal((ushort)7, type);
                Assert.True(WaitFor(() => (uint)Read("SERVICE.IOSample.Live") >= 2));
                Assert.Equal((byte)1, Read("SERVICE.IOSample.Status"));
                Assert.Equal(false, Read("SERVICE.IOSample.Run"));
                Assert.Equal(false, Read("SERVICE.IOSample.Error"));
            }
            finally
            {
                Close(p);
            }
            Assert.Equal((byte)0, Read("SERVICE.IOSample.Status"));
        }

        [Fact]
        public void Input_WhenStartedInAutoModeEachCycleRaisesTheEventWithTheInputTagsValue()
        {
            var values = new ConcurrentQueue<uint>();
            edgeCode p = new edgeCode();
            p.mRefreshEvent += (sender, e) => values.Enqueue(e.Value);
            Init(p);
            try
            {
                Assert.True(values.IsEmpty);
                // the first pass has written the input tag, so no read after the start can see Init's 0
                Assert.True(WaitFor(() => Read(Input) is uint n && n >= 1));
                p.StartService();
                Assert.Equal(true, Read("SERVICE.IOSample.Run"));
                // the input tag is the service's own Live count: every pass reads it anew
                Assert.True(WaitFor(() => values.Distinct().Count() >= 2));
                uint live = (uint)Read(Input);
                Assert.All(values, v => Assert.InRange(v, 1u, live));
                Assert.Equal(false, Read("SERVICE.IOSample.Error"));
            }
            finally
            {
                Close(p);
            }
        }

        [Fact]
        public void Messages_102And103SwitchRun_104ReadsOnceInManualMode_101CallsMainClose()
        {
            var values = new BlockingCollection<uint>();
            var closed = new ManualResetEventSlim();
            edgeCode p = new edgeCode();
            p.mInstMainClose += () => closed.Set();
            p.mRefreshEvent += (sender, e) => values.Add(e.Value);
            Init(p);
            api.EgTagCreate("SERVICE.IOSample.Mode", 3, 0, "", "");
            try
            {
                Message(102);
                Assert.True(WaitFor(() => true.Equals(Read("SERVICE.IOSample.Run"))));
                Message(103);
                Assert.True(WaitFor(() => false.Equals(Read("SERVICE.IOSample.Run"))));

                api.EgTagWrite("SERVICE.IOSample.Mode", EDGECONST.MODE_MANUAL);
                Assert.True(WaitFor(() => p.STATE.Mode == EDGECONST.MODE_MANUAL));
                uint v;
                while (values.TryTake(out v)) { }
                Assert.False(values.TryTake(out v, 1500));
                Message(104);
                Assert.True(values.TryTake(out v, 60000));

                Assert.False(closed.IsSet);
                Message(101);
                Assert.True(closed.Wait(60000));
            }
            finally
            {
                api.EgTagWrite("SERVICE.IOSample.Mode", EDGECONST.MODE_AUTO);
                Close(p);
            }
        }
    }
}
