/*
 * Pairs a number with its enable text, both settable after construction.
 */
namespace DorreNix
{
    public class ServiceEnable
    {
        public int Num { get; set; }
        public string Enable { get; set; }
        public ServiceEnable(int Num, string Enable)
        {
            this.Num = Num;
            this.Enable = Enable;
        }
    }
}
