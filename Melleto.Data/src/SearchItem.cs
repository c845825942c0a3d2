/*
 * Holds one search record: the keyword, two SQL strings, a results string and count, a folders
 * string, a date limit with its flag, a full-text flag and a publish time. It only stores values;
 * nothing here builds or runs the SQL held in ExecSQL and FiltSQL.
 */
using System;

namespace Melleto.Data
{
    /// <summary>
    /// 类：SearchItem
    /// </summary>
    public class SearchItem
    {
        private int _ID;
        private string _Keyword;
        private string _ExecSQL;
        private string _FiltSQL;
        private string _Results;
        private int _Numbers;
        private string _Folders;
        /// <summary>
        /// Dteline and Dtewith are set separately and nothing here links them, so Dteline keeps its
        /// value even when Dtewith is false.
        /// </summary>
        private int _Dteline;
        private bool _Dtewith;
        private bool _Fulltxt;
        private DateTime _Publish;

        public int ID { get { return _ID; } set { _ID = value; } }                      // 序号
        public string Keyword { get { return _Keyword; } set { _Keyword = value; } }    // 关键字
        public string ExecSQL { get { return _ExecSQL; } set { _ExecSQL = value; } }    // 执行的SQL
        public string FiltSQL { get { return _FiltSQL; } set { _FiltSQL = value; } }    // 过滤的SQL
        public string Results { get { return _Results; } set { _Results = value; } }    // 结果
        public int Numbers { get { return _Numbers; } set { _Numbers = value; } }       // 文章数	
        public string Folders { get { return _Folders; } set { _Folders = value; } }    // 文件夹	
        public int Dteline { get { return _Dteline; } set { _Dteline = value; } }       // 期限	
        public bool Dtewith { get { return _Dtewith; } set { _Dtewith = value; } }      // 有期限	
        public bool Fulltxt { get { return _Fulltxt; } set { _Fulltxt = value; } }      // 全文检索

        /// <summary>
        /// Publish is DateTime.MinValue until it is assigned.
        /// </summary>
        public DateTime Publish { get { return _Publish; } set { _Publish = value; } }


    }
}
