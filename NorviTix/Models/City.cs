/*
 * Data shape for one city entry, parsed from a province's citys JSON. All fields stay strings and
 * are copied verbatim into CityViewModel.
 */
namespace NorviTix.Models
{
    public class City
    {
        public City()
        {
        }

        public string city_name { get; set; }
        public string city_code { get; set; }
        public string abbr { get; set; }
        public string engine { get; set; }
        public string engineno { get; set; }
        public string classa { get; set; }
        public string classno { get; set; }
        public string regist { get; set; }
        public string registno { get; set; }
    }
}
