namespace DispSmplCommon
{
    /// <summary>
    /// Graph表示用データ: one collector record, the values of the dataset's first three tags
    /// </summary>
    public class GraphData
    {
        public double data1;
        public double data2;
        public double data3;
    }
}
