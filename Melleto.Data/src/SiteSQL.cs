/*
 * Holds the process-wide SQLite connection string that each AuthorData copies when it is
 * constructed.
 */
using System.Data.SQLite;

namespace Melleto.Data
{
    public static class SiteSQL
    {
        private static string _Conn;
        public static string Conn
        {
            get { return _Conn; }
            set { _Conn = value; }
        }
    }
}
