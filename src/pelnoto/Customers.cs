/*
 * One customer record as registration finds it: code, name, discount rate and offer texts.
 */
namespace pelnoto
{
    public class Customers
    {
        public string CustomerCode { get; set; }
        public string CustomerName { get; set; }
        public double DiscountRate { get; set; }
        public string FOC { get; set; }
        public string SKUOfTheDay { get; set; }
    }
}
