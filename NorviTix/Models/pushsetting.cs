/*
 * Holds the four push settings read from server JSON as strings; the view model treats "1" as on.
 */
using Newtonsoft.Json;

namespace NorviTix.Models
{
    public class pushsetting 
    {
        public pushsetting()
        {         
        }
      
        public string bufangflag { get; set; }
        public string habitflag { get; set; }
        public string chekuangflag { get; set; }
        public string pinganflag { get; set; }

    }
}
