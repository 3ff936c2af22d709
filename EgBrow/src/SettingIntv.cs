/*
 * Holds five update intervals as bindable properties; the constructor gives all five the same
 * starting value, which SettingWindow then edits and checks.
 */
using System;

namespace EgBrow
{
    public class SettingIntv
    {
        public UInt32 IntvTag { get; set; }
        public UInt32 IntvContainer { get; set; }
        public UInt32 IntvCollector { get; set; }
        public UInt32 IntvDataset { get; set; }
        public UInt32 IntvMailbox { get; set; }

        public SettingIntv(UInt32 intv)
        {
            IntvTag = intv;
            IntvContainer = intv;
            IntvCollector = intv;
            IntvDataset = intv;
            IntvMailbox = intv;
        }
    }
}
