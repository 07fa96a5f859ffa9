/*
 * Holds a server reply envelope: untyped rows, Data and result payloads, plus a total count, an
 * error code and a reason.
 */
using System;

namespace NorviTix.Models
{
    public class FormatRows
    {

        public FormatRows() { }


        public Object rows { get; set; }
        public Object Data { get; set; }
        public int total { get; set; }
        public string error_code { get; set; }
        public string reason { get; set; }
        public Object result { get; set; }

    }
}
