/*
 * Province record whose untyped citys value SelectCitiesViewModel parses again as a list of City
 * items.
 */
namespace NorviTix.Models
{
    public class Province
    {
        public Province()
        {
        }

        public string province_code { get; set; }
        public string province { get; set; }
        public object citys { get; set; }
    }
}
