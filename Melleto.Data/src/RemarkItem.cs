/*
 * Holds one comment as a plain data object: each property reads and writes its own backing field
 * with no checks or conversions, so a value is returned exactly as it was set. Nothing is
 * initialised, so the strings start as null, the flags as false, the numbers as 0 and Publish as
 * DateTime.MinValue until a caller fills them in.
 */
using System;

namespace Melleto.Data
{
	/// <summary>
	/// 评论类
	/// </summary>
	public class RemarkItem
	{
        private int _ID;
        private int _Author;
		/// <summary>
		/// Holds a reference to the RecordItem object the comment belongs to, whereas ID and Author
		/// are plain integers.
		/// </summary>
		private RecordItem _Parent;
        private bool _Nature;
        private bool _Shield;
		private string _UserName;
		private string _UserMail;
		private string _UserSite;
		/// <summary>
		/// Stored as given; nothing in this class compares it with any expected value.
		/// </summary>
		private string _Validate;
		private string _Content;
		private DateTime _Publish;
        /// <summary>
        /// Kept as a string, so no address format is checked here.
        /// </summary>
        private string _Address;

        /// <summary>
        /// 记录编号
        /// </summary>
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        /// <summary>
        /// 作者编号
        /// </summary>
        public int Author
        {
            get { return _Author; }
            set { _Author = value; }
        }		

		/// <summary>
		/// 文章/页面类
		/// </summary>
		public RecordItem Parent
        {
			get { return _Parent; }
			set { _Parent = value; }
		}
		
		/// <summary>
		/// 评论性质
		/// </summary>
		public bool Nature
        {
			get { return _Nature; }
			set { _Nature = value; }
		}

        /// <summary>
        /// 是否被屏蔽
        /// </summary>
        public bool Shield
        {
            get { return _Shield; }
            set { _Shield = value; }
        }

		/// <summary>
		/// 评论用户名
		/// </summary>
		public string UserName
        {
			get { return _UserName; }
			set { _UserName = value; }
		}

		/// <summary>
		/// 评论邮件地址
		/// </summary>
		public string UserMail
        {
			get { return _UserMail; }
			set { _UserMail = value; }
		}
		/// <summary>
		/// 评论人网站
		/// </summary>
		public string UserSite
        {
			get { return _UserSite; }		
			set { _UserSite = value; }
		}

		/// <summary>
		/// 验证码
		/// </summary>
		public string Validate
        {
			get { return _Validate; }	
			set { _Validate = value; }
		}

		/// <summary>
		/// 评论内容
		/// </summary>
		public string Content
        {
			get { return _Content; }	
			set { _Content = value; }
		}

		/// <summary>
		/// 评论时间
		/// </summary>
		public DateTime Publish
        {
			get { return _Publish; }	
			set { _Publish = value; }
		}

        /// <summary>
        /// 评论IP地址
        /// </summary>
        public string Address
        {
            get { return _Address; }
            set { _Address = value; }
        }
	}
}
