/*
 * Holds one order line as plain properties, with price and weight numeric but quantity and total
 * kept as strings.
 */
namespace pelnoto
{
    public class RootObject
    {
        public string SKU { get; set; }
        public double Price { get; set; }
        public double Weight { get; set; }
        public string Scheme { get; set; }
        public string SchemPer { get; set; }
        public string Qty { get; set; }
        public string Total { get; set; }
        public string Pricea { get; set; }
    }
}
