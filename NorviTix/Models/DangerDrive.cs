/*
 * Holds one alarm record as strings: the box and plate it came from, its type and name, its
 * position and its time.
 */
namespace NorviTix.Models
{
    //实时报警
    public class DangerDrive
    {
        public DangerDrive()
        {
        }

        public string tboxid { get; set; }
        public string chepaino { get; set; }
        public string alarmtype { get; set; }
        public string alarmname { get; set; }
        public string locationx { get; set; }
        public string locationy { get; set; }
        public string alarmtime { get; set; }
    }
}
