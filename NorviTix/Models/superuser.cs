/*
 * Data holder for one account: a string USER_NAME, an int USER_ID and four more strings, with a
 * constructor that sets nothing.
 */
namespace NorviTix.Models
{
    public class superuser
    {
        public superuser()
        {
        }
        //账号
        public string USER_NAME { get; set; }
        //用户ID（唯一）
        public int USER_ID { get; set; }
        //设备Imei（sim卡序列号，唯一）
        public string imei { get; set; }
        //车牌名称
        public string chepaino { get; set; }
        //汽车ID(汽车唯一识别ID）
        public string qicheid { get; set; }
        //设备ID
        public string tboxid { get; set; }

    }
}
