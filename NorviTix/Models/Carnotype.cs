/*
 * Data shape that SelectCarnotypeViewModel deserializes each car number type entry into.
 */
namespace NorviTix.Models
{
    public class Carnotype
    {
        public Carnotype()
        {
        }
        public string car { get; set; }
        public string id { get; set; }
    }
}
