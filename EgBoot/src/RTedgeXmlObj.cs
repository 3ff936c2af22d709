using System.Collections.Generic;

// The engine's XML definition files (EgBoot.xml, a service's .xml, EgSysDef.xml) as XmlSerializer
// reads and writes them. EgBoot reads this model and DorreNix edits it: every value is text, and
// every list is created with its object, so a file DorreNix writes boots.
namespace RTedgeXmlObj
{
    public class RTedge
    {
        public List<Tag> Tags { get; set; } = new List<Tag>();
        public List<Dataset> Datasets { get; set; } = new List<Dataset>();
        public List<Service> Services { get; set; } = new List<Service>();
    }

    /// <summary>A service entry; the one named EgBoot carries the boot options in Argument.</summary>
    public class Service
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public string Argument { get; set; }
        public string Priority { get; set; }
        public string ColSize { get; set; }
        public string RowSize { get; set; }
        public string ECIPath { get; set; }
        public string Node { get; set; }
        public string Class { get; set; }
        public string Timeout { get; set; }
        /// <summary>Names of the services this one waits for, separated by ';'.</summary>
        public string Dependent { get; set; }
        public string Enabled { get; set; }
        public string OnlyOwner { get; set; }
        public List<Tag> Tags { get; set; } = new List<Tag>();
        public List<Dataset> Datasets { get; set; } = new List<Dataset>();
        public List<TagRef> TagRefs { get; set; } = new List<TagRef>();
        public List<TagRef> TagRefs_OUT { get; set; } = new List<TagRef>();
        public List<TagRef> TagRefs_IN { get; set; } = new List<TagRef>();
        public List<Collector> Collectors { get; set; } = new List<Collector>();
        public List<CollectorRef> CollectorRefs { get; set; } = new List<CollectorRef>();
        public List<MailBox> MailBoxes { get; set; } = new List<MailBox>();
        public List<TagTrigger> TagTriggers { get; set; } = new List<TagTrigger>();
        public List<Message> Messages { get; set; } = new List<Message>();
    }

    public class Tag
    {
        public string Name { get; set; }
        /// <summary>
        /// The type code: 1 BOOL .. 11 DOUBLE; eg_TYPE_STRING, eg_TYPE_WSTRING with Size;
        /// eg_TYPE_FIFO8 .. eg_TYPE_FIFOD with Size and RecordCount. 12..14 are created without
        /// Size: 12 is a 256-byte string, 13 and 14 are refused.
        /// </summary>
        public string Type { get; set; }
        public string Size { get; set; }
        public string Address { get; set; } = "";
        public string Comment { get; set; }
        public string RecordCount { get; set; }
        public string Value { get; set; }
        public string InitGroup { get; set; }
    }

    public class TagRef
    {
        public string Name { get; set; }
    }

    public class Dataset
    {
        public string Name { get; set; }
        public List<TagRef> TagRefs { get; set; } = new List<TagRef>();
    }

    public class Collector
    {
        public string Name { get; set; }
        public string Interval { get; set; }
        public string Priority { get; set; }
        public string ColSize { get; set; }
        public string RowSize { get; set; }
        public string DatasetName { get; set; }
    }

    public class CollectorRef
    {
        public CollectorRef()
        {
        }

        public CollectorRef(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    public class MailBox
    {
        public string Name { get; set; }
        public string ColSize { get; set; }
        public string RowSize { get; set; }
    }

    public class TagTrigger
    {
        public string Name { get; set; }
    }

    public class Message
    {
        public string Name { get; set; }
        public string No { get; set; }
        public string DestName { get; set; }
        public string ExecTiming { get; set; }
        public string Timer { get; set; }
        public string ArgType { get; set; }
        public string Size { get; set; }
        public string Args { get; set; }
    }

    /// <summary>EgSysDef.xml: the engine's limits, each handed on when greater than 0.</summary>
    public class RTedgeSysDef
    {
        public string DSETENTRY { get; set; }
        public string DSETLINK { get; set; }
        public string CLCTENTRY { get; set; }
        public string SERVICEENTRY { get; set; }
        public string MAILBOXENTRY { get; set; }
        public string FW_C2C_MAILBOXCOL { get; set; }
        public string FW_C2C_MAILBOXROW { get; set; }
        public string FW_CLCTENTRY { get; set; }
        public string FW_MAILBOXENTRY { get; set; }
        public string FW_TAGREFENTRY { get; set; }
        public string MAXTAGPTRNUM { get; set; }
        public string MAXTAGPTRSIZE { get; set; }
        public string MAXTAGPTRRETRY { get; set; }
        public string FW_TAGTRIGGERENTRY { get; set; }
        public string FW_MESSAGEENTRY { get; set; }
    }
}
