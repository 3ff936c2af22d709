/*
 * Tests datasets and collectors through edge_API: a dataset lists its member tags with packed byte
 * offsets, both forms of EgDatasetGetNext walk them the same way, and a collector sends records
 * whose bytes decode, member by member, back into the tag values written beforehand. Each test
 * creates its own tags and objects with names prefixed D1 or D2, so they do not collide with other
 * tests on the same engine. The decoding test follows the path a display client takes: walk the
 * dataset, look up each member's size and type, cut its bytes out of the record with EgDecode,
 * then convert them with egCommonFunc.GetTagAnyData.
 */
using System.Collections.Generic;
using System.Linq;
using RTedge;
using Xunit;

namespace Tests
{
    /// <summary>Datasets, collectors and the decoding of their records.</summary>
    public class DatasetTests : EngineTest
    {
        [Fact]
        public void Datasets_ListTheirMembersWithOffsetsInBothWalks()
        {
            // Member sizes 2, 8 and 1 give the offsets checked below.
            api.EgTagCreate("D1.A", (ushort)edge_API.EgTagDataType.TYPE_INT16, 2, "", "");
            api.EgTagCreate("D1.B", (ushort)edge_API.EgTagDataType.TYPE_DOUBLE, 8, "", "");
            api.EgTagCreate("D1.C", (ushort)edge_API.EgTagDataType.TYPE_UINT8, 1, "", "");
            Assert.Equal(0, api.EgDatasetCreate("D1"));
            foreach (string tag in new[] { "D1.A", "D1.B", "D1.C" }) Assert.Equal(0, api.EgDatasetAddTag("D1", tag));
            // Adding fails both for a tag that does not exist and for a dataset that does not
            // exist.
            Assert.NotEqual(0, api.EgDatasetAddTag("D1", "D1.None"));
            Assert.NotEqual(0, api.EgDatasetAddTag("D1.None", "D1.A"));

            // Count first, so the index array is exactly large enough for the enumeration.
            uint count = 0;
            api.EgDatasetGetCount(ref count);
            edge_API.EGOBJINDEX[] idx = new edge_API.EGOBJINDEX[count];
            Assert.Equal(0, api.EgDatasetGetEnum(ref idx, ref count));
            object name = null, items = null;
            // The lambda reuses one shared name variable; First stops at the first index whose
            // Name property is D1.
            edge_API.EGOBJINDEX d1 = idx.First(i => { api.EgDatasetGetPropertyByIndex(i, "Name", ref name); return (string)name == "D1"; });
            Assert.Equal(0, api.EgDatasetGetPropertyByIndex(d1, "ItemNum", ref items));
            Assert.Equal(3u, items);

            var named = new List<string>();
            var plain = new List<string>();
            edge_API.TDSLINK link = new edge_API.TDSLINK();
            // A walk starts with EgDatasetGetFirst and runs until the next call returns nonzero;
            // this form names the dataset on every step.
            for (int r = api.EgDatasetGetFirst("D1", ref link); r == 0; r = api.EgDatasetGetNext("D1", ref link))
                named.Add(link.pTagName + "@" + link.offset);
            // Once the walk has passed the last member, the nameless EgDatasetGetNext fails with
            // the code the RTedge tests call ERR_TAG_NOT_EXIST.
            Assert.Equal(unchecked((int)0x80000503), api.EgDatasetGetNext(ref link));
            // A fresh link so the second walk does not start from the state left by the first.
            link = new edge_API.TDSLINK();
            for (int r = api.EgDatasetGetFirst("D1", ref link); r == 0; r = api.EgDatasetGetNext(ref link))
                plain.Add(link.pTagName + "@" + link.offset);
            // Offsets are the running sum of member sizes: A at 0, B at 0+2=2, C at 2+8=10.
            Assert.Equal(new[] { "D1.A@0", "D1.B@2", "D1.C@10" }, named);
            Assert.Equal(named, plain);
            Assert.NotEqual(0, api.EgDatasetGetFirst("D1.None", ref link));
        }

        [Fact]
        public void Collectors_SendRecordsThatDecodeBackIntoTheTagValues()
        {
            api.EgTagCreate("D2.A", (ushort)edge_API.EgTagDataType.TYPE_INT16, 2, "", "");
            api.EgTagCreate("D2.B", (ushort)edge_API.EgTagDataType.TYPE_DOUBLE, 8, "", "");
            api.EgTagWrite("D2.A", -7);
            api.EgTagWrite("D2.B", 1.25);
            api.EgDatasetCreate("D2");
            api.EgDatasetAddTag("D2", "D2.A");
            api.EgDatasetAddTag("D2", "D2.B");
            Assert.Equal(0, api.EgCollectorCreate("D2Clct", "D2Owner", 50, 150, 256, 8, "D2"));
            // A collector whose dataset does not exist is refused.
            Assert.NotEqual(0, api.EgCollectorCreate("D2Bad", "D2Owner", 50, 150, 256, 8, "D2.None"));

            uint count = 0;
            api.EgCollectorGetCount(ref count);
            edge_API.EGOBJINDEX[] idx = new edge_API.EGOBJINDEX[count];
            api.EgCollectorGetEnum(ref idx, ref count);
            string[] props = { "Name", "OwnerName", "Interval", "Priority", "ColSize", "RowSize", "DatasetName" };
            var values = idx.Select(i => props.Select(p => { object v = null; api.EgCollectorGetPropertyByIndex(i, p, ref v); return v; }).ToArray())
                .First(v => (string)v[0] == "D2Clct");
            // The properties come back in the order passed to EgCollectorCreate: interval 50 as
            // uint, priority 150 as byte, column size 256 and row size 8 as uint.
            Assert.Equal(new object[] { "D2Clct", "D2Owner", 50u, (byte)150, 256u, 8u, "D2" }, values);

            string sender; int no; byte[] record;
            Receive("D2Clct", out sender, out no, out record);
            // A record is the dataset's packed size, 2 bytes for A plus 8 for B.
            Assert.Equal(10, record.Length);
            edge_API.RTCDHEADER header = new edge_API.RTCDHEADER();
            Assert.Equal(0, api._EgMailboxGetInfo("D2Clct", ref header));
            // The collector's mailbox holds 8 records, the row size given at creation.
            Assert.Equal(8u, header.record_num);

            // the path of DispSmpl's DecodeMailData: each member's bytes out of the record, then its value
            var decoded = new List<object>();
            edge_API.TDSLINK link = new edge_API.TDSLINK();
            for (int r = api.EgDatasetGetFirst("D2", ref link); r == 0; r = api.EgDatasetGetNext("D2", ref link))
            {
                object size = null, type = null;
                // Size and Type come back boxed as ushort, so each is unboxed as ushort before
                // being cast to short or to the enum.
                api.EgTagGetProperty(link.pTagName, "Size", ref size);
                api.EgTagGetProperty(link.pTagName, "Type", ref type);
                byte[] bytes = new byte[128];
                uint read = 0;
                // The address packs the member's offset and size, for example (0, 2) for A and (2,
                // 8) for B.
                Assert.Equal(0, api.EgDecode(ref bytes, record, api.EgMakeAddress((int)link.offset, (short)(ushort)size), ref read));
                decoded.Add(egCommonFunc.GetTagAnyData(bytes, (EGDEFINE.egTagDataType)(ushort)type));
            }
            Assert.Equal(new object[] { (short)-7, 1.25 }, decoded);
            byte[] dest = new byte[128];
            uint n = 0;
            // Offset 8 with size 8 would end at byte 16, past the 10-byte record, so the decode is
            // refused.
            Assert.NotEqual(0, api.EgDecode(ref dest, record, api.EgMakeAddress(8, 8), ref n));
        }
    }
}
