/*
 * Holds site-wide settings: text fields, three flags, a publish time, mail and upload values,
 * content counters, page sizes and a date format string. Every value is a private field behind a
 * plain getter and setter with no checks. A new instance starts with null strings, false flags,
 * zero numbers and DateTime.MinValue.
 */
using System;

namespace Melleto.Data
{
    /// <summary>
    /// 类：优化配置
    /// </summary>
    public class SchemeItem
    {
        private string _Caption;
        private string _Explain;
        private string _Keyword;
        private string _Contact;
        private string _MiBeian;
        /// <summary>
        /// Closure, Entrant and Antirub are plain flags with no logic here, and each one starts
        /// false.
        /// </summary>
        private bool _Closure;
        private bool _Entrant;
        private bool _Antirub;
        private string _Themes;
        private string _Locale;
        private string _Filter;
        /// <summary>
        /// Publish stays DateTime.MinValue until it is set.
        /// </summary>
        private DateTime _Publish;
        private string _SevMail;
        private string _ExtFile;
        /// <summary>
        /// LimFile is a bare int; this class fixes no unit for it and accepts zero or negative
        /// values.
        /// </summary>
        private int _LimFile;
        /// <summary>
        /// These counters are only stored; nothing here recounts them, so they stay at whatever the
        /// caller last assigned.
        /// </summary>
        private int _NumPost;
        private int _NumComm;
        private int _NumView;
        private int _NumLabs;
        private int _NumFile;
        /// <summary>
        /// The page-size values are bytes, so they range from 0 to 255. Converting a larger int
        /// needs a cast, and an unchecked cast wraps around: (byte)300 gives 44. A value of 0 is
        /// also accepted.
        /// </summary>
        private byte _ArticlePG;
        private byte _CommentPG;
        private byte _FeedrssPG;
        private byte _RecentsPG;
        private byte _RecommsPG;
        private byte _RemarksPG;
        /// <summary>
        /// FormatsDT is kept as a plain string; this class does not check that it is a valid date
        /// format.
        /// </summary>
        private string _FormatsDT;

        #region "======= 属性 ======="
        /// <summary>
        /// 用途说明：网站名称
        /// </summary>
        public string Caption { get { return _Caption; } set { _Caption = value; } }
        /// <summary>
        /// 用途说明：网站说明
        /// </summary>
        public string Explain { get { return _Explain; } set { _Explain = value; } }
        /// <summary>
        /// 用途说明：网站关键字
        /// </summary>
        public string Keyword { get { return _Keyword; } set { _Keyword = value; } }
        /// <summary>
        /// 用途说明：联系方式
        /// </summary>
        public string Contact { get { return _Contact; } set { _Contact = value; } }
        /// <summary>
        /// 用途说明：ICP备案
        /// </summary>
        public string MiBeian { get { return _MiBeian; } set { _MiBeian = value; } }

        public bool Closure { get { return _Closure; } set { _Closure = value; } }

        public bool Entrant { get { return _Entrant; } set { _Entrant = value; } }

        public bool Antirub { get { return _Antirub; } set { _Antirub = value; } }
        /// <summary>
        /// 用途说明：网站外观
        /// </summary>
        public string Themes { get { return _Themes; } set { _Themes = value; } }
        /// <summary>
        /// 用途说明：默认文件夹
        /// </summary>
        public string Locale { get { return _Locale; } set { _Locale = value; } }
        /// <summary>
        /// 用途说明：过来拒绝词
        /// </summary>
        public string Filter
        {
            get { return _Filter; }
            set { _Filter = value; }
        }
        /// <summary>
        /// 用途说明：发布时间
        /// </summary>
        public DateTime Publish { get { return _Publish; } set { _Publish = value; } }

        /// <summary>
        /// 用途说明：发送邮件
        /// </summary>
        public string SevMail
        {
            get { return _SevMail; }
            set { _SevMail = value; }
        }
        /// <summary>
        /// 用途说明：扩展名称
        /// </summary>
        public string ExtFile
        {
            get { return _ExtFile; }
            set { _ExtFile = value; }
        }
        /// <summary>
        /// 用途说明：文件大小
        /// </summary>
        public int LimFile
        {
            get { return _LimFile; }
            set { _LimFile = value; }
        }
        /// <summary>
        /// 文章数量
        /// </summary>
        public int NumPost
        {
            get { return _NumPost; }
            set { _NumPost = value; }
        }
        /// <summary>
        /// 评论数量
        /// </summary>
        public int NumComm
        {
            get { return _NumComm; }
            set { _NumComm = value; }
        }
        /// <summary>
        /// 浏览数量
        /// </summary>
        public int NumView
        {
            get { return _NumView; }
            set { _NumView = value; }
        }
        /// <summary>
        /// 标签数量
        /// </summary>
        public int NumLabs
        {
            get { return _NumLabs; }
            set { _NumLabs = value; }
        }
        /// <summary>
        /// 附件数量
        /// </summary>
        public int NumFile
        {
            get { return _NumFile; }
            set { _NumFile = value; }
        }
        /// <summary>
        /// 文章分页
        /// </summary>
        public byte ArticlePG
        {
            get { return _ArticlePG; }
            set { _ArticlePG = value; }
        }
        /// <summary>
        /// 评论分页
        /// </summary>
        public byte CommentPG
        {
            get { return _CommentPG; }
            set { _CommentPG = value; }
        }
        /// <summary>
        /// 摘要分页
        /// </summary>
        public byte FeedrssPG
        {
            get { return _FeedrssPG; }
            set { _FeedrssPG = value; }
        }
        /// <summary>
        /// 最新分页
        /// </summary>
        public byte RecentsPG
        {
            get { return _RecentsPG; }
            set { _RecentsPG = value; }
        }
        /// <summary>
        /// 推荐分页
        /// </summary>
        public byte RecommsPG
        {
            get { return _RecommsPG; }
            set { _RecommsPG = value; }
        }
        /// <summary>
        /// 批注分页
        /// </summary>
        public byte RemarksPG
        {
            get { return _RemarksPG; }
            set { _RemarksPG = value; }
        }
        /// <summary>
        /// 日期格式
        /// </summary>
        public string FormatsDT
        {
            get { return _FormatsDT; }
            set { _FormatsDT = value; }
        }

        #endregion
    }



}
