/*
 * Data for one family contact as deserialized from the server's JSON list, with property names
 * serving as the JSON keys.
 */
namespace NorviTix.Models
{
    public class Family
    {
        public Family()
        {

        }

        public string kinid { get; set; }
        public string userid { get; set; }
        public string nickname { get; set; }
        public string mobil1 { get; set; }
        public string mobil2 { get; set; }
        public string createtime { get; set; }
    }
}
