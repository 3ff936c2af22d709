/*
 * Exercises EgBrow's edgeCode service object and its row types TagItem, ServItem, DsetItem and
 * MboxItem against the engine, without any WPF window. Index finds an object's enumeration index
 * by comparing each object's Name property, and TagRow builds a tag row from GetTagProperty as the
 * list loaders do. The tests cover the start and stop handshake, converting typed text into write
 * values and refusing bad text, the display string of each tag type, and the service, dataset and
 * mailbox rows, including the mailbox write position wrapping round.
 */
using System;
using System.Linq;
using System.Threading;
using EdgeCode;
using EgBrow;
using RTedge;
using Xunit;

namespace Tests
{
    /// <summary>
    /// EgBrow on the engine stand-in: the parts that load without WPF. The rows are built
    /// as the Get*List loaders build them; the lists themselves need WPF.
    /// </summary>
    public class EgBrowTests : EngineTest
    {
        /// <summary>
        /// Receivers for the ref arguments of the create calls; their returned values are not
        /// checked.
        /// </summary>
        object dummy = "";
        ushort link = 0;
        /// <summary>
        /// A new edgeCode per test instance, since xUnit creates one instance per test.
        /// </summary>
        edgeCode egProc = new edgeCode();

        /// <summary>
        /// These delegates match the engine's enum and property-by-index methods, so Index serves
        /// tags, services, datasets and mailboxes alike.
        /// </summary>
        delegate int Enum(ref edge_API.EGOBJINDEX[] idx, ref uint count);
        delegate int Prop(edge_API.EGOBJINDEX idx, string prop, ref object value);

        /// <summary>The enumeration index of the named object, as the loaders walk them.</summary>
        edge_API.EGOBJINDEX Index(Enum getEnum, Prop getProp, string name)
        {
            uint count = 4096;
            edge_API.EGOBJINDEX[] idx = new edge_API.EGOBJINDEX[count];
            Assert.Equal(0, getEnum(ref idx, ref count));
            // Asks for up to 4096 indices. First throws if no object has the name, which fails the
            // test.
            return idx.Take((int)count).First(i => { object n = null; getProp(i, "Name", ref n); return (string)n == name; });
        }

        /// <summary>A tag row as GetTagList builds it.</summary>
        TagItem TagRow(string tag)
        {
            edge_API.EGOBJINDEX idx = Index(api.EgTagGetEnum, api.EgTagGetPropertyByIndex, tag);
            return new TagItem(0, idx, egProc.GetTagProperty(idx));
        }

        [Fact]
        public void Start_RegistersTheBrowserSoStartAndStopMessagesReachItsHandler()
        {
            bool closed = false;
            // mInstMainClose is what the stop message must raise.
            egProc.mInstMainClose += () => closed = true;
            // Off xunit's context, which waits for every async void method: the in/out loops stay
            // parked on their semaphores until the process ends.
            SynchronizationContext context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            egProc.InitService();
            // The previous context is restored right after InitService, so only the loops it
            // starts run without it.
            SynchronizationContext.SetSynchronizationContext(context);
            // The real name is the one its Status tag and mailbox carry.
            string me = egProc.EGAPI.EGFW.ServiceRealName;
            try
            {
                Assert.Equal((byte)1, Read("SERVICE." + me + ".Status"));
                Assert.Equal(new[] { me, me }, new[] { egProc.EGAPI.EGFW.ServiceName, egProc.EGAPI.EGFW.ServiceMboxName });
                // Message 102 sets STATE.Run and message 101 raises mInstMainClose; both are sent
                // with an empty sender.
                api.EgMailboxSendSC(me, "", 102, null);
                Assert.True(WaitFor(() => egProc.STATE.Run));
                api.EgMailboxSendSC(me, "", 101, null);
                Assert.True(WaitFor(() => closed));
            }
            finally
            {
                // Runs even when an assertion fails: kill the service, finalize the engine
                // connection, then release the object.
                egProc.KillService();
                egProc.EGAPI.EgFinalize();
                egProc.Release();
            }
            // After teardown, Run is false and the Status tag reads 0.
            Assert.False(egProc.STATE.Run);
            Assert.Equal((byte)0, Read("SERVICE." + me + ".Status"));
        }

        [Fact]
        public void TagWrite_ConvertsTheWriteValueByTheTagsTypeAndChangesTheTag()
        {
            api.EgTagCreateSp("B2.Bool", (ushort)EGDEFINE.egTagDataType.egBOOL, "", "", ref dummy, ref link);
            api.EgTagCreateSp("B2.I16", (ushort)EGDEFINE.egTagDataType.egINT16, "", "", ref dummy, ref link);
            api.EgTagCreateSp("B2.Dbl", (ushort)EGDEFINE.egTagDataType.egFLOAT64, "", "", ref dummy, ref link);
            api.EgTagCreateSegment("B2.Str", (ushort)EGDEFINE.egTagDataType.eg_TYPE_STRING, 16, "", "", ref dummy, ref link);
            api.EgTagCreateSegment("B2.Seg", (ushort)EGDEFINE.egTagDataType.egSEGMENT, 3, "", "", ref dummy, ref link);
            // A FIFO tag (arguments 2 and 2) whose write value is a list of bytes.
            api.EgTagCreateFIFO("B2.Fifo", 2, 2, false, "", ref dummy, ref link);
            // Each case gives the tag, the text typed by the user, and the value the engine must
            // then hold. Segment and FIFO text is hex bytes separated by "|", so "1" becomes 0x01.
            var cases = new[] {
                Tuple.Create("B2.Bool", "True", (object)true), Tuple.Create("B2.I16", "-2", (object)(short)-2),
                Tuple.Create("B2.Dbl", "0.25", (object)0.25), Tuple.Create("B2.Str", "abc", (object)"abc"),
                Tuple.Create("B2.Seg", "0A|FF|1", (object)new byte[] { 0x0A, 0xFF, 0x01 }),
                Tuple.Create("B2.Fifo", "1|2", (object)new byte[] { 1, 2 }) };
            foreach (var c in cases)
            {
                TagItem item = TagRow(c.Item1);
                item.WriteValue = c.Item2;
                // ConvertData turns the text into a value of the tag's type; WriteTagValue returns
                // 0 on success.
                Assert.Equal(0, egProc.WriteTagValue(item.Name, egProc.ConvertData(item)));
                Assert.Equal(c.Item3, Read(c.Item1));
            }
        }

        [Fact]
        public void TagWrite_ABadValueForTheTypeGivesTheErrorPathAndKeepsTheTag()
        {
            api.EgTagCreateSp("B3.I16", (ushort)EGDEFINE.egTagDataType.egINT16, "", "", ref dummy, ref link);
            api.EgTagCreateSp("B3.U8", (ushort)EGDEFINE.egTagDataType.egUINT8, "", "", ref dummy, ref link);
            api.EgTagCreateSegment("B3.Seg", (ushort)EGDEFINE.egTagDataType.egSEGMENT, 2, "", "", ref dummy, ref link);
            // Starting values that every refused write below must leave unchanged.
            api.EgTagWrite("B3.I16", 5);
            api.EgTagWrite("B3.Seg", new byte[] { 1, 2 });

            TagItem i16 = TagRow("B3.I16"), u8 = TagRow("B3.U8"), seg = TagRow("B3.Seg");
            i16.WriteValue = "abc";
            // Non-numeric text throws FormatException. 70000 is above the int16 maximum of 32767
            // and -1 is below the uint8 minimum of 0, so both throw OverflowException.
            Assert.Throws<FormatException>(() => egProc.ConvertData(i16));
            i16.WriteValue = "70000";
            Assert.Throws<OverflowException>(() => egProc.ConvertData(i16));
            u8.WriteValue = "-1";
            Assert.Throws<OverflowException>(() => egProc.ConvertData(u8));
            // An empty field, a trailing bar, non-hex digits or empty text convert to null, and
            // writing null gives a nonzero status.
            foreach (string text in new[] { "0A||FF", "0A|", "0A|ZZ", "" })
            {
                seg.WriteValue = text;
                Assert.Null(egProc.ConvertData(seg));
                Assert.NotEqual(0, egProc.WriteTagValue(seg.Name, egProc.ConvertData(seg)));
            }
            // converted, but longer than the segment: the engine refuses it ("EgTagWrite Error. [code]")
            seg.WriteValue = "01|02|03";
            Assert.NotEqual(0, egProc.WriteTagValue(seg.Name, egProc.ConvertData(seg)));

            Assert.Equal((short)5, Read("B3.I16"));
            // Neither failed write changed the tags.
            Assert.Equal(new byte[] { 1, 2 }, Read("B3.Seg"));
        }

        [Fact]
        public void TagItem_ShowsEachValueByItsType()
        {
            api.EgTagCreateSp("B4.Bool", (ushort)EGDEFINE.egTagDataType.egBOOL, "src", "comm", ref dummy, ref link);
            api.EgTagCreateSp("B4.I8", (ushort)EGDEFINE.egTagDataType.egINT8, "", "", ref dummy, ref link);
            api.EgTagCreateSp("B4.I16", (ushort)EGDEFINE.egTagDataType.egINT16, "", "", ref dummy, ref link);
            api.EgTagCreateSp("B4.U32", (ushort)EGDEFINE.egTagDataType.egUINT32, "", "", ref dummy, ref link);
            api.EgTagCreateSp("B4.Flt", (ushort)EGDEFINE.egTagDataType.egFLOAT32, "", "", ref dummy, ref link);
            api.EgTagCreateSp("B4.Dbl", (ushort)EGDEFINE.egTagDataType.egFLOAT64, "", "", ref dummy, ref link);
            api.EgTagCreateSegment("B4.Str", (ushort)EGDEFINE.egTagDataType.eg_TYPE_STRING, 8, "", "", ref dummy, ref link);
            api.EgTagCreateSegment("B4.Seg", (ushort)EGDEFINE.egTagDataType.egSEGMENT, 2, "", "", ref dummy, ref link);
            api.EgTagCreateFIFO("B4.Fifo", 2, 3, false, "", ref dummy, ref link);
            api.EgTagWrite("B4.Bool", true);
            api.EgTagWrite("B4.I8", -1);
            api.EgTagWrite("B4.I16", -2);
            api.EgTagWrite("B4.U32", 10);
            api.EgTagWrite("B4.Flt", 1.5);
            api.EgTagWrite("B4.Dbl", 0.25);
            api.EgTagWrite("B4.Str", "abc");
            api.EgTagWrite("B4.Seg", new byte[] { 0x0A, 0xFF });

            // An empty FIFO created with 3 as its second count shows "-" and 0 of 3; after one
            // write of two bytes it shows "01|02 [1 / 3]".
            Assert.Equal("- [0 / 3]", TagRow("B4.Fifo").CurrentValue);
            api.EgTagWrite("B4.Fifo", new byte[] { 1, 2 });
            var shown = new[] { "B4.Bool", "B4.I8", "B4.I16", "B4.U32", "B4.Flt", "B4.Dbl", "B4.Str", "B4.Seg", "B4.Fifo" }
                .Select(t => TagRow(t).CurrentValue);
            // Integers show hex padded to their size and then the decimal value, for example int8
            // -1 as "ff" and uint32 10 as "0000000a". The bool also shows its number, float32
            // shows 7 decimals and float64 shows 15.
            Assert.Equal(new[] { "True (1)", "ff (-1)", "fffe (-2)", "0000000a (10)", "1.5000000", "0.250000000000000",
                "abc", "0A|FF", "01|02 [1 / 3]" }, shown);

            TagItem row = TagRow("B4.Bool");
            // The source and comment given at creation come back; the bool's size is 1.
            Assert.Equal(new[] { "B4.Bool", "egBOOL", "1", "src", "comm" }, new[] { row.Name, row.TypeString, row.Size, row.Source, row.Comment });
            Assert.Equal("egSEGMENT", TagRow("B4.Seg").TypeString);
            // a type code no enum member names shows the size
            Assert.Equal("4", new TagItem(new TagInfo { Type = 99, Size = 4, Var = 0 }).TypeString);
        }

        [Fact]
        public void Lists_ServiceDatasetAndMailboxRowsLoadFromTheEngine()
        {
            // StartService returns the reply box, and its first message is consumed before Status
            // is checked.
            string reply = StartService("BrowSvc");
            ReceiveText(reply, 1);
            Assert.True(WaitFor(() => Equals(Read("SERVICE.BrowSvc.Status"), (byte)1)));
            // The row is rebuilt on each call so Status reflects the service's current state.
            Func<ServItem> service = () =>
            {
                edge_API.EGOBJINDEX idx = Index(api.EgServiceGetEnum, api.EgServiceGetPropertyByIndex, "BrowSvc");
                return new ServItem(0, idx, egProc.GetServProperty(idx));
            };
            ServItem svc = service();
            Assert.Equal(new[] { "BrowSvc", "Working", "False", "0", ServicePath, "BrowSvc" }, new[] { svc.Name, svc.Status, svc.Error, svc.Live, svc.Path, svc.MboxName });
            api.EgMailboxSendSC("BrowSvc", "", 101, null);
            // After stop message 101, the status column shows "-".
            Assert.True(WaitFor(() => service().Status == "-"));

            api.EgTagCreateSp("B5.A", (ushort)EGDEFINE.egTagDataType.egINT32, "", "", ref dummy, ref link);
            api.EgTagCreateSp("B5.B", (ushort)EGDEFINE.egTagDataType.egBOOL, "", "", ref dummy, ref link);
            api.EgTagWrite("B5.A", -7);
            api.EgDatasetCreate("B5Dset");
            api.EgDatasetAddTag("B5Dset", "B5.A");
            api.EgDatasetAddTag("B5Dset", "B5.B");
            edge_API.EGOBJINDEX d = Index(api.EgDatasetGetEnum, api.EgDatasetGetPropertyByIndex, "B5Dset");
            DsetItem dset = new DsetItem(0, d, egProc.GetDsetProperty(d));
            Assert.Equal(2u, dset.Count);
            // Dataset rows show tag values in the same format as tag rows: int32 -7 appears as
            // fffffff9.
            Assert.Equal(new[] { "B5.A=fffffff9 (-7)", "B5.B=False (0)" }, dset.TagItems.Select(t => t.Name + "=" + t.CurrentValue));

            edge_API.RTCDMEMINFO info = new edge_API.RTCDMEMINFO();
            api.EgMailboxCreate("B5Box", ref info);
            edge_API.EGOBJINDEX m = Index(api.EgMailboxGetEnum, api.EgMailboxGetPropertyByIndex, "B5Box");
            MboxItem box = new MboxItem(0, m, egProc.GetMboxProperty(m));
            // A box created from a default RTCDMEMINFO reports 2048 columns and 64 rows.
            Assert.Equal(new object[] { "B5Box", 2048u, 64u }, new object[] { box.Name, box.ColSize, box.RowSize });
            Action<int> send = n => { for (int k = 0; k < n; k++) api.EgMailboxSendSC("B5Box", "", 1, null); };
            // Takes n messages out of the box, discarding their contents.
            Action<int> take = n => { string s; int no; byte[] data; for (int k = 0; k < n; k++) Receive("B5Box", out s, out no, out data); };
            uint writePos, queue;
            send(2);
            Assert.Equal(0, egProc.GetMailboxInfo("B5Box", out writePos, out queue));
            // After two sends, both the write position and the queue stand at 2.
            Assert.Equal(new[] { 2u, 2u }, new[] { writePos, queue });
            // 60 more through the box, then 5: the write position wraps past the 64th row
            take(2); send(60); take(60); send(5);
            Assert.Equal(0, egProc.GetMailboxInfo("B5Box", out writePos, out queue));
            // 2 + 60 + 5 = 67 writes, and 67 mod 64 = 3, so the write position is 3 with the last
            // 5 messages unread.
            Assert.Equal(new[] { 3u, 5u }, new[] { writePos, queue });
        }
    }
}
