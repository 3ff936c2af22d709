using System;
using System.IO;
using System.Text;
using System.Threading;
using DispSmplCommon;
using EdgeCode;
using RTedge;
using Xunit;

namespace Tests
{
    /// <summary>DispSmpl's edgeCode as its MainWindow joins it, configured as EgBoot configures a service.</summary>
    public class DispSmplTests : EngineTest
    {
        /// <summary>EgInit registers this process under its own name, the test host's file name.</summary>
        static readonly string Own = Path.GetFileNameWithoutExtension(Environment.GetCommandLineArgs()[0]);

        /// <summary>
        /// The collector reference CLCT1 on dataset DS1 (a DOUBLE, an INT16 and a UINT32 tag) and the
        /// collector CLCTMBOX on DS2 of the same layout, other values; then the window's start:
        /// InitService with the configuration (the reference, then its end) already in this
        /// process's mailbox; without reference, the configuration names no collector reference.
        /// </summary>
        edgeCode Open(bool reference = true)
        {
            foreach (string ds in new[] { "DS1", "DS2" })
            {
                if (api.EgDatasetCreate(ds) != 0) continue;
                api.EgTagCreate(ds + ".A", (ushort)edge_API.EgTagDataType.TYPE_DOUBLE, 0, "", "");
                api.EgTagCreate(ds + ".B", (ushort)edge_API.EgTagDataType.TYPE_INT16, 0, "", "");
                api.EgTagCreate(ds + ".C", (ushort)edge_API.EgTagDataType.TYPE_UINT32, 0, "", "");
                api.EgTagWrite(ds + ".A", ds == "DS1" ? 1.5 : 2.5);
                api.EgTagWrite(ds + ".B", ds == "DS1" ? -7 : -8);
                api.EgTagWrite(ds + ".C", ds == "DS1" ? 40000 : 50000);
                foreach (string m in new[] { ".A", ".B", ".C" }) api.EgDatasetAddTag(ds, ds + m);
            }
            api.EgCollectorCreate("CLCT1", Own, 500, 150, 64, 16, "DS1");
            api.EgCollectorCreate("CLCTMBOX", Own, 500, 150, 64, 16, "DS2");

            edge_API.RTCDMEMINFO info = new edge_API.RTCDMEMINFO();
            api.EgMailboxCreate(Own, ref info);
            if (reference) Send(Own, EGDEFINE.EGFW_SIGNAL.SIG_EGFW_ADD_REFCOLLECTOR, Encoding.ASCII.GetBytes("CLCT1"));
            Send(Own, EGDEFINE.EGFW_SIGNAL.SIG_EGFW_INITEND_REQ, null);
            // edgeCode's loops are async void and never end: started under xunit's context the test
            // would wait for them; the window's dispatcher does not
            SynchronizationContext.SetSynchronizationContext(null);
            edgeCode p = new edgeCode();
            p.InitService();
            return p;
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

        /// <summary>The first GraphData in queue, kicking the output (104 in the default semi-auto mode) until one comes.</summary>
        GraphData Take(System.Collections.Concurrent.BlockingCollection<GraphData> queue)
        {
            GraphData g = null;
            Assert.True(WaitFor(() => { Message(104); return queue.TryTake(out g, 500); }));
            return g;
        }

        [Fact]
        public void Feed_CollectorReferenceRecordsArriveInEgClctCollectionAsTheDatasetsFirstThreeTags()
        {
            edgeCode p = Open();
            try
            {
                Assert.Equal("CLCT1", p.EGAPI.EGFW.clctRefList[0].Name);
                GraphData g = Take(p.EgClctCollection);
                Assert.Equal(new[] { 1.5, -7, 40000 }, new[] { g.data1, g.data2, g.data3 });
            }
            finally
            {
                Close(p);
            }
        }

        [Fact]
        public void Feed_ClctmboxRecordsArriveInMyClctCollectionDecodedByTheReferencesDataset()
        {
            edgeCode p = Open();
            try
            {
                GraphData g = Take(p.MyClctCollection);
                Assert.Equal(new[] { 2.5, -8, 50000 }, new[] { g.data1, g.data2, g.data3 });
            }
            finally
            {
                Close(p);
            }
        }

        void Empty(string box)
        {
            string sender = ""; int no = 0; byte[] data = null;
            while (api.EgMailboxReceive(box, ref sender, ref no, ref data, 0u) == 0) { }
        }

        /// <summary>Whether box holds a record not yet received.</summary>
        bool Pending(string box)
        {
            edge_API.RTCDHEADER header = new edge_API.RTCDHEADER();
            return api._EgMailboxGetInfo(box, ref header) == 0 && header.write_pos != header.read_pos;
        }

        [Fact]
        public void Feed_OneKickDrainsBothMailboxes()
        {
            Empty("CLCT1");
            Empty("CLCTMBOX");
            edgeCode p = Open();
            try
            {
                // records wait in both mailboxes once the output threads' start passes are over; a
                // pass ends when a receive has waited 100 ms in vain, between records 500 ms apart
                Assert.True(WaitFor(() => p.STATE.hOutTrigSem.CurrentCount == 0 && p.STATE.hOutTrigSem2.CurrentCount == 0));
                Thread.Sleep(1000);
                Assert.True(WaitFor(() => Pending("CLCT1") && Pending("CLCTMBOX")));
                GraphData g;
                while (p.EgClctCollection.TryTake(out g) || p.MyClctCollection.TryTake(out g)) { }
                Message(104);
                Assert.True(p.EgClctCollection.TryTake(out g, 60000));
                Assert.True(p.MyClctCollection.TryTake(out g, 60000));
            }
            finally
            {
                Close(p);
            }
        }

        [Fact]
        public void Feed_WithoutCollectorReferenceClctmboxRecordsStayInTheMailbox()
        {
            edgeCode p = Open(false);
            try
            {
                string sender = "", found = ""; int no = 0; byte[] data = null;
                Empty("CLCTMBOX");
                Assert.Equal(0, api.EgMailboxSendSC("CLCTMBOX", "Tester", 7, new byte[16]));
                // 104 kicks the output; 102 after it shows when the kick has been handled
                Message(104);
                Message(102);
                Assert.True(WaitFor(() => true.Equals(Read("SERVICE." + Own + ".Run")) && p.STATE.hOutTrigSem2.CurrentCount == 0));
                Thread.Sleep(500);
                while (found != "Tester" && api.EgMailboxReceive("CLCTMBOX", ref sender, ref no, ref data, 0u) == 0) found = sender;
                Assert.Equal("Tester", found);
            }
            finally
            {
                Close(p);
            }
        }

        [Fact]
        public void Messages_102And103SwitchRunOnTheServicesOwnTags_101CallsMainClose()
        {
            var closed = new ManualResetEventSlim();
            edgeCode p = Open();
            p.mInstMainClose += () => closed.Set();
            string tags = "SERVICE." + Own + ".";
            try
            {
                Message(102);
                Assert.True(WaitFor(() => true.Equals(Read(tags + "Run"))));
                Message(103);
                Assert.True(WaitFor(() => false.Equals(Read(tags + "Run"))));
                Assert.False(closed.IsSet);
                Message(101);
                Assert.True(closed.Wait(60000));
            }
            finally
            {
                Close(p);
            }
        }
    }
}
