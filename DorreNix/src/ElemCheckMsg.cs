/*
 * Carries one message as plain settable values: a kind, a numeric code, a file name, a service
 * name, an element and text, plus an optional tree item.
 */
namespace DorreNix {
    public class ElemCheckMsg {
        public string Kind { get; set; }
        public int ErrCode { get; set; }
        public string Filename { get; set; }
        public string ServiceName { get; set; }
        public string Element { get; set; }
        public string Message { get; set; }
        public TreeItem TreeItem { get; set; }

        /// <summary>
        /// Leaves TreeItem null; use the seven-argument constructor to attach one.
        /// </summary>
        public ElemCheckMsg(string kind, int errcode, string filename, string servicename, string element, string message) {
            this.Kind = kind;
            this.ErrCode = errcode;
            this.Filename = filename;
            this.ServiceName = servicename;
            this.Element = element;
            this.Message = message;
        }

        /// <summary>
        /// Sets the same six values as the shorter constructor, then stores the given tree item.
        /// </summary>
        public ElemCheckMsg(string kind, int errcode, string filename, string servicename, string element, string message, TreeItem treeItem) {
            this.Kind = kind;
            this.ErrCode = errcode;
            this.Filename = filename;
            this.ServiceName = servicename;
            this.Element = element;
            this.Message = message;
            this.TreeItem = treeItem;
        }
    }
}
