/*
 * Holds one folder: its ID, Locale string, caption, post count and sort position. FolderList uses
 * ID and Locale as keys, and a FolderItem with ID 0 stands for "not found".
 */
namespace Melleto.Data
{
    /// <summary>
    /// 类：FolderItem
    /// </summary>
    public class FolderItem
    {
        private int _ID;
        private string _Locale;
        private string _Caption;
        private int _NumPost;
        private int _Sorting;

        public int ID { get { return _ID; } set { _ID = value; } }              // 编号
        public string Locale { get { return _Locale; } set { _Locale = value; } }   // 本地标识,Click
        public string Caption { get { return _Caption; } set { _Caption = value; } }    // 文件夹名
        public int NumPost { get { return _NumPost; } set { _NumPost = value; } }       // 文章数
        public int Sorting { get { return _Sorting; } set { _Sorting = value; } }       // 排序顺序
    }
}
