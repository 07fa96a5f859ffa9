/*
 * Carries one record as string properties and adds two read-only properties that parse xingshitime
 * and penyou on every read. Each returns an empty string instead of throwing when its text is null
 * or not a number.
 */
namespace NorviTix.Models
{
    public class XingCheng
    {
        public XingCheng() {}

        public string xingchengid { get; set; }
        public string tboxxingchengid { get; set; }
        public string tboxid { get; set; }
        public string qicheid { get; set; }
        public string chepaino { get; set; }
        public string starttime { get; set; }
        public string endtime { get; set; }
        public string xingchengstatus { get; set; }
        public string createtime { get; set; }
        public string penyou { get; set; }
        public string licheng { get; set; }
        public string xingshitime { get; set; }
        public string rechetime { get; set; }
        public string daisutime { get; set; }
        public string speed1 { get; set; }
        public string speed2 { get; set; }
        public string speed3 { get; set; }
        public string speed4 { get; set; }
        public string speed5 { get; set; }
        public string parmgroup { get; set; }
        public string comfortscore { get; set; }
        public string dashboardlicheng { get; set; }
        public string shuipingjiaozhun { get; set; }
        public string fangxiangjiaozhun { get; set; }
        public string jishache { get; set; }
        public string jijiayou { get; set; }
        public string kuaisubiandao { get; set; }
        public string pinfanbiandao { get; set; }
        public string wandaojiasu { get; set; }
        public string pengzhuang { get; set; }
        public string jizhuanwan { get; set; }
        public string lanluxingshi { get; set; }
        public string fanche { get; set; }
        public string yichangzhendong { get; set; }
        public string chemenyichang { get; set; }
        public string taiyayichang { get; set; }
        public string chaosualarm { get; set; }
        public string shuiwenalarm { get; set; }
        public string zhuansualarm { get; set; }
        public string dianyaalarm { get; set; }
        public string erroralarm { get; set; }
        public string zhuanwan { get; set; }
        /// <summary>
        /// 行驶时长
        /// </summary>
        public string totaltime { get { 
            // xingshitime must hold a whole number: "3600" is passed as 3600 to
            // CommonClass.FormatesecTime, while "36.5", "" or null fail int.TryParse and yield an
            // empty string.
            int sec=0;
            return int.TryParse(xingshitime,out sec) ? CommonClass.FormatesecTime(sec) : string.Empty;
        
        } }
        /// <summary>
        /// 总平均油耗
        /// </summary>
        public string average { get { 
           // penyou is parsed as a double and multiplied by 7, so "1.5" becomes "10.5"; parsing
           // and ToString follow the current culture, and unparsable text gives an empty string.
           double pen=0;
           return double.TryParse(penyou,out pen) ? (7*pen).ToString() : string.Empty;
        } }
    }
}
