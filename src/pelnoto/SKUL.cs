/*
 * One product: its SKU, with price and weight as numbers.
 */
namespace pelnoto
{
    public class SKUL
    {
        public string SKU { get; set; }
        public double Price { get; set; }
        public double Weight { get; set; }
    }
}
