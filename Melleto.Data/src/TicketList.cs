/*
 * Typed list of TicketItem objects that also saves and loads the items' captions as one
 * comma-separated string. Serialize joins the non-empty captions after trimming them. Deserialize
 * splits such a string, trims each part, drops empty parts and duplicates, and appends one new
 * TicketItem per remaining caption. Contains matches items by Caption rather than by reference.
 */
using System.Collections.Specialized;

namespace Melleto.Data
{
	/// <summary>
	/// 表征类列表类
	/// </summary>
	public class TicketList : System.Collections.CollectionBase
	{		
		/// <summary>
		///  表征类项值访问器
		/// </summary>
		public TicketItem this[int index]
		{
			get { return (TicketItem)List[index]; }
			set { List[index] = value; }
		}
		/// <summary>
		/// 添加项（值）
		/// </summary>
		public int Add(TicketItem value)
		{
			return List.Add(value);
		}

		/// <summary>
		/// 判断该列表中是否存在指定项(目录项)
		/// </summary>
		/// <param name="value">项</param>
		/// <returns>布尔值</returns>
		public bool Contains(TicketItem value)
		{
            bool retVal = false;
            foreach (TicketItem tIm in List)
            {
                // string.Equals is ordinal and case-sensitive, so "Tag" and "tag" differ; a null
                // value, or a stored item with a null Caption, makes this throw.
                if (tIm.Caption.Equals(value.Caption))
                {
                    retVal = true;
                    break;
                }
            }
            return retVal;
		}

        /// <summary>
        /// 序列化列表
        /// </summary>
        /// <returns></returns>
        public string Serialize()
        {
            string retVal = string.Empty, tSeparator = string.Empty;
            foreach (TicketItem tIm in List)
            {
                //判断是否是空白节点或空串
                if (!string.IsNullOrEmpty(tIm.Caption))
                {
                    // Only the ends are trimmed and duplicates are kept; a caption containing ','
                    // would come back as several captions from Deserialize.
                    retVal += tSeparator + tIm.Caption.Trim();
                    tSeparator = ",";
                }
            }
            return retVal;
        }

        /// <summary>
        /// 从可序列化的字符串中加载
        /// </summary>
        /// <param name="strVal"></param>
        public void Deserialize(string strVal)
        {
            // Null or empty input adds nothing; existing items are kept, and new ones are appended
            // without checking them against Contains.
            if (!string.IsNullOrEmpty(strVal))
            {
                // Used as an ordered set: its keys compare case-insensitively by default and keep
                // the first spelling, so " a, b,,A" yields the captions "a" and "b".
                NameValueCollection tTinter = new NameValueCollection();
                //分割至数组
                string[] tTArr = strVal.Split(',');
                string tSItem;
                foreach (string tTItem in tTArr)
                {
                    //去除两端空格
                    tSItem = string.IsNullOrEmpty(tTItem) ? string.Empty : tTItem.Trim();
                    if (!string.IsNullOrEmpty(tSItem))
                    {
                        //写入键集
                        tTinter[tSItem] = tSItem;
                    }
                }

                TicketItem tIm;
                // AllKeys gives the unique captions in the order they first appeared.
                tTArr = tTinter.AllKeys;
                foreach (string tVal in tTArr)
                {
                    tIm = new TicketItem();
                    tIm.Caption = tVal;
                    Add(tIm);
                }
            }
        }
	}
}
