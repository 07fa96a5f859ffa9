/*
 * Turns one Scan record into display values. It copies the fields and cuts createtime down to
 * minutes. When receivecontrol is "1", it derives a score and advice text from the number of
 * comma-separated fault codes; any other value gives a placeholder score and a scan-failed
 * message.
 */
using System;
using System.Linq;
using NorviTix.Models;
using XLabs.Forms.Mvvm;

namespace NorviTix.ViewModels
{
    public class ScanViewModel:ViewModel
    {
        public ScanViewModel(Scan item) 
        {
            this.controlid =  item.controlid;
            this.tboxid =  item.tboxid;
            if(!string.IsNullOrEmpty(item.createtime))
            {
                // For text in the form yyyy-MM-ddTHH:mm:ss, the "T" becomes a space and the first
                // 16 characters keep the date and time down to minutes. Shorter text makes
                // Substring throw.
                this.createtime = item.createtime.Replace("T", " ").Substring(0,16);
            }
            
            this.receivecontrol = item.receivecontrol;
            this.obdtype =  item.obdtype;
            this.errornum =  item.errornum;
            this.errorcodeindex =  item.errorcodeindex;
            if(item.receivecontrol == "1")
            {
                // An empty or null code list means no faults, so the score is a full 100.
                if (string.IsNullOrEmpty(item.errorcodeindex))
                {
                    score = "100分";
                    detail = "目前车况良好，建议每周检查一次";
                }
                else
                {
                    // Every comma starts a new element, so a trailing comma also counts: "A,B,"
                    // gives a count of 3.
                    var errorcodes = item.errorcodeindex.Split(',');
                    int count = errorcodes.Count();
                    int points = 0;
                    if (count == 0)
                    {
                        points = 100;
                        detail = "目前车况良好，建议每周检查一次";
                    }
                    else if (count > 0 && count <= 3)
                    {
                        // One to three codes: 95 minus 10 per code, so 2 codes give 75 and 3 give
                        // 65.
                        points = 95 - (10 * count);
                        detail = "有风险，检查到" + count + "个故障码，建议咨询维修服务机构";
                    }
                    else if (count > 3 && count <= 6)
                    {
                        // Four to six codes: 100 minus 10 per code, so 4 give 60 and 6 give 40.
                        points = 100 - (10 * count);
                        detail = "存在较大风险，检查到" + count + "个故障码，请及时到维护后再使用";
                    }
                    else
                    {
                        // Seven or more codes: 7 give 30 and 9 give 10. Ten or more would reach
                        // zero or below, so the score is held at 10.
                        if ((100 - (10 * count)) <= 0)
                        {
                            points = 10;
                        }
                        else
                        {
                            points = 100 - (10 * count);
                        }
                        detail = "存在重大风险，检查到" + count + "个故障码，请及时到维护后再使用";
                    }
                    score = points + "分";
                }
            }
            else
            {
                // Any receivecontrol other than "1", including null, is shown as a failed scan
                // with no score.
                score = "--分";
                detail = "扫描失败";
            }
            ROWSTAT =  item.ROWSTAT;
        }
        public string score { get; set; }
        public string detail { get; set; }
        public string controlid { get; set; }
        public string tboxid { get; set; }
        public string createtime { get; set; }
        public string receivecontrol { get; set; }
        public string obdtype { get; set; }
        public string errornum { get; set; }

        public string errorcodeindex { get; set; }
        public string ROWSTAT { get; set; }
    }
}
