/*
 * A plain data record for one command-history row, filled by JSON deserialization in
 * ScanListViewModel and wrapped for display by ScanViewModel.
 */
namespace NorviTix.Models
{
    public class Scan
    {
        public Scan()
        {

        }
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
