namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    /// <summary>
    /// One slice of a start page chart; the range and colour are set for compliance ranges only.
    /// </summary>
    public class PieChartItem
    {
        public string Label { get; set; }

        public int Value { get; set; }

        public int RangeFrom { get; set; }

        public int RangeTo { get; set; }

        public string Color { get; set; }
    }
}
