
/*
 * A plain set of on/off flags with no behaviour of its own, one flag per command button or menu
 * entry. The parameterless constructor leaves every flag at the bool default of false. The other
 * constructor sets all of them to one value, so a caller can start from all-on or all-off and then
 * change single flags.
 */
namespace DorreNix
{
    public class ButtonVisibility
    {
        public bool Create { get; set; }
        public bool CreateNewProject { get; set; }
        public bool CreateNewFile { get; set; }
        public bool Open { get; set; }
        public bool OpenProject { get; set; }
        public bool OpenFile { get; set; }
        public bool AddFile { get; set; }
        public bool AddNewFile { get; set; }
        public bool AddExistingFile { get; set; }
        public bool SaveAll { get; set; }
        public bool Export { get; set; }
        public bool Import { get; set; }
        public bool Exit { get; set; }
        public bool AddElement { get; set; }
        public bool RemoveElement { get; set; }
        public bool RenameElement { get; set; }
        public bool UpRow { get; set; }
        public bool DownRow { get; set; }
        public bool AscSort { get; set; }
        public bool DesSort { get; set; }
        public bool ErrorCheck { get; set; }
        public bool BootOrder { get; set; }
        public bool StartupEditor { get; set; }
        public bool Setting { get; set; }
        public bool SettingEditor { get; set; }
        public bool Version { get; set; }


        /// <summary>
        /// Keeps a parameterless form available next to the bool constructor; every flag starts
        /// false.
        /// </summary>
        public ButtonVisibility()
        {            
        }


        /// <summary>
        /// 全適用or不適用で初期化
        /// </summary>
        /// <param name="all"></param>
        public ButtonVisibility(bool all)
        {
            // All 26 properties are assigned from the one argument, so new ButtonVisibility(true)
            // turns every flag on. A property added to the class must also be added here, or it
            // stays false even when all is true.
            this.Create = all;
            this.CreateNewProject = all;
            this.CreateNewFile = all;
            this.Open = all;
            this.OpenProject = all;
            this.OpenFile = all;
            this.AddFile = all;
            this.AddNewFile = all;
            this.AddExistingFile = all;
            this.SaveAll = all;
            this.Export = all;
            this.Import = all;
            this.Exit = all;
            this.AddElement = all;
            this.RemoveElement = all;
            this.RenameElement = all;
            this.UpRow = all;
            this.DownRow = all;
            this.AscSort = all;
            this.DesSort = all;
            this.ErrorCheck = all;
            this.BootOrder = all;
            this.StartupEditor = all;
            this.Setting = all;
            this.SettingEditor = all;
            this.Version = all;
        }
    }
}
