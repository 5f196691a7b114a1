/*
 * Loads every row and column of the TUser table into a DataTable through DBHelper.GetTable, with
 * no filtering.
 */
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using VueWebApi.Tools;

namespace VueWebApi.DLL.DAL
{
    public class UserDataDAL
    {
        public static DataTable UserData()
        {
            string sqlstr = "select *  from [dbo].[TUser]";
            DataTable datadt = DBHelper.GetTable(sqlstr);
            return datadt;
        }

      
    }
}
