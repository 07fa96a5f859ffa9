/*
 * Data shapes for violation results. Violations describes one query and carries an untyped lists
 * payload, and Violation holds a single record that ViolationViewModel copies field by field.
 */
namespace NorviTix.Models
{
    public class Violations
    {
        public Violations()
        {
        }

        public string province { get; set; }
        public string city { get; set; }
        public string hphm { get; set; }
        public string hpzl { get; set; }
        /// <summary>
        /// Typed as object, like Province.citys, so its records have no fixed structure here and
        /// must be converted before they are read.
        /// </summary>
        public object lists { get; set; }
        public string surplus { get; set; }
    }
    public class Violation
    {
        public Violation() {
        }

        public string date { get; set; }
        public string area { get; set; }
        public string act { get; set; }
        public string code { get; set; }
        public string fen { get; set; }
        public string money { get; set; }
        public string handled { get; set; }
        public string longitude { get; set; }
        public string latitude { get; set; }

        /// <summary>
        /// These two fields are copied into ViolationViewModel along with the others.
        /// </summary>
        public string PayNo { get; set; }
        public string CollectOrgan { get; set; }
    }
}
