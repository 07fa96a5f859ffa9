/*
 * Holds one diagnostic fault code and its description, deserialized from the scan result JSON.
 */
namespace NorviTix.Models
{
    // 故障码 故障码对应的含义
    public class Scanresult
    {
        public Scanresult()
        {
        }
        // P1357
        public string code { get; set; }
        // 断油时气缸8失火
        public string codedesc { get; set; }
    }
}
