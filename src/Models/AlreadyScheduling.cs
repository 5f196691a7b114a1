/*
 * String-only record of a device number, start and end date and quantity, with no validation.
 */
using System.Web;


namespace VueWebApi.Models
{
    public  class AlreadyScheduling
    {
        public string AlreDevicNumber { get; set; }
        public string AlreStartDate { get; set; }
        public string AlreEndDate { get; set; }
        public string AlreQty { get; set; }
    }
}
