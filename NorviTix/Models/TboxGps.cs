/*
 * Holds an x and a y location as strings, plus an integer event type.
 */
namespace NorviTix.Models
{
    public class TboxGps
    {
        public TboxGps()
        {

        }

        public string locationx { get; set; }
        public string locationy { get; set; }
        public int eventtype { get; set; }
    }
}
