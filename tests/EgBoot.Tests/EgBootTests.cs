/*
 * Runs EgBoot.exe as a separate mono process and checks, through the engine, what it leaves
 * behind. Each test writes an EgBoot.xml (and optionally an EgSysDef.xml) into a temporary folder
 * holding copies of the binaries, starts the program, and waits for its Live tag to count. The
 * assertions then read tags, datasets and mailbox messages. Helper services built from ServicePath
 * send their argument line to box R as message 1, and send their lists as message 2 when asked
 * with message 900. Dispose sends stop message 101 to EgBoot and to every service whose Status is
 * nonzero, then deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using RTedge;
using Xunit;

namespace Tests
{
    /// <summary>
    /// EgBoot.exe started as a user starts it, with an EgBoot.xml beside it, seen from outside
    /// through the engine.
    /// </summary>
    public class EgBootTests : EngineTest, IDisposable
    {
        /// <summary>
        /// Mailbox definition for a box named R, 1024 columns by 64 rows, spliced into a service
        /// entry so that service has its reply box; Lists later shows it as "mbox=R/1024x64".
        /// </summary>
        const string R = "<MailBoxes><MailBox><Name>R</Name><ColSize>1024</ColSize><RowSize>64</RowSize></MailBox></MailBoxes>";
        /// <summary>
        /// The GUID makes the folder unique per test instance, so no two tests share an EgBoot.xml
        /// or a log.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "egboot-" + Guid.NewGuid().ToString("N"));
        Process egBoot;

        string Log
        {
            // The shell redirects EgBoot's stderr into EgBoot.log. Before that file exists this
            // returns an empty string, so it can always serve as an assertion message.
            get { string log = Path.Combine(folder, "EgBoot.log"); return File.Exists(log) ? File.ReadAllText(log) : ""; }
        }

        /// <summary>
        /// EgBoot in a folder of its own with xml (and EgSysDef.xml) beside it, started on a fresh
        /// engine; returns once its heartbeat runs, that is once MainForm's constructor has booted.
        /// </summary>
        void Boot(string xml, string sysDef = null)
        {
            Directory.CreateDirectory(folder);
            // Copies EgBoot.exe, RTedge.dll, the native library and every System.*.dll from Dir so
            // the program runs from the new folder. File.Copy throws if the target exists, so Boot
            // can run only once per test instance.
            foreach (string file in new[] { "EgBoot.exe", "RTedge.dll", "libeghgapiWin.so" }.Concat(Directory.GetFiles(Dir, "System.*.dll").Select(Path.GetFileName)))
            {
                File.Copy(Path.Combine(Dir, file), Path.Combine(folder, file));
            }
            // The {service} placeholder becomes ServicePath, and the fragment is wrapped in an
            // RTedge root with a utf-8 declaration.
            File.WriteAllText(Path.Combine(folder, "EgBoot.xml"), "<?xml version=\"1.0\" encoding=\"utf-8\"?><RTedge>" + xml.Replace("{service}", ServicePath) + "</RTedge>");
            // EgSysDef.xml is written only when a sysDef fragment is given; otherwise the folder
            // has none.
            if (sysDef != null) File.WriteAllText(Path.Combine(folder, "EgSysDef.xml"), "<RTedgeSysDef>" + sysDef + "</RTedgeSysDef>");

            api.EgTagInit(1000);
            // Going through /bin/sh lets "2>EgBoot.log" capture stderr. exec replaces the shell
            // with mono, so HasExited, WaitForExit and Kill act on EgBoot itself.
            egBoot = Process.Start(new ProcessStartInfo("/bin/sh", "-c \"exec mono EgBoot.exe 2>EgBoot.log\"") { WorkingDirectory = folder, UseShellExecute = false });
            // Checks the type before casting because Read gives no uint while the Live tag is
            // absent. On timeout, the log text becomes the failure message.
            Assert.True(WaitFor(() => Read("SERVICE.EgBoot.Live") is uint && (uint)Read("SERVICE.EgBoot.Live") > 0), Log);
        }

        /// <summary>The text of the next message numbered no in box, with its sender.</summary>
        string Next(string box, int no, out string sender)
        {
            int n; byte[] data;
            // Discards every message in box whose number is not no; each Receive call waits for
            // the next message.
            do { Receive(box, out sender, out n, out data); } while (n != no);
            return Text(data);
        }

        /// <summary>The edge_FW lists of a helper service, as it answers 900 to its reply box R.</summary>
        string Lists(string service)
        {
            // Asks the service for its lists with message 900 and no payload; the answer arrives
            // in box R as message 2.
            api.EgMailboxSendSC(service, "T", 900, null);
            return ReceiveText("R", 2);
        }

        string FirstTag(string dataset)
        {
            edge_API.TDSLINK link = new edge_API.TDSLINK();
            // Returns null when GetFirst reports a nonzero status, for example for an empty or
            // unknown dataset.
            return api.EgDatasetGetFirst(dataset, ref link) == 0 ? link.pTagName : null;
        }

        /// <summary>Stops EgBoot if a test left it running, and every service it started.</summary>
        public void Dispose()
        {
            if (egBoot != null && !egBoot.HasExited)
            {
                // Message 101 asks EgBoot to stop; if it has not exited within 30 s, the process
                // is killed.
                api.EgMailboxSendSC("EgBoot", "T", 101, null);
                if (!egBoot.WaitForExit(30000)) egBoot.Kill();
            }
            // Enumerates at most 64 services; EgServiceGetEnum lowers count to the number it
            // filled.
            uint count = 64;
            edge_API.EGOBJINDEX[] idx = new edge_API.EGOBJINDEX[count];
            api.EgServiceGetEnum(ref idx, ref count);
            foreach (edge_API.EGOBJINDEX i in idx.Take((int)count))
            {
                object name = null;
                api.EgServiceGetPropertyByIndex(i, "Name", ref name);
                string status = "SERVICE." + name + ".Status";
                // The type check skips services without a Status tag. A nonzero byte means the
                // service is still running.
                if (Read(status) is byte && (byte)Read(status) != 0)
                {
                    api.EgMailboxSendSC((string)name, "T", 101, null);
                    // The WaitFor result is ignored, so a service that does not stop in time does
                    // not make Dispose fail.
                    WaitFor(() => (byte)Read(status) == 0, 30);
                }
            }
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }

        [Fact]
        public void Boot_CreatesTagsAndDatasetsAndConfiguresServicesInDependencyOrder()
        {
            // The layout covers a nameless entry, EgBoot's own options, SvcB depending on the
            // later SvcA, a disabled SvcOff and an OnlyOwner SvcOwn.
            Boot(@"<Tags>
                <Tag><Name>T.Int</Name><Type>6</Type><Value>123</Value></Tag>
                <Tag><Name>T.Str</Name><Type>eg_TYPE_STRING</Type><Size>16</Size><Value>hello</Value></Tag></Tags>
              <Datasets><Dataset><Name>DS1</Name><TagRefs><TagRef><Name>T.Int</Name></TagRef></TagRefs></Dataset></Datasets>
              <Services>
                <Service></Service>
                <Service><Name>EgBoot</Name><Argument>TagMaxNum=1000;WaitF=1</Argument><Timeout>0</Timeout></Service>
                <Service><Name>SvcB</Name><Path>{service}</Path><Argument>-reply R</Argument><Dependent>SvcA</Dependent>" + R + @"</Service>
                <Service><Name>SvcA</Name><Path>{service}</Path><Argument>-reply R</Argument>
                  <Priority>EG_PRIORITY_200_207</Priority><ColSize>64</ColSize><RowSize>8</RowSize><ECIPath>a.eci</ECIPath>
                  <Tags><Tag><Name>SvcA.Own</Name><Type>4</Type><Value>7</Value></Tag></Tags>
                  <Datasets><Dataset><Name>DSA</Name><TagRefs><TagRef><Name>SvcA.Own</Name></TagRef></TagRefs></Dataset></Datasets>
                  <TagRefs><TagRef><Name>T.Int</Name></TagRef></TagRefs>
                  <TagRefs_IN><TagRef><Name>T.Str</Name></TagRef></TagRefs_IN>
                  <TagRefs_OUT><TagRef><Name>SvcA.Own</Name></TagRef></TagRefs_OUT>
                  <Collectors><Collector><Name>CA</Name><Interval>1000</Interval><DatasetName>DSA</DatasetName></Collector></Collectors>
                  <CollectorRefs><CollectorRef><Name>CA</Name></CollectorRef></CollectorRefs>" + R + @"
                  <TagTriggers><TagTrigger><Name>T.Int</Name></TagTrigger><TagTrigger><Name>T.Int</Name></TagTrigger></TagTriggers>
                  <Messages><Message><Name>M1</Name><No>5</No><DestName>SvcB</DestName><ArgType>6</ArgType><Args>42</Args></Message></Messages>
                </Service>
                <Service><Name>SvcOff</Name><Path>{service}</Path><Enabled>0</Enabled></Service>
                <Service><Name>SvcOwn</Name><Path>{service}</Path><OnlyOwner>1</OnlyOwner></Service>
              </Services>");

            Assert.Equal((ushort)383, Read("EDGESYSTEM.EdgeVersion"));
            Assert.IsType<uint>(Read("EDGESYSTEM.LogLostCnt"));
            // Literal values from the xml arrive typed: type 6 reads as int, the string tag as
            // string, and type 4 as short.
            Assert.Equal(123, Read("T.Int"));
            Assert.Equal("hello", Read("T.Str"));
            Assert.Equal((short)7, Read("SvcA.Own"));
            Assert.Equal("T.Int", FirstTag("DS1"));
            Assert.Equal("SvcA.Own", FirstTag("DSA"));

            // The nameless entry stands for EgBoot itself; SvcB waits for SvcA's INITEND although
            // it comes first in the file.
            string sender;
            // The argument line is assembled as priority (the first number of
            // EG_PRIORITY_200_207), colsize, rowsize, name and eci, with the xml Argument text
            // appended last.
            Assert.Equal("-priority 200 -colsize 64 -rowsize 8 -name SvcA -eci a.eci -reply R", Next("R", 1, out sender));
            Assert.Equal("SvcA", sender);
            Assert.Equal("-name SvcB -reply R", Next("R", 1, out sender));
            Assert.Equal("SvcB", sender);
            Assert.Equal((byte)0x10, Read("SERVICE.SvcA.State2Depend"));
            // Neither the service with Enabled 0 nor the OnlyOwner one gets a Status tag, so
            // EgBoot created neither.
            Assert.Null(Read("SERVICE.SvcOff.Status"));
            Assert.Null(Read("SERVICE.SvcOwn.Status"));

            // The tag trigger (given twice) follows about a second after boot.
            string lists = null;
            // Polls until the trigger appears. The last answer is kept in lists so a timeout shows
            // what the service had.
            Assert.True(WaitFor(() => (lists = Lists("SvcA")).EndsWith("trig=T.Int"), 30), lists);
            // The trigger given twice appears once. Collectors show as name/dataset, mailboxes as
            // name/colsxrows, and messages as name/no/destination.
            Assert.Equal("ref=T.Int;in=T.Str;out=SvcA.Own;clct=CA/DSA;mbox=R/1024x64;msg=M1/5/SvcB;trig=T.Int", lists);

            // Heartbeat
            uint live = (uint)Read("SERVICE.EgBoot.Live");
            // Live must rise above the value just read, so the heartbeat keeps counting after
            // boot.
            Assert.True(WaitFor(() => (uint)Read("SERVICE.EgBoot.Live") > live));
            Assert.Equal(true, Read("SERVICE.EgBoot.Run"));
        }

        [Fact]
        public void BootOptions_SetTheEngineUpAndStartEgLogFirstAndOnce()
        {
            // The space after "RTCD=RT1;" still yields TagMaxNum 300, so option entries are read
            // with the space tolerated. EgSysDef's DSETENTRY of 1 meets two datasets.
            Boot(@"<Tags/>
              <Datasets><Dataset><Name>D1</Name></Dataset><Dataset><Name>D2</Name></Dataset></Datasets>
              <Services>
                <Service><Name>EgBoot</Name><Argument>RTCD=RT1; TagMaxNum=300;CreateSysTagF=1;WaitF=1</Argument><Timeout>0</Timeout></Service>
                <Service><Name>SvcX</Name><Path>{service}</Path><Argument>-reply R</Argument>" + R + @"</Service>
                <Service><Name>EgLog</Name><Path>{service}</Path><Argument>-reply R</Argument>
                  <Tags><Tag><Name>EgLog.Lost</Name><Type>7</Type></Tag></Tags>
                  <TagRefs><TagRef><Name>EgLog.Lost</Name></TagRef></TagRefs>" + R + @"</Service>
              </Services>", "<DSETENTRY>1</DSETENTRY>");

            Assert.Equal("RT1", Read("EDGESYSTEM.RTCD"));
            Assert.Equal(300u, Read("EDGESYSTEM.TagMaxNum"));
            uint datasets = 0;
            api.EgDatasetGetCount(ref datasets);
            // Only one of the two datasets exists, matching the DSETENTRY value of 1.
            Assert.Equal(1u, datasets);
            edge_API.RTCDHEADER header = new edge_API.RTCDHEADER();
            // A zero status shows that the log mailbox exists once boot has run.
            Assert.Equal(0, api._EgMailboxGetInfo(EGDEFINE.EG_MBOX_NAME_LOG, ref header));

            string sender;
            // EgLog answers first although it is listed after SvcX.
            Next("R", 1, out sender);
            Assert.Equal("EgLog", sender);
            Next("R", 1, out sender);
            Assert.Equal("SvcX", sender);
            // EgLog got the reference to its own tag EgLog.Lost.
            Assert.StartsWith("ref=EgLog.Lost;", Lists("EgLog"));
        }

        [Fact]
        public void Boot_LogsAServiceWhoseProgramIsMissingAndGoesOn()
        {
            // Without the create error, EgBoot would wait out SvcGone's 600 s before its heartbeat.
            Boot(@"<Tags/><Datasets/>
              <Services>
                <Service><Name>EgBoot</Name><Argument>TagMaxNum=1000;WaitF=1</Argument><Timeout>0</Timeout></Service>
                <Service><Name>SvcGone</Name><Path>gone.exe</Path><Timeout>600</Timeout>
                  <Tags><Tag><Name>SvcGone.T</Name><Type>6</Type></Tag></Tags></Service>
                <Service><Name>SvcA</Name><Path>{service}</Path><Argument>-reply R</Argument>" + R + @"</Service>
              </Services>");

            Assert.Equal("-name SvcA -reply R", ReceiveText("R", 1));
            // The logged path joins the folder and "gone.exe" with a backslash, followed by the
            // create state.
            Assert.Contains("EgServiceCreate ERROR. Path : " + folder + "\\gone.exe, State : 0x80000006", Log);
            // The missing program's own tag was not created either.
            Assert.Null(Read("SvcGone.T"));
        }

        [Fact]
        public void Messages_ConvertAServiceXmlReloadDefaultValuesAndStop()
        {
            // Three tags in InitGroups 1, 2 and 3. The third name is too long, so the engine never
            // creates it.
            Boot(@"<Tags>
                <Tag><Name>V.A</Name><Type>6</Type><Value>10</Value><InitGroup>1</InitGroup></Tag>
                <Tag><Name>V.B</Name><Type>6</Type><Value>20</Value><InitGroup>2</InitGroup></Tag>
                <Tag><Name>V.NotCreatedBecauseItsNameIsLongerThanTheEngineTakesAtAllXXXXXXXX</Name><Type>6</Type><Value>1</Value><InitGroup>3</InitGroup></Tag></Tags>
              <Datasets/>
              <Services><Service><Name>EgBoot</Name><Argument>TagMaxNum=1000;WaitF=1</Argument><Timeout>0</Timeout></Service></Services>");
            edge_API.RTCDMEMINFO box = new edge_API.RTCDMEMINFO();
            // The test's own box T receives the replies to its messages to EgBoot.
            Assert.Equal(0, api.EgMailboxCreate("T", ref box));
            string sender; int no; byte[] data;

            // MESS_CONVERTXML_2OBJ: the owner entry (no name, no path) stands for the sender.
            string xml = Path.Combine(folder, "svc.xml");
            File.WriteAllText(xml, @"<RTedge>
              <Tags><Tag><Name>X.T</Name><Type>6</Type><Value>5</Value></Tag></Tags>
              <Datasets><Dataset><Name>X.D</Name><TagRefs><TagRef><Name>X.T</Name></TagRef></TagRefs></Dataset></Datasets>
              <Services>
                <Service><TagRefs><TagRef><Name>X.T</Name></TagRef></TagRefs></Service>
                <Service><Name>SvcC</Name><Path>" + ServicePath + "</Path><Argument>-reply R</Argument>" + R + @"</Service>
              </Services></RTedge>");
            byte[] param = new byte[egCommonFunc.fngetSizeOf(new EGDEFINE.RGMSPRAMTSTRING1())];
            // The payload is the xml path without its extension, serialized into the
            // RGMSPRAMTSTRING1 layout.
            egCommonFunc.fnObjToBy(new EGDEFINE.RGMSPRAMTSTRING1 { stParam = Path.ChangeExtension(xml, null) }, ref param);
            Assert.Equal(0, api.EgMailboxSendSC("EgBoot", "T", (int)EGDEFINE.emMessageDefine.MESS_CONVERTXML_2OBJ, param));
            // The replies come in this order: ADD_REFTAG carrying the owner entry's tag reference,
            // then INITEND_REQ, then CONVERTXML_END from EgBoot.
            Receive("T", out sender, out no, out data);
            Assert.Equal((int)EGDEFINE.EGFW_SIGNAL.SIG_EGFW_ADD_REFTAG, no);
            Assert.Equal("X.T", Text(data));
            Receive("T", out sender, out no, out data);
            Assert.Equal((int)EGDEFINE.EGFW_SIGNAL.SIG_EGFW_INITEND_REQ, no);
            Receive("T", out sender, out no, out data);
            Assert.Equal((int)EGDEFINE.emMessageDefine.MESS_CONVERTXML_END, no);
            Assert.Equal("EgBoot", sender);
            Assert.Equal(5, Read("X.T"));
            Assert.Equal("X.T", FirstTag("X.D"));
            // The converted file's SvcC was started as well.
            Assert.Equal("-name SvcC -reply R", ReceiveText("R", 1));

            // MESS_EGBOOT_RELOAD_DVAL: one InitGroup, then all (the converted file's tags too).
            api.EgTagWrite("V.A", 0); api.EgTagWrite("V.B", 0); api.EgTagWrite("X.T", 0);
            // target 0 sends no payload and reloads every group; any other target sends a
            // SETDEFAULTVALUEDESC for the given group. The reply's first four bytes are the
            // status.
            Func<byte, ushort, int> reload = (target, group) =>
            {
                byte[] desc = new byte[egCommonFunc.fngetSizeOf(new SETDEFAULTVALUEDESC())];
                egCommonFunc.fnObjToBy(new SETDEFAULTVALUEDESC { byTarget = target, woGroup = group }, ref desc);
                Assert.Equal(0, api.EgMailboxSendSC("EgBoot", "T", (int)EGDEFINE.emMessageDefine.MESS_EGBOOT_RELOAD_DVAL, target == 0 ? null : desc));
                Receive("T", out sender, out no, out data);
                Assert.Equal((int)EGDEFINE.emMessageDefine.MESS_EGBOOT_RELOAD_DVAL_END, no);
                return BitConverter.ToInt32(data, 0);
            };
            // Reloading group 2 restores V.B to 20 and leaves V.A at 0.
            Assert.Equal(0, reload(1, 2));
            Assert.Equal(0, Read("V.A"));
            Assert.Equal(20, Read("V.B"));
            // The tag that could not be created fails its write: the reply carries that status.
            Assert.Equal(unchecked((int)0x80000503), reload(0, 0));
            // The full reload restores V.A to 10 and X.T to 5, the tag from the converted file.
            Assert.Equal(10, Read("V.A"));
            Assert.Equal(5, Read("X.T"));

            // MESS_SERVICE_STOP deletes the log mailbox, finalizes the engine and ends EgBoot.
            Assert.Equal(0, api.EgMailboxSendSC("EgBoot", "T", (int)EGDEFINE.emMessageDefine.MESS_SERVICE_STOP, null));
            // The stop can take a while, so the wait here is 60 s; the log is the failure message.
            Assert.True(egBoot.WaitForExit(60000), Log);
            Assert.Equal((byte)0, Read("SERVICE.EgBoot.Status"));
            edge_API.RTCDHEADER header = new edge_API.RTCDHEADER();
            // A nonzero GetInfo status means the log mailbox no longer exists.
            Assert.NotEqual(0, api._EgMailboxGetInfo(EGDEFINE.EG_MBOX_NAME_LOG, ref header));
        }
    }
}
