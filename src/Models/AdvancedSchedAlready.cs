/*
 * Plain record of one equipment allocation: equipment code, start and end time, status, allocated
 * quantity and part name, all held as strings with no parsing or checks.
 */
using System.Web;

namespace VueWebApi.Models
{
    public class AdvancedSchedAlready
    {
        public string eqp_code { get; set; }
        public string time_start { get; set; }
        public string time_end { get; set; }
        public string status { get; set; }
        public string alloc_qty { get; set; }
        public string part_name { get; set; }
    }
}
