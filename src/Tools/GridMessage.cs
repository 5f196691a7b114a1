/*
 * Wraps one DataTable of print data under the name recordset.
 */
using System.Data;

namespace VueWebApi.Tools
{
    /// <summary>
    /// 打印单据数据
    /// </summary>
    public class GridMessage
    {
        public DataTable recordset { get; set; }
    }
}
