using System.Collections.Generic;
using System.Web;

namespace VueWebApi.DDKanBanModel
{
    /// <summary>
    /// One order row for the board's top-left view, with its station rows in children. Every value
    /// is text, quantities included, so any number format comes from whoever fills the object.
    /// </summary>
    public class ShopTopLeft
    {
        /// <summary>
        /// 销售订单
        /// </summary>
        public string saleordercode
        {
            get;
            set;
        }
        /// <summary>
        /// 工单
        /// </summary>
        public string workcode
        {
            get;
            set;
        }
        /// <summary>
        /// 料号
        /// </summary>
        public string partnumber
        {
            get;
            set;
        }
        /// <summary>
        /// 料名称
        /// </summary>
        public string partname
        {
            get;
            set;
        }
        /// <summary>
        /// 料规格
        /// </summary>
        public string partspec
        {
            get;
            set;
        }
        /// <summary>
        /// 单位
        /// </summary>
        public string uom
        {
            get;
            set;
        }
        /// <summary>
        /// 生产数量/交期良率
        /// </summary>
        public string qty
        {
            // Holds either a production quantity or a delivery yield. Nothing in the type tells
            // the two apart, so the reader must know which board filled it.
            get;
            set;
        }
        /// <summary>  
        /// 嵌套子类
        /// </summary>  
        public List<TreeTwo> children
        {
            get;
            set;
        }
    }

    /// <summary>
    /// One station row under a ShopTopLeft entry. It has no children of its own, so the tree is
    /// exactly two levels deep.
    /// </summary>
    public class TreeTwo
    {
        /// <summary>
        /// 工序
        /// </summary>
        public string stepseq
        {
            get;
            set;
        }
        /// <summary>
        /// 工站
        /// </summary>
        public string stepcode
        {
            get;
            set;
        }
        /// <summary>
        /// 工站名称
        /// </summary>
        public string stepname
        {
            get;
            set;
        }
        /// <summary>
        /// 站别生产数量
        /// </summary>
        public string planqty
        {
            get;
            set;
        }
        /// <summary>
        /// 良品数量
        /// </summary>
        public string goodqty
        {
            get;
            set;
        }
        /// <summary>
        /// 不良数量
        /// </summary>
        public string ngqty
        {
            get;
            set;
        }
        /// <summary>
        /// 状态 任务 进行 完成
        /// </summary>
        public string status
        {
            get;
            set;
        }
    }
}
