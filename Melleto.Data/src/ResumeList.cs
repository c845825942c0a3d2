/*
 * Typed list of ResumeItem objects built on CollectionBase, with a separate Number value that the
 * list never updates itself, so Number can differ from Count and must be set by the caller.
 */
namespace Melleto.Data
{
    /// <summary>
    /// 简历列表类
    /// </summary>
    public class ResumeList : System.Collections.CollectionBase
    {
        private int _Number;

        /// <summary>
        /// 符合条件的简历记录数
        /// </summary>
        public int Number
        {
            get { return _Number; }
            set { _Number = value; }
        }

        /// <summary>
        ///  简历值访问器
        /// </summary>
        public ResumeItem this[int index]
        {
            // Casts the stored object back to ResumeItem.
            get { return (ResumeItem)List[index]; }
            set { List[index] = value; }
        }

        /// <summary>
        /// 添加项（值）
        /// </summary>
        public int Add(ResumeItem value)
        {
            // Returns the zero-based index of the new item, as IList.Add does.
            return List.Add(value);
        }
    }
}
