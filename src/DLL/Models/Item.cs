/*
 * Pairs a SQL string with its parameter object, with both types left open so any parameter shape
 * can be carried.
 */
namespace VueWebApi.DLL.Models
{
    /// <summary>
    /// 事务中的一条语句:str为SQL,parm为其参数(DapperHelper.DoTransaction按这两个名字读取)
    /// </summary>
    public class Item<T1, T2>
    {
        public T1 str { get; set; }
        public T2 parm { get; set; }

        public Item(T1 str, T2 parm)
        {
            this.str = str;
            this.parm = parm;
        }
    }
}
