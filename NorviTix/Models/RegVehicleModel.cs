/*
 * Plain data holders with settable properties and no behaviour. user_info gathers account,
 * department, role, company and vehicle-binding fields, and RegVehicleModel carries one brand,
 * series and style selection with the extra ids that the registration request sends.
 */
using System;

namespace NorviTix.Models
{
    public class user_info
    {
        public user_info()
        {
        }


        /// <summary>
        /// USER_ID and userid are separate properties, so setting one leaves the other unchanged.
        /// </summary>
        public int USER_ID { get; set; }

        public string USER_NAME { get; set; }

        public string USER_NAME_EN { get; set; }

        public string USER_PWD { get; set; }

        public int? DEPT_ID { get; set; }

        public string DEPT_NAME { get; set; }

        public int? ROLE_ID { get; set; }

        public string ROLE_NAME { get; set; }

        /// <summary>
        /// This is not nullable, so an unset value stays DateTime.MinValue.
        /// </summary>
        public DateTime CREATE_DATE { get; set; }

        public string USER_EMAIL { get; set; }

        public int? companyid { get; set; }

        public string companyname { get; set; }

        public string registrationid { get; set; }

        public string qicheid { get; set; }

        public string tboxid { get; set; }

        public string tboxtype { get; set; }
        
        public string chepaino { get; set; }

        public string vin { get; set; }

        public string mcuid { get; set; }

        public string imei { get; set; }

        public string carbrandid { get; set; }

        public string carseriesid { get; set; }

        public string carstyleid { get; set; }

        public string secretflag { get; set; }

        public string mobil { get; set; }

        public int userid { get; set; }
    }

    //车辆品牌、车系、款式
    public class RegVehicleModel
    {
        public RegVehicleModel()
        {
        }

        /// <summary>
        /// Rows of the brand, series and style lists are deserialized into this type, so property
        /// names must match the reply's keys.
        /// </summary>
        public string brandid { get; set; }

        public string brandname { get; set; }

        /// <summary>
        /// At level 1 this is the group title and the exact-match search key.
        /// </summary>
        public string brandnav { get; set; }

        public string seriesid { get; set; }

        public string seriesname { get; set; }

        public string seriesnav { get; set; }

        public string styleid { get; set; }

        public string stylename { get; set; }

        /// <summary>
        /// RegCarinfoViewModel sends "0" when qicheid or tboxid is null.
        /// </summary>
        public string qicheid { get; set; }

        public string tboxid { get; set; }

        public string chepaino { get; set; }
    }
}
