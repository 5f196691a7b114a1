/*
 * Data shapes for a scheduling grid, grouped by YearDate: each group holds a list of device rows,
 * and each row carries a device number, name, crop mob, rhythm and five start-date slots, all as
 * strings.
 */
using System.Collections.Generic;
using System.Web;

namespace VueWebApi.Models
{
    public class AdvancedSchedulingDevice
    {
        public string YearDate { get; set; }
        /// <summary>
        /// Not created here, so it stays null until a caller assigns a list.
        /// </summary>
        public List<AdvancedSchedulingDeviceCont> children { get; set; }
    }
    public class AdvancedSchedulingDeviceCont
    {
        public string AdvaDevicNumber { get; set; }
        public string AdvaDevicName { get; set; }
        public string AdvaDevicCropMob { get; set; }
        public string AdvaDevicRhythm { get; set; }
        /// <summary>
        /// The five start slots are independent strings; no date format is enforced on them.
        /// </summary>
        public string OneStartDate { get; set; }
        public string TwoStartDate { get; set; }
        public string ThreeStartDate { get; set; }
        public string FourStartDate { get; set; }
        public string FiveStartDate { get; set; }


    }
}
