/*
 * Returns, unchanged, the DataTable that UserDataDAL.UserData produces.
 */
using System.Data;
using System.Net.Http;
using System.Web.Http;
using VueWebApi.DLL.DAL;
using VueWebApi.Tools;

namespace VueWebApi.DLL.BLL
{
    public class UserDataBLL
    {
        public static DataTable UserData()
        {
            return UserDataDAL.UserData();
        }
    }
}
