/*
 * Holds two strings, a formatted address and a business value, as settable properties.
 */
namespace NorviTix.Models
{
    public class BaiduLocation
    {
        public BaiduLocation()
        {

        }

        public string formatted_address { get; set; }
        public string business { get; set; }

    }
}
