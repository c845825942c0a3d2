/*
 * Holds one link entry as FellowData maps it to a BT_Fellow row. SelectFellow fills only ID,
 * Caption, Explain and Address, so Publish and Sorting keep their defaults on items it returns.
 */
using System;

namespace Melleto.Data
{
    /// <summary>
    /// 类：FellowItem
    /// </summary>
    public class FellowItem
    {
        private int _ID;
        private string _Caption;
        private string _Explain;
        private string _Address;
        private DateTime _Publish;
        private int _Sorting;

        public int ID { get { return _ID; } set { _ID = value; } }			    //编号

        public string Caption { get { return _Caption; } set { _Caption = value; } }	//标题

        public string Explain { get { return _Explain; } set { _Explain = value; } }	//说明

        public string Address { get { return _Address; } set { _Address = value; } }	//网址

        public DateTime Publish { get { return _Publish; } set { _Publish = value; } }    //发布时间

        /// <summary>
        /// FellowData treats 1 as the first position and uses 0 to mean "not found".
        /// </summary>
        public int Sorting { get { return _Sorting; } set { _Sorting = value; } }			//排序编号
    }
}
