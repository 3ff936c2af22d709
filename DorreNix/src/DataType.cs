/*
 * Pairs a type number with its name, both settable after construction.
 */
namespace DorreNix
{
    public class DataType
    {
        public int TypeNo { get; set; }
        public string TypeName { get; set; }
        public DataType(int TypeNo, string TypeName)
        {
            this.TypeNo = TypeNo;
            this.TypeName = TypeName;
        }
    }
}
