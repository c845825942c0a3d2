/*
 * Typed list of RecordItem objects built on CollectionBase, with a separate Number value that the
 * list never updates itself, so Number can differ from Count and must be set by the caller.
 */
namespace Melleto.Data
{
    /// <summary>
    /// 文章列表类
    /// </summary>
    public class RecordList : System.Collections.CollectionBase
    {
        private int _Number;

        /// <summary>
        /// 符合条件的文章记录数
        /// </summary>
        public int Number
        {
            get { return _Number; }
            set { _Number = value; }
        }
        
        /// <summary>
        ///  文章值访问器
        /// </summary>
        public RecordItem this[int index]
        {
            // Casts the stored object back to RecordItem.
            get { return (RecordItem)List[index]; }
            set { List[index] = value; }
        }

        /// <summary>
        /// 添加项（值）
        /// </summary>
        public int Add(RecordItem value)
        {
            // Returns the zero-based index of the new item, as IList.Add does.
            return List.Add(value);
        }	
    }
}
