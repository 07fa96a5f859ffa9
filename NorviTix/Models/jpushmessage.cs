/*
 * A push-message record as returned by the push API. Setting messagetype also fills
 * messagetypedetail with a Chinese label for the codes "1", "2" and "3".
 */
using System;
namespace NorviTix.Models
{
    public class jpushmessage
    {
        public jpushmessage() { }
        public string pushid { get; set; }
        public string userid { get; set; }
        public string tboxid { get; set; }
        public string registrationid { get; set; }
        public string messageid { get; set; }

        //规则引擎编号 1-布防报警 2-驾驶习惯 3-异常报警
        private string _messagetype;
        public string messagetype
        {
            get { return _messagetype; }
            set
            {
                // Any other code, including null, leaves messagetypedetail as it was rather than
                // clearing it. If JSON also carries messagetypedetail after messagetype, that
                // later value overwrites the mapped label.
                if (value == "1")
                {
                    this.messagetypedetail = "布防报警";
                }
                else if (value == "2")
                {
                    this.messagetypedetail = "驾驶习惯";
                }
                else if (value == "3")
                {
                    this.messagetypedetail = "异常报警";
                }
                _messagetype = value;
            }
        }
        public string messagetypedetail { get; set; }
        public string pushmessage { get; set; }
        public string pushtype { get; set; }
        public string responsecode { get; set; }
        public string readstatus { get; set; }
        public DateTime createtime { get; set; }
    }
}
