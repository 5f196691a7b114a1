/*
 * Placed at most once on a controller class to give it a group name and a usage text, which are
 * fixed when the attribute is constructed.
 */
using System;

namespace VueWebApi
{
    /// <summary>
    /// 控制器分组:接口文档按分组名展示,useFor说明用途
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ControllerGroupAttribute : Attribute
    {
        public string GroupName { get; private set; }
        public string Useage { get; private set; }

        public ControllerGroupAttribute(string groupName, string useage)
        {
            GroupName = groupName;
            Useage = useage;
        }
    }
}
