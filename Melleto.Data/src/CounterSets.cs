/*
 * Carries seven visitor statistics values, one string per category. Month, Week and Hour are
 * strings too, so the class does no parsing or range checking; each property simply returns what
 * was last assigned, or null on a new instance.
 */
namespace Melleto.Data
{
    /// <summary>
    /// 类：CounterSets
    /// </summary>
    public class CounterSets
    {
        private string _OS;
        private string _Browser;
        private string _Bot;
        private string _Month;
        private string _Refer;
        private string _Week;
        private string _Hour;

        public string OS { get { return _OS; } set { _OS = value; } }	//操作系统

        public string Browser { get { return _Browser; } set { _Browser = value; } }	//浏览器类型

        public string Bot { get { return _Bot; } set { _Bot = value; } }  //爬虫类型

        public string Month { get { return _Month; } set { _Month = value; } } //月

        public string Refer { get { return _Refer; } set { _Refer = value; } } //来源

        public string Week { get { return _Week; } set { _Week = value; } }   //周

        public string Hour { get { return _Hour; } set { _Hour = value; } }   //小时

    }
}
