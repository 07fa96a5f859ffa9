/*
 * Carries trip summary totals as strings: distances, idle fuel use, driving, parked and idle
 * durations in seconds, and speed-band figures. Every value is text, so a caller must parse it
 * before doing arithmetic, and any empty or null value needs handling there.
 */
namespace NorviTix.Models
{
    public class TboxXingchengsum
    {
        public TboxXingchengsum()
        {
        }
        //总里程
        public string totallicheng { get; set; }
        //总行驶里程
        public string totalxingshilicheng { get; set; }
        //总怠速里程(怠速油耗)
        public string totalpenyou { get; set; }
        //总行驶行驶时间(s)
        public string totalxingshitime { get; set; }
        //总停车行驶时间(s)
        public string totalrechetime { get; set; }
        //总怠速行驶时间(s)
        public string totaldaisutime { get; set; }
        //低速
        public string totalspeed1 { get; set; }
        //总（30~60km/h）
        public string totalspeed2 { get; set; }
        //总（60~90km/h）
        public string totalspeed3 { get; set; }
        //总（90~120km/h）
        public string totalspeed4 { get; set; }
        //总（>120km/h）
        public string totalspeed5 { get; set; }
    }
}
