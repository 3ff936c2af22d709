
/*
 * Pairs a number with its flag text, both settable after construction.
 */
namespace DorreNix
{
    public class ServiceOwnerFlag
    {
        public int Num { get; set; }
        public string Boolean { get; set; }
        public ServiceOwnerFlag(int Num, string Boolean)
        {
            this.Num = Num;
            this.Boolean = Boolean;
        }
    }
}
