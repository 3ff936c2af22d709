using System;
using System.Linq;
using System.Text;
using System.Threading;
using RTedge;

// Test helper: a service of the engine stand-in. Started with "-reply BOX", it sends BOX its
// arguments (message 1) once EgInit returns, echoes every message it is given (sender, number and
// bytes intact), answers 900 with its edge_FW lists (message 2), on 901 logs and
// sends its bytes back as message 3 through EgFW_SendMessageAsync, and ends on 101.
static class Program
{
    static edge_API api = new edge_API();
    static string reply;
    static readonly ManualResetEvent stop = new ManualResetEvent(false);

    static int Main(string[] args)
    {
        int i = Array.IndexOf(args, "-reply");
        reply = i >= 0 && i + 1 < args.Length ? args[i + 1] : "";
        edge_API.EDGECONFIG config = api.EDGE_CONFIG_DEFAULT;
        config.mInstMessFunc = Handler;
        if (api.EgInit(config) != 0) return 1;
        Send(1, string.Join(" ", args));
        stop.WaitOne();
        api.EgFinalize();
        return 0;
    }

    static int Handler(string sender, int no, byte[] data)
    {
        api.EgMailboxSendSC(reply, sender, no, data);
        if (no == 900) Send(2, Lists());
        if (no == 901)
        {
            api.EGFW.PrintLog("OPE", "log {0}", "printlog");
            edge_FW._PrintSysLog(api.EGFW.ServiceName, "WRN", "log {0}", "syslog");
            api.EGFW.EgFW_SendMessageAsync(reply, 3, data);
        }
        if (no == 101) stop.Set();
        return 0;
    }

    static void Send(int no, string text)
    {
        api.EgMailboxSendSC(reply, api.EGFW.ServiceName, no, Encoding.ASCII.GetBytes(text));
    }

    static string Lists()
    {
        edge_FW fw = api.EGFW;
        return string.Join(";", new[] {
            "ref=" + string.Join(",", fw.tagRefList.Select(t => t.Name)),
            "in=" + string.Join(",", fw.tagRef_IN_List.Select(t => t.Name)),
            "out=" + string.Join(",", fw.tagRef_OUT_List.Select(t => t.Name)),
            "clct=" + string.Join(",", fw.clctRefList.Select(c => c.Name + "/" + c.DatasetName)),
            "mbox=" + string.Join(",", fw.mailBoxList.Select(m => m.Name + "/" + m.ColSize + "x" + m.RowSize)),
            "msg=" + string.Join(",", fw.messageObjList.Select(m => m.Name + "/" + m.No + "/" + m.DestName)),
            "trig=" + string.Join(",", fw.tagTriggerList.Select(t => t.Name)) });
    }
}
