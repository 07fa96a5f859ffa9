namespace NorviTix.Models
{
    //数据库 表字段
    public class autoupdate
    {
        ///appid 安卓， appid1 IOS，appidwindows windows，appidwindows10 windows10,appidh5 andyidh5, appidh5ios ios h5
        public string appid { get; set; }
        /// <summary>
        /// 安卓版本号
        /// </summary>
        public string anroidversion { get; set; }
        /// <summary>
        /// IOS版本号
        /// </summary>
        public string iosversion { get; set; }
        /// <summary>
        /// 安卓升级url
        /// </summary>
        public string androidupdateurl { get; set; }
        /// <summary>
        /// ios升级url
        /// </summary>
        public string iosupdateurl { get; set; }
        /// <summary>
        /// 是否强制更新 1强制，0不强制
        /// </summary>
        public string isforce { get; set; }
        /// <summary>
        /// Like every field here, timestamps are plain text, so callers parse them before comparing
        /// or ordering by time.
        /// </summary>
        public string createtime { get; set; }
        public string updatetime { get; set; }



    }
}
