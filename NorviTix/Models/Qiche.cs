/*
 * Plain data holder for one vehicle in which every member is a string property with a public
 * setter. Numbers, coordinates and times are kept as text and are never parsed or checked here.
 * Whoever reads values such as currentspeed or createtime must convert them and deal with empty or
 * malformed text.
 */
namespace NorviTix.Models
{
    //汽车信息
    public class Qiche
    {
        public Qiche()
        {
        }

        public string qicheid { get; set; }
        public string tboxid { get; set; }
        public string vin { get; set; }
        public string chepaino { get; set; }
        public string brandid { get; set; }
        public string brandname { get; set; }
        public string seriesid { get; set; }
        public string seriesname { get; set; }
        public string styleid { get; set; }
        public string stylename { get; set; }
        public string sijiid { get; set; }
        public string sijiname { get; set; }
        public string initavgpenyou { get; set; }
        public string baoxianlimit { get; set; }
        public string xingshizhenglimit { get; set; }
        public string currentlocationx { get; set; }
        public string currentlocationy { get; set; }
        public string currentspeed { get; set; }
        public string currentdirect { get; set; }
        public string createtime { get; set; }
        public string ownercompanyid { get; set; }
        public string ownercompanyname { get; set; }
        public string lastactiontime { get; set; }
    }
}
