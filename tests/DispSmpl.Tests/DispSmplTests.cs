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
    /// <summary>DispSmpl's edgeCode as its MainWindow joins it, configured as EgBoot configures a service (issue 6).</summary>
    public class DispSmplTests : EngineTest
    {
        /// <summary>EgInit registers this process under its own name, the test host's file name.</summary>
        static readonly string Own = Path.GetFileNameWithoutExtension(Environment.GetCommandLineArgs()[0]);

        /// <summary>
        /// The collector reference CLCT1 on dataset DS1 (a DOUBLE, an INT16 and a UINT32 tag) and the
        /// collector CLCTMBOX on DS2 of the same layout, other values; then the window's start:
        /// InitService with the configuration (the reference, then its end) already in this
        /// process's mailbox.
        /// </summary>
        edgeCode Open()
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
            Send(Own, EGDEFINE.EGFW_SIGNAL.SIG_EGFW_ADD_REFCOLLECTOR, Encoding.ASCII.GetBytes("CLCT1"));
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
