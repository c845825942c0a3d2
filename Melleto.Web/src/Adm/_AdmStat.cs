using System;
using System.IO;
using System.Text;
using System.Web;
using System.Data.SQLite;
using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web.Adm
{
    /// <summary>
    /// 数据库文件操作: size, backups (App_Data/Backup) and the upgrade lock file
    /// </summary>
    public static class _AdmStat
    {
        #region 公共方法
        /// <summary>
        /// 数据库大小
        /// </summary>
        public static string DbSize()
        {
            return SizeStr( new FileInfo( DbFile() ).Length );
        }

        /// <summary>
        /// 备份数据库: a copy named after the database and the time, e.g. Melleto_20240301120000.db
        /// </summary>
        public static void DbBakExe()
        {
            string strFile = DbFile();
            Directory.CreateDirectory( BakDir() );
            File.Copy( strFile, Path.Combine( BakDir(), Path.GetFileNameWithoutExtension( strFile ) + "_" + DateTime.Now.ToString( "yyyyMMddHHmmss" ) + Path.GetExtension( strFile ) ), true );
        }

        /// <summary>
        /// 备份清单, newest first, each with $.Run(10,3..6,'name'): restore, delete, download, mail
        /// </summary>
        public static string DbBaks()
        {
            StringBuilder strbuBuffer = new StringBuilder( "<ul>" );
            if ( Directory.Exists( BakDir() ) )
            {
                string[] aFile = Directory.GetFiles( BakDir() );
                Array.Sort( aFile );
                Array.Reverse( aFile );
                foreach ( string strFile in aFile )
                {
                    strbuBuffer.AppendFormat( "<li><span>{0}</span> ({1})&nbsp;&nbsp;&nbsp;<a href=\"javascript:$.Run(10,3,'{0}');\">恢复</a>&nbsp;|&nbsp;<a href=\"javascript:$.Run(10,4,'{0}');\">删除</a>&nbsp;|&nbsp;<a href=\"javascript:$.Run(10,5,'{0}');\">下载</a>&nbsp;|&nbsp;<a href=\"javascript:$.Run(10,6,'{0}');\">邮寄</a></li>",
                        SiteFun.HtmlEncode( Path.GetFileName( strFile ) ), SizeStr( new FileInfo( strFile ).Length ) );
                }
            }
            strbuBuffer.Append( "</ul>" );
            return strbuBuffer.ToString();
        }

        /// <summary>
        /// 恢复备份: the pooled connections hold the live file, so they are closed first
        /// </summary>
        public static void DbResExe( string dat )
        {
            string strFile = BakFile( dat );
            if ( File.Exists( strFile ) )
            {
                SQLiteConnection.ClearAllPools();
                File.Copy( strFile, DbFile(), true );
            }
        }

        /// <summary>
        /// 删除备份
        /// </summary>
        public static void DbResDel( string dat )
        {
            string strFile = BakFile( dat );
            if ( File.Exists( strFile ) )
            {
                File.Delete( strFile );
            }
        }

        /// <summary>
        /// 下载备份
        /// </summary>
        public static void DbResDown( string dat )
        {
            string strFile = BakFile( dat );
            if ( File.Exists( strFile ) )
            {
                HttpResponse Response = HttpContext.Current.Response;
                Response.ContentType = "application/octet-stream";
                Response.AppendHeader( "Content-Disposition", "attachment; filename=" + Path.GetFileName( strFile ) );
                Response.TransmitFile( strFile );
            }
        }

        /// <summary>
        /// 邮寄备份 to the mail server's own address; writes "1" or "0" and the message
        /// </summary>
        public static void DbResMail( string dat )
        {
            HttpResponse Response = HttpContext.Current.Response;
            SevMailItem oMail = new SchemeData().GetSevMail();
            string strFile = BakFile( dat );
            if ( !oMail.ChkSev() )
            {
                Response.Write( "0" + SiteDat.GetLan( "SMTPPostErr" ) );
                return;
            }
            if ( !File.Exists( strFile ) )
            {
                Response.Write( "0无效的参数" );
                return;
            }
            string strName = Path.GetFileName( strFile );
            string strErr = new FunMSV().Send( oMail.SMTPMail, oMail.SMTPFrom + " 数据库备份 " + strName, "<p>附件为数据库备份 " + SiteFun.HtmlEncode( strName ) + "</p>", strFile,
                oMail.SMTPHost, oMail.SMTPPort, oMail.SMTPSafe, oMail.SMTPUser, oMail.SMTPPass, oMail.SMTPFrom, oMail.SMTPMail );
            Response.Write( string.IsNullOrEmpty( strErr ) ? "1备份已发送到 " + SiteFun.HtmlEncode( oMail.SMTPMail ) : "0" + SiteFun.HtmlEncode( strErr ) );
        }

        /// <summary>
        /// 升级锁: the code also set in the _Lock cookie, for Automat.ashx to compare
        /// </summary>
        public static void SetLockFile( string code )
        {
            File.WriteAllText( Path.Combine( DataDir(), "Automat.lock" ), code );
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// App_Data, as the data provider expands |DataDirectory|
        /// </summary>
        private static string DataDir()
        {
            string strDir = AppDomain.CurrentDomain.GetData( "DataDirectory" ) as string;
            return string.IsNullOrEmpty( strDir ) ? HttpContext.Current.Server.MapPath( "~/App_Data" ) : strDir;
        }

        /// <summary>
        /// The database file named by the connection string
        /// </summary>
        private static string DbFile()
        {
            string strFile = new SQLiteConnectionStringBuilder( SiteSQL.Conn ).DataSource;
            if ( strFile.StartsWith( "|DataDirectory|", StringComparison.OrdinalIgnoreCase ) )
            {
                strFile = Path.Combine( DataDir(), strFile.Substring( 15 ).TrimStart( '\\', '/' ) );
            }
            return strFile;
        }

        private static string BakDir()
        {
            return Path.Combine( DataDir(), "Backup" );
        }

        /// <summary>
        /// A backup by its bare name, so a requested name cannot leave the backup folder
        /// </summary>
        private static string BakFile( string dat )
        {
            return Path.Combine( BakDir(), Path.GetFileName( dat ) );
        }

        private static string SizeStr( long lngSize )
        {
            return lngSize >= 1048576 ? ( lngSize / 1048576.0 ).ToString( "0.00" ) + " MB" : ( lngSize / 1024.0 ).ToString( "0.00" ) + " KB";
        }
        #endregion
    }
}
