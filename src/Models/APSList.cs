/*
 * Carries one flat row of eight string values keyed by wo_code, step_id and eqp_id, alongside
 * name, AdvaDevicCropMob, AdvaDevicRhythm, Style and ClassType.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace VueWebApi.Models
{
    /// <summary>
    /// Every member is an auto-implemented string property with no validation, so numeric values
    /// travel as text and must be parsed by the caller, and any member left unset stays null after
    /// construction or binding.
    /// </summary>
    public class APSList
    {
        /// <summary>
        /// wo_code code
        /// </summary>
        public string wo_code
        {
            get;
            set;
        }
        /// <summary>
        /// step_id  
        /// </summary>
        public string step_id
        {
            get;
            set;
        }
        /// <summary>
        /// eqp_id  
        /// </summary>
        public string eqp_id
        {
            get;
            set;
        }
        /// <summary>
        /// name  
        /// </summary>
        public string name
        {
            get;
            set;
        }
        /// <summary>
        /// AdvaDevicCropMob  
        /// </summary>
        public string AdvaDevicCropMob
        {
            get;
            set;
        }
        /// <summary>
        /// AdvaDevicRhythm 
        /// </summary>
        public string AdvaDevicRhythm
        {
            get;
            set;
        }
        /// <summary>
        /// Style  
        /// </summary>
        public string Style
        {
            get;
            set;
        }

        /// <summary>
        /// ClassType  
        /// </summary>
        public string ClassType
        {
            get;
            set;
        }

    }
}
