/*
 * A plain data holder for one score record, identified by collectid and tboxid, with collectdate,
 * collectnum and createtime for context. Every property is a string with a public setter and there
 * is a parameterless constructor, so a deserializer can fill it directly. Values stay exactly as
 * received, and any numeric work falls to whoever reads them. Many properties come in families
 * sharing one stem, with the suffixes 100, no and score. Others stand alone: the totals
 * anquanscore, speedscore, huanbaoscore, xiguanscore and ditanscore, and the avgspeed and time
 * values.
 */
namespace NorviTix.Models
{
    public class TboxScore
    {
        public TboxScore() { }
        public string collectid { get; set; }
        public string tboxid { get; set; }
        public string collectdate { get; set; }
        public string collectnum { get; set; }
        public string jishache100 { get; set; }
        public string jishacheno { get; set; }
        public string jishachescore { get; set; }
        public string jijiayou100 { get; set; }
        public string jijiayouno { get; set; }
        public string jijiayouscore { get; set; }
        public string pinfanbiandao100 { get; set; }
        public string pinfanbiandaono { get; set; }
        public string pinfanbiandaoscore { get; set; }
        public string wandaojiasu100 { get; set; }
        public string wandaojiasuno { get; set; }
        public string wandaojiasuscore { get; set; }
        public string anquanscore { get; set; }
        public string speedscore { get; set; }
        public string huanbaoscore { get; set; }
        public string xiguanscore { get; set; }
        public string ditanscore { get; set; }
        /// <summary>
        /// Together with lichengno and lichengscore this forms one of the stem groups; no unit
        /// conversion happens here.
        /// </summary>
        public string licheng { get; set; }//里程km
        public string lichengno { get; set; }
        public string lichengscore { get; set; }
        public string penyou { get; set; }//喷油
        public string penyouno { get; set; }
        public string penyouscore { get; set; }
        public string rechetime { get; set; }
        public string reche100 { get; set; }
        public string recheno { get; set; }
        public string rechescore { get; set; }
        public string youhao100 { get; set; }
        public string youhao100no { get; set; }
        public string youhao100score { get; set; }
        public string avgspeed { get; set; }
        public string xingshitime { get; set; }
        public string createtime { get; set; }

        /// <summary>
        /// The daisu group pairs a time value with the usual 100, no and score fields.
        /// </summary>
        public string daisutime { get; set; }
        public string daisu100 { get; set; }
        public string daisuno { get; set; }
        public string daisuscore { get; set; }

        /// <summary>
        /// These two pairs carry only the 100 variant and a bare value, without the no and score
        /// fields.
        /// </summary>
        public string lanluxs100 { get; set; }
        public string lanluxs { get; set; }
        public string chaosu100 { get; set; }
        public string chaosu { get; set; }
    }
}
