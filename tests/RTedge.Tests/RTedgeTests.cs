/*
 * Exercises the RTedge library against the engine: tags of each kind, FIFO tags, mailboxes,
 * started services, the system limits and framework logging, judged by return codes and by reading
 * values back. Service tests run the EgService helper, which sends its arguments, echoes and lists
 * back to a reply mailbox that the test then reads. Objects carry per-test prefixes (T1 to T9,
 * Svc2 to Svc8) so tests sharing the engine do not collide. Tests that change global state, the
 * tag table size or the RTEDGE variable, put it back in a finally block.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using RTedge;
using Xunit;

namespace Tests
{
    /// <summary>The RTedge library on the engine stand-in, as other programs call it.</summary>
    public class RTedgeTests : EngineTest
    {
        /// <summary>
        /// The code returned for reads or property lookups on a tag that does not exist.
        /// </summary>
        const int ERR_TAG_NOT_EXIST = unchecked((int)0x80000503);
        /// <summary>
        /// dummy and link only fill the ref parameters of the create calls; what they receive is
        /// never checked.
        /// </summary>
        object dummy = "";
        ushort link = 0;

        [Fact]
        public void Tags_AreCreatedWrittenAndReadByTheirStoredType()
        {
            Assert.Equal(0, api.EgTagCreate("T1.Status", (ushort)edge_API.EgTagDataType.TYPE_UINT8, 1, "addr", "status"));
            // A bool written to a UINT8 tag is stored as 1 and read back as a byte.
            Assert.Equal(0, api.EgTagWrite("T1.Status", true));
            Assert.Equal((byte)1, Read("T1.Status"));

            // The Sp form takes no size; it follows from the type.
            Assert.Equal(0, api.EgTagCreateSp("T1.Int", (ushort)EGDEFINE.egTagDataType.egINT32, "", "", ref dummy, ref link));
            Assert.Equal(0, api.EgTagWrite("T1.Int", -5));
            Assert.Equal(-5, Read("T1.Int"));
            Assert.Equal(0, api.EgTagCreateSp("T1.Dbl", (ushort)EGDEFINE.egTagDataType.egFLOAT64, "", "", ref dummy, ref link));
            // A float written to a FLOAT64 tag reads back as the double 2.5.
            Assert.Equal(0, api.EgTagWrite("T1.Dbl", 2.5f));
            Assert.Equal(2.5, Read("T1.Dbl"));

            Assert.Equal(0, api.EgTagCreateSegment("T1.Str", (ushort)EGDEFINE.egTagDataType.eg_TYPE_STRING, 16, "", "", ref dummy, ref link));
            Assert.Equal(0, api.EgTagWriteString("T1.Str", "abc"));
            Assert.Equal("abc", Read("T1.Str"));
            Assert.Equal(0, api.EgTagCreateSegment("T1.Seg", (ushort)EGDEFINE.egTagDataType.egSEGMENT, 3, "", "", ref dummy, ref link));
            Assert.Equal(0, api.EgTagWrite("T1.Seg", new byte[] { 1, 2, 3 }));
            Assert.Equal(new byte[] { 1, 2, 3 }, Read("T1.Seg"));

            object type = null, size = null, source = null, comment = null, hash = null, again = null;
            // The return codes are ORed, so the sum is 0 only if every one of the six calls
            // returned 0.
            Assert.Equal(0, api.EgTagGetProperty("T1.Status", "Type", ref type) | api.EgTagGetProperty("T1.Status", "Size", ref size)
                | api.EgTagGetProperty("T1.Status", "Source", ref source) | api.EgTagGetProperty("T1.Status", "Comment", ref comment)
                | api.EgTagGetProperty("T1.Status", "Hash", ref hash) | api.EgTagGetProperty("T1.Int", "Hash", ref again));
            Assert.Equal((ushort)3, type);
            Assert.Equal((ushort)1, size);
            Assert.Equal("addr", source);
            Assert.Equal("status", comment);
            // Two different tags must not share a hash code.
            Assert.NotEqual(((edge_API.HASHCODE)hash).code, ((edge_API.HASHCODE)again).code);

            uint count = 0;
            Assert.Equal(0, api.EgTagGetCount(ref count));
            edge_API.EGOBJINDEX[] idx = new edge_API.EGOBJINDEX[count];
            Assert.Equal(0, api.EgTagGetEnum(ref idx, ref count));
            // Finds T1.Status's index by name, then reads the value through that index.
            edge_API.EGOBJINDEX status = idx.First(i => { object n = null; api.EgTagGetPropertyByIndex(i, "Name", ref n); return (string)n == "T1.Status"; });
            object byIndex = null;
            Assert.Equal(0, api.EgTagReadByIndex(status, ref byIndex, false));
            Assert.Equal((byte)1, byIndex);

            object none = null;
            Assert.Equal(ERR_TAG_NOT_EXIST, api.EgTagRead("T1.None", ref none, false));
            Assert.Equal(ERR_TAG_NOT_EXIST, api.EgTagGetProperty("T1.None", "Name", ref none));
        }

        [Fact]
        public void Tags_RefuseValuesAndNamesThatDoNotFit()
        {
            api.EgTagCreate("T2.U8", (ushort)edge_API.EgTagDataType.TYPE_UINT8, 1, "", "");
            api.EgTagWrite("T2.U8", (byte)7);
            // 300 does not fit in a UINT8, whose range is 0 to 255.
            Assert.NotEqual(0, api.EgTagWrite("T2.U8", 300));
            Assert.NotEqual(0, api.EgTagWrite("T2.U8", "x"));
            Assert.Equal((byte)7, Read("T2.U8"));
            // A second tag with an existing name is refused.
            Assert.NotEqual(0, api.EgTagCreate("T2.U8", (ushort)edge_API.EgTagDataType.TYPE_UINT8, 1, "", ""));
            // 99 is not a valid tag type.
            Assert.NotEqual(0, api.EgTagCreate("T2.Bad", 99, 1, "", ""));
            Assert.NotEqual(0, api.EgTagWriteString("T1.NoSuchTag", "a"));
        }

        [Fact]
        public void Fifo_KeepsRecordsOldestFirstUntilFull()
        {
            Assert.Equal(0, api.EgTagCreateFIFO("T3.Fifo", 2, 2, false, "", ref dummy, ref link));
            Assert.Equal(0, api.EgTagCreateFIFO("T3.Ring", 2, 2, true, "", ref dummy, ref link));
            foreach (string tag in new[] { "T3.Fifo", "T3.Ring" })
            {
                Assert.Equal(0, api.EgTagWrite(tag, new byte[] { 1, 1 }));
                Assert.Equal(0, api.EgTagWrite(tag, new byte[] { 2, 2 }));
            }
            // The full non-ring FIFO refuses a third record, while the ring accepts it.
            Assert.NotEqual(0, api.EgTagWrite("T3.Fifo", new byte[] { 3, 3 }));
            Assert.Equal(0, api.EgTagWrite("T3.Ring", new byte[] { 3, 3 }));

            ushort remain = 0;
            object records = null;
            Assert.Equal(0, api.EgTagGetRemainFIFO("T3.Fifo", ref remain));
            Assert.Equal(0, api.EgTagGetProperty("T3.Fifo", "RecordCount", ref records));
            Assert.Equal((ushort)2, remain);
            Assert.Equal((ushort)2, records);
            // Reads take the oldest record: 1,1 in the FIFO, and 2,2 in the ring, whose first
            // record was dropped for 3,3.
            Assert.Equal(new byte[] { 1, 1 }, Read("T3.Fifo"));
            Assert.Equal(new byte[] { 2, 2 }, Read("T3.Ring"));
        }

        [Fact]
        public void Services_AreStartedWithTheirArgumentsAndListed()
        {
            // StartService returns the name of the reply mailbox, to which EgService sends its
            // arguments as message 1.
            string reply = StartService("Svc2");
            Assert.Equal("-name Svc2 -reply Svc2R", ReceiveText(reply, 1));
            // Status becomes 1 once the service is up; its other service tags must exist too.
            Assert.True(WaitFor(() => Equals(Read("SERVICE.Svc2.Status"), (byte)1)));
            foreach (string tag in new[] { "Error", "Run", "Live", "State2Depend" })
            {
                Assert.NotNull(Read("SERVICE.Svc2." + tag));
            }

            uint count = 0;
            api.EgServiceGetCount(ref count);
            edge_API.EGOBJINDEX[] idx = new edge_API.EGOBJINDEX[count];
            Assert.Equal(0, api.EgServiceGetEnum(ref idx, ref count));
            var props = idx.Select(i => new[] { "Name", "Path", "Arg", "NodeName", "MailboxName" }
                .Select(p => { object v = null; api.EgServiceGetPropertyByIndex(i, p, ref v); return v.ToString(); }).ToArray())
                .First(p => p[0] == "Svc2");
            // The service's mailbox takes its name and NodeName is empty.
            Assert.Equal(new[] { "Svc2", ServicePath, "-name Svc2 -reply Svc2R", "", "Svc2" }, props);

            // Message 101 ends EgService; Status drops back to 0.
            api.EgMailboxSendSC("Svc2", "", 101, null);
            Assert.True(WaitFor(() => Equals(Read("SERVICE.Svc2.Status"), (byte)0)));
        }

        [Fact]
        public void Messages_ReachTheServiceHandlerIntactAndTriggerUpdatesStayInTheFramework()
        {
            string reply = StartService("Svc3");
            api.EgTagCreate("T4.Trig", (ushort)edge_API.EgTagDataType.TYPE_INT16, 2, "", "");
            // EgService sends message 1 only after EgInit returns, which needs the end of
            // configuration, so that is sent first.
            Send("Svc3", EGDEFINE.EGFW_SIGNAL.SIG_EGFW_INITEND_REQ, null);
            ReceiveText(reply, 1);

            // EgService's handler echoes each message with its sender, number and bytes unchanged.
            Assert.Equal(0, api.EgMailboxSendSC("Svc3", "Tester", 4321, new byte[] { 9, 8, 7 }));
            string sender; int no; byte[] data;
            Receive(reply, out sender, out no, out data);
            Assert.Equal("Tester", sender);
            Assert.Equal(4321, no);
            Assert.Equal(new byte[] { 9, 8, 7 }, data);

            // After T4.Trig is registered as a trigger, message 2000 is sent; the next echo is
            // 900, so 2000 never reached the service's handler.
            Send("Svc3", EGDEFINE.EGFW_SIGNAL.SIG_EGFW_ADD_TAGTRIGGER, Encoding.ASCII.GetBytes("T4.Trig"));
            api.EgMailboxSendSC("Svc3", "Tester", 2000, null);
            api.EgMailboxSendSC("Svc3", "Tester", 900, null);
            Receive(reply, out sender, out no, out data);
            Assert.Equal(900, no);
            // Message 2 carries the framework lists, whose trig entry now names T4.Trig.
            Assert.Contains("trig=T4.Trig", ReceiveText(reply, 2));

            api.EgMailboxSendSC("Svc3", "", 101, null);
            // The 101 echo comes before the service stops.
            Receive(reply, out sender, out no, out data);
            Assert.Equal(101, no);
            Assert.True(WaitFor(() => Equals(Read("SERVICE.Svc3.Status"), (byte)0)));
        }

        [Fact]
        public void ServiceConfiguration_FillsTheFrameworkListsAndEndsTheInitialWait()
        {
            foreach (string tag in new[] { "T5.Ref", "T5.In", "T5.Out", "T5.Trig" })
            {
                api.EgTagCreate(tag, (ushort)edge_API.EgTagDataType.TYPE_UINT32, 4, "", "");
            }
            api.EgDatasetCreate("T5.Dset");
            api.EgDatasetAddTag("T5.Dset", "T5.Ref");
            // The collector's owner is Svc5, the service configured below.
            Assert.Equal(0, api.EgCollectorCreate("T5Clct", "Svc5", 1000, 150, 64, 8, "T5.Dset"));

            string reply = StartService("Svc5");
            // These configuration messages queue in Svc5's mailbox while it waits in EgInit for
            // INITEND_REQ, and each fills one framework list.
            Send("Svc5", EGDEFINE.EGFW_SIGNAL.SIG_EGFW_ADD_REFTAG, Encoding.ASCII.GetBytes("T5.Ref"));
            Send("Svc5", EGDEFINE.EGFW_SIGNAL.SIG_EGFW_ADD_REFTAG_IN, Encoding.ASCII.GetBytes("T5.In"));
            Send("Svc5", EGDEFINE.EGFW_SIGNAL.SIG_EGFW_ADD_REFTAG_OUT, Encoding.ASCII.GetBytes("T5.Out"));
            Send("Svc5", EGDEFINE.EGFW_SIGNAL.SIG_EGFW_ADD_REFCOLLECTOR, Encoding.ASCII.GetBytes("T5Clct"));
            EGDEFINE.EGWMAILBOXINFO mbox = new EGDEFINE.EGWMAILBOXINFO { MailBoxName = "T5Box", dwColSize = 128, dwRowSize = 4 };
            // The mailbox and message descriptions travel as their marshalled struct bytes, sized
            // by Marshal.SizeOf.
            byte[] mboxData = new byte[Marshal.SizeOf(typeof(EGDEFINE.EGWMAILBOXINFO))];
            Assert.Equal(0, egCommonFunc.fnObjToBy(mbox, ref mboxData));
            Send("Svc5", EGDEFINE.EGFW_SIGNAL.SIG_EGFW_ADD_MAILBOX, mboxData);
            EGMESSAGEOBJ msg = new EGMESSAGEOBJ { Name = "T5Msg", No = 77, DestName = "Other", Args = new byte[EGDEFINE.EG_MESSAGE_ARG_SIZE + 1] };
            byte[] msgData = new byte[Marshal.SizeOf(typeof(EGMESSAGEOBJ))];
            Assert.Equal(0, egCommonFunc.fnObjToBy(msg, ref msgData));
            Send("Svc5", EGDEFINE.EGFW_SIGNAL.SIG_EGFW_ADD_MESSAGE, msgData);
            Send("Svc5", EGDEFINE.EGFW_SIGNAL.SIG_EGFW_ADD_TAGTRIGGER, Encoding.ASCII.GetBytes("T5.Trig"));
            Send("Svc5", EGDEFINE.EGFW_SIGNAL.SIG_EGFW_GET_TAGTRIGGER_INFO_BEGIN, null);
            Send("Svc5", EGDEFINE.EGFW_SIGNAL.SIG_EGFW_PROTECTOWN_REQ, null);
            Send("Svc5", EGDEFINE.EGFW_SIGNAL.SIG_EGFW_INITEND_REQ, null);

            // message 1 is sent when EgInit returns, after the wait for the configuration
            ReceiveText(reply, 1);
            // Waits until the service's State2Depend tag reads 0x10 before asking for the lists.
            Assert.True(WaitFor(() => Equals(Read("SERVICE.Svc5.State2Depend"), (byte)0x10)));
            api.EgMailboxSendSC("Svc5", "Tester", 900, null);
            // Lists() builds this string in the order ref, in, out, clct, mbox, msg, trig, joined
            // with semicolons.
            Assert.Equal("ref=T5.Ref;in=T5.In;out=T5.Out;clct=T5Clct/T5.Dset;mbox=T5Box/128x4;msg=T5Msg/77/Other;trig=T5.Trig",
                ReceiveText(reply, 2));
            api.EgMailboxSendSC("Svc5", "", 101, null);
        }

        [Fact]
        public void Mailboxes_CarryRecordsInOrderAndReportTheirState()
        {
            edge_API.RTCDMEMINFO info = new edge_API.RTCDMEMINFO();
            uint before = 0, after = 0;
            api.EgMailboxGetCount(ref before);
            Assert.Equal(0, api.EgMailboxCreate("T6Box", ref info));
            // Creating the same name twice fails, so the count rises by exactly one.
            Assert.NotEqual(0, api.EgMailboxCreate("T6Box", ref info));
            api.EgMailboxGetCount(ref after);
            Assert.Equal(before + 1, after);

            edge_API.EGOBJINDEX[] idx = new edge_API.EGOBJINDEX[after];
            api.EgMailboxGetEnum(ref idx, ref after);
            object name = null, col = null, row = null;
            edge_API.EGOBJINDEX box = idx.First(i => { api.EgMailboxGetPropertyByIndex(i, "Name", ref name); return (string)name == "T6Box"; });
            api.EgMailboxGetPropertyByIndex(box, "ColSize", ref col);
            api.EgMailboxGetPropertyByIndex(box, "RowSize", ref row);
            // A mailbox created from an empty RTCDMEMINFO gets 2048-byte columns and 64 rows.
            Assert.Equal(2048u, col);
            Assert.Equal(64u, row);

            string sender = ""; int no = 0; byte[] data = null;
            // Receiving from an empty mailbox fails after the 10 timeout.
            Assert.NotEqual(0, api.EgMailboxReceive("T6Box", ref sender, ref no, ref data, 10u));
            api.EgMailboxSendSC("T6Box", "A", 1, new byte[] { 1 });
            api.EgMailboxSendSC("T6Box", "B", 2, null);
            edge_API.RTCDHEADER header = new edge_API.RTCDHEADER();
            Assert.Equal(0, api._EgMailboxGetInfo("T6Box", ref header));
            // After two sends the write position is 2, nothing has been read yet, and all 64
            // record slots remain.
            Assert.Equal(new uint[] { 2, 0, 64 }, new[] { header.write_pos, header.read_pos, header.record_num });
            Assert.Equal(0, api.EgMailboxReceive("T6Box", ref sender, ref no, ref data, 10u));
            Assert.Equal("A", sender);
            // Records come out in the order they were sent.
            Assert.Equal(new byte[] { 1 }, data);
            Assert.Equal(0, api.EgMailboxReceive("T6Box", ref sender, ref no, ref data, 10u));
            Assert.Equal(2, no);
            // A message sent with null data arrives as an empty array.
            Assert.Empty(data);
            // 4096 bytes exceed the 2048-byte column size, so the send is refused.
            Assert.NotEqual(0, api.EgMailboxSendSC("T6Box", "A", 1, new byte[4096]));

            // Deleting takes the info filled in by EgMailboxCreate; an empty info deletes nothing.
            Assert.NotEqual(0, api.EgMailboxDelete(new edge_API.RTCDMEMINFO()));
            Assert.Equal(0, api.EgMailboxDelete(info));
            Assert.NotEqual(0, api.EgMailboxSendSC("T6Box", "A", 1, null));
            api.EgMailboxGetCount(ref after);
            Assert.Equal(before, after);
        }

        [Fact]
        public void SystemSetup_SetsTheLimitsTheEngineKeeps()
        {
            try
            {
                Assert.Equal(0, api.EgSetRTCD("RTCD7"));
                Assert.Equal(0, api.EgTagInit(8));
                // The engine is rebuilt with small limits: 8 tag slots, 1 mailbox, and columns of
                // 100 bytes with 5 rows.
                edge_API.EDGESYSTEMCONFIG config = api.EDGE_SYSTEMCONFIG_DEFAULT;
                config.MaxMailboxEntry = 1;
                config.MaxC2CMailboxCol = 100;
                config.MaxC2CMailboxRow = 5;
                Assert.Equal(0, api._EgSysDefSetting(config));
                Assert.Equal(0, edge_API._C__EgSysTagCreate());
                Assert.Equal(0, api.EgTagInitSegment());
                Assert.Equal("RTCD7", Read("EDGESYSTEM.RTCD"));
                Assert.Equal(8u, Read("EDGESYSTEM.TagMaxNum"));

                edge_API.RTCDMEMINFO info = new edge_API.RTCDMEMINFO();
                Assert.Equal(0, api.EgMailboxCreate(EGDEFINE.EG_MBOX_NAME_LOG, ref info));
                // MaxMailboxEntry 1 leaves room for the log mailbox only.
                Assert.NotEqual(0, api.EgMailboxCreate("T7Second", ref info));
                Assert.Equal(0, api.EgMailboxSendSC(EGDEFINE.EG_MBOX_NAME_LOG, "", 1, new byte[100]));
                // 100 bytes fit the 100-byte column, 101 do not.
                Assert.NotEqual(0, api.EgMailboxSendSC(EGDEFINE.EG_MBOX_NAME_LOG, "", 1, new byte[101]));

                int created = 0, last = 0;
                while ((last = api.EgTagCreate("T7.Tag" + created, 1, 1, "", "")) == 0) created++;
                // Six user tags fit in the 8-slot table; the tags created during the setup hold
                // the other two.
                Assert.Equal(6, created);
                Assert.Equal(EGDEFINE.EDGE_TTABLE_NOEMPTY, last);
                // A table of 100000 tags is refused.
                Assert.NotEqual(0, api.EgTagInit(100000));
            }
            finally
            {
                // Restores a large tag table so later tests on the same engine are not held to 8
                // tags.
                api.EgTagInit(8192);
            }
        }

        [Fact]
        public void Framework_LoadsTheLibraryBesideItWhenRtedgeNamesAFolderWithoutIt()
        {
            edge_API.RTCDMEMINFO info = new edge_API.RTCDMEMINFO();
            api.EgMailboxCreate("T9Box", ref info);
            // RTEDGE names the test folder Dir; with it set, a new edge_FW still has to send
            // successfully.
            Environment.SetEnvironmentVariable("RTEDGE", Dir + "/");
            try
            {
                Assert.Equal(0, new edge_FW().EgFW_SendMessageAsync("T9Box", 1, null));
            }
            finally
            {
                // Cleared afterwards so no other test sees the variable.
                Environment.SetEnvironmentVariable("RTEDGE", null);
            }
        }

        [Fact]
        public void Logging_ReachesTheEngineLogAndAsyncMessagesAreSent()
        {
            edge_API.RTCDMEMINFO info = new edge_API.RTCDMEMINFO();
            api.EgMailboxCreate("Svc8R", ref info);
            // The service is started here rather than through StartService, so that its standard
            // error can be redirected and read.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + ServicePath + "\" -name Svc8 -reply Svc8R")
            {
                UseShellExecute = false,
                RedirectStandardError = true,
            };
            using (Process service = Process.Start(start))
            {
                // Message 1 shows the service is up and ready.
                ReceiveText("Svc8R", 1);
                api.EgMailboxSendSC("Svc8", "Tester", 901, new byte[] { 5 });
                string sender; int no; byte[] data;
                Receive("Svc8R", out sender, out no, out data);
                Assert.Equal(901, no);
                // After echoing 901, the service sends its bytes back as message 3 from Svc8, its
                // service name.
                Receive("Svc8R", out sender, out no, out data);
                Assert.Equal(3, no);
                Assert.Equal("Svc8", sender);
                Assert.Equal(new byte[] { 5 }, data);
                api.EgMailboxSendSC("Svc8", "", 101, null);
                // After 101 the service exits, so reading its standard error to the end returns.
                string log = service.StandardError.ReadToEnd();
                // Both log lines show the level, the service name and the message with its format
                // argument filled in.
                Assert.Contains("[OPE] Svc8: log printlog", log);
                Assert.Contains("[WRN] Svc8: log syslog", log);
            }
        }
    }
}
