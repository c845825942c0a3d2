/*
 * Keeps RemarkItem objects in a typed CollectionBase list and also carries a Number value and a
 * Parent record. Add does not change Number, so Number can differ from the list's Count unless the
 * caller keeps them in step.
 */
using System.Collections;

namespace Melleto.Data
{
    /// <summary>
    /// 类:RemarkList
    /// </summary>
    public class RemarkList : CollectionBase
    {
        
        /// <summary>
        /// 索引方法
        /// </summary>
        public RemarkItem this[int index]
        {
            get { return ((RemarkItem)(base.List[index])); } set { base.List[index] = value; }
        }
        

        public int Add(RemarkItem value)
        {
            return (base.List.Add(value));


        }
        #region "============ 属性 ==================="

        private int _Number;
        /// <summary>
        /// Parent is only stored here; adding items does not set it or check it against them.
        /// </summary>
        private RecordItem _Parent;


        /// <summary>
        /// 定义该记录的总数
        /// </summary>
        public int Number
        {
            get { return _Number; }
            set { _Number = value; }
        }

        /// <summary>
        /// 定义所属主记录
        /// </summary>
        public RecordItem Parent
        {
            get { return _Parent; }
            set { _Parent = value; }
        }
        #endregion
    }
}
