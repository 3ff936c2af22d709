/*
 * Gives every engine test one shared engine file, plus the helpers the tests call through an
 * edge_API made for each test class instance. The collection fixture's static constructor names
 * the file in EGHGAPI_SHM before it is first created, and its Dispose deletes the file after the
 * collection's last test. Tests run one at a time because they all share that file. WaitFor polls
 * conditions, Receive and ReceiveText wait on mailboxes, and StartService and Send reach the
 * helper service through the engine.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using RTedge;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Every test class of the run shares one engine file of its own.</summary>
    [CollectionDefinition("engine")]
    public class EngineCollection : ICollectionFixture<Engine> { }

    public class Engine : IDisposable
    {
        /// <summary>
        /// The process id keeps test runs in separate processes from sharing one file.
        /// </summary>
        public static readonly string ShmFile = "/dev/shm/eghgapi-test-" + Process.GetCurrentProcess().Id;

        static Engine()
        {
            Environment.SetEnvironmentVariable("EGHGAPI_SHM", ShmFile);
        }

        public void Dispose()
        {
            File.Delete(ShmFile);
        }
    }

    [Collection("engine")]
    public abstract class EngineTest
    {
        protected readonly edge_API api = new edge_API();

        protected static string Dir
        {
            get { return Path.GetDirectoryName(typeof(EngineTest).Assembly.Location); }
        }

        protected static string ServicePath
        {
            get { return Path.Combine(Dir, "EgService.exe"); }
        }

        /// <summary>
        /// Polls every 50 ms and checks once more after the deadline, so a condition that turns
        /// true during the last sleep still counts; the default 60 seconds gives about 1200 polls.
        /// </summary>
        protected static bool WaitFor(Func<bool> condition, int seconds = 60)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.Elapsed.TotalSeconds < seconds)
            {
                if (condition()) return true;
                Thread.Sleep(50);
            }
            return condition();
        }

        protected object Read(string tag)
        {
            object value = null;
            // Gives null when the read fails, so callers compare with true.Equals(...) rather than
            // casting the result.
            return api.EgTagRead(tag, ref value, false) == 0 ? value : null;
        }

        protected string Text(byte[] data)
        {
            return Encoding.ASCII.GetString(data);
        }

        /// <summary>The next record of box within a minute, else a failed assertion.</summary>
        protected void Receive(string box, out string sender, out int no, out byte[] data)
        {
            sender = ""; no = 0; data = null;
            // Sixty receives, each waiting up to 1000 ms, make up the minute; the first record to
            // arrive ends the wait.
            for (int i = 0; i < 60; i++)
            {
                if (api.EgMailboxReceive(box, ref sender, ref no, ref data, 1000u) == 0) return;
            }
            Assert.Fail("nothing arrived in " + box);
        }

        /// <summary>Skips records until one numbered no arrives; gives its text.</summary>
        protected string ReceiveText(string box, int no)
        {
            string sender; int n; byte[] data;
            do { Receive(box, out sender, out n, out data); } while (n != no);
            return Text(data);
        }

        /// <summary>Starts the helper service through the engine; it reports to its own reply box.</summary>
        protected string StartService(string name)
        {
            edge_API.RTCDMEMINFO info = new edge_API.RTCDMEMINFO();
            Assert.Equal(0, api.EgMailboxCreate(name + "R", ref info));
            long pid = 0;
            Assert.Equal(0, api.EgServiceCreateEx(name, ServicePath, "-name " + name + " -reply " + name + "R", ref pid, new edge_API.EDGESERVICECONFIG()));
            return name + "R";
        }

        protected void Send(string service, EGDEFINE.EGFW_SIGNAL signal, byte[] data)
        {
            Assert.Equal(0, api.EgMailboxSendSC(service, "EgBoot", (UInt16)signal, data));
        }
    }
}
