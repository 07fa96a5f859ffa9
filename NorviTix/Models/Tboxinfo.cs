/*
 * Holds the day's totals for one box as text, which callers must parse before doing arithmetic.
 */
namespace NorviTix.Models
{
    //盒子信息（今日统计）
    public class Tboxinfo
    {
        public Tboxinfo()
        {
        }

        public string tboxid { get; set; }
        //今日行驶里程
        public string totalxingshilicheng { get; set; }
        //今日行驶时间(s)
        public string totalxingshitime { get; set; }
    }
}
