/*
 * Keeps FolderItem objects in a typed list built on CollectionBase. Lookups walk the list from the
 * start: Contains checks for a clash on ID or Locale, and Select finds a folder by ID.
 */
using System.Collections;

namespace Melleto.Data
{
    /// <summary>
    /// 类:FolderList
    /// </summary>
    public class FolderList : CollectionBase
    {
        /// <summary>
        /// 索引方法
        /// </summary>
        public FolderItem this[int index]
        {
            get { return ((FolderItem)(base.List[index])); }
            set { base.List[index] = value; }
        }

        public int Add(FolderItem value)
        {
            // Returns the index at which the item was stored.
            return (base.List.Add(value));
        }

        /// <summary>
        /// 判断编号或名称是否已存在
        /// </summary>
        /// <returns></returns>
        public bool Contains(FolderItem value)
        {
            bool boolState = false;
            foreach (FolderItem iFolder in List)
            {
                // A match on either key counts, so a folder with a new ID but an existing Locale
                // still returns true; Locale is compared with == and is therefore case-sensitive.
                if (iFolder.ID == value.ID || iFolder.Locale == value.Locale)
                {
                    boolState = true;
                    break;
                }
            }
            return boolState;
        }

        /// <summary>
        /// 获取指定文件夹
        /// </summary>
        /// <param name="intFoID"></param>
        /// <returns></returns>
        public FolderItem Select(int intFoID)
        {
            // When no ID matches, a new item with ID 0 is returned instead of null, so callers
            // test ID rather than null; on a match, the returned object is the instance held in
            // the list itself.
            FolderItem MyFolder = new FolderItem();
            MyFolder.ID = 0;
            foreach (FolderItem iFolder in List)
            {
                if (iFolder.ID == intFoID)
                {
                    MyFolder = iFolder;
                    break;
                }
            }
            return MyFolder;
        }
    }
}
