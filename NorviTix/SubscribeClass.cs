/*
 * Declares an empty class with only a parameterless constructor.
 */
using System.Net.Http;
using Xamarin.Forms;

namespace NorviTix
{
    public class SubscribeClass
    {
        public SubscribeClass()
        {
        }

       
    }
}
