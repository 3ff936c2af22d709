/*
 * Holds ten System.Windows.Visibility values, one for each kind of element such as Tag, Dataset,
 * TagRef, Collector, Mailbox and Service. All ten are set together by the constructor and can be
 * changed later through their public setters.
 */
using System.Windows;

namespace DorreNix
{
    /// <summary>
    /// 新規要素追加用のボタン表示制御クラス
    /// </summary>
    public class AddElemVis
    {
        public Visibility Tag { get; set; }
        public Visibility Dataset { get; set; }
        public Visibility DatasetTagRef { get; set; }
        public Visibility TagRef { get; set; }
        public Visibility TagRefIN { get; set; }
        public Visibility TagRefOUT { get; set; }
        public Visibility Collector { get; set; }
        public Visibility CollectorRef { get; set; }
        public Visibility Mailbox { get; set; }
        public Visibility Service { get; set; }

        /// <summary>
        /// Takes the ten values in the same order as the properties are declared, so callers must
        /// pass them positionally in exactly that order.
        /// </summary>
        public AddElemVis(Visibility Tag, Visibility Dataset, Visibility DatasetTagRef, Visibility TagRef, Visibility TagRefIN, Visibility TagRefOUT, Visibility Collector, Visibility CollectorRef, Visibility Mailbox, Visibility Service)
        {
            this.Tag = Tag;
            this.Dataset = Dataset;
            this.DatasetTagRef = DatasetTagRef;
            this.TagRef = TagRef;
            this.TagRefIN = TagRefIN;
            this.TagRefOUT = TagRefOUT;
            this.Collector = Collector;
            this.CollectorRef = CollectorRef;
            this.Mailbox = Mailbox;
            this.Service = Service;
        }
    }
}
