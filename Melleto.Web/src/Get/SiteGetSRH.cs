/*
 * Turns a posted search form into SQL fragments and runs the search, all inside the constructor;
 * OutResult then holds the integer SearchArticle returned. The keyword is split into terms joined
 * by AND or OR, each term becomes one or two LIKE conditions, and the chosen folder IDs become a
 * Parent filter. When the filtered keyword is empty or fails CheckFind, no search runs and
 * OutResult stays 0.
 */
using System;
using System.Text;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web.Get
{
    /// <summary>
    /// 搜索处理类……
    /// </summary>
    public class SiteGetSRH
    {
        #region 公开属性
        private int _OutResult;
        /// <summary>
        /// 获取最后输出结果
        /// </summary>
        public int OutResult
        {
            get { return _OutResult; }
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// 全文检索构造函数
        /// </summary>
        /// <param name="objForm">表单集合</param>
        public SiteGetSRH( NameValueCollection objForm )
        {
            SearchItem objParam = new SearchItem();
            objParam.Keyword = SiteFun.ParseStr( objForm["esKeyword"] );//检索的关键词
            objParam.Keyword = SiteFun.FilterFind( objParam.Keyword );
            if ( !string.IsNullOrEmpty( objParam.Keyword ) && SiteFun.CheckFind( objParam.Keyword ) )
            {
                objParam.Folders = SiteFun.ParseStr( objForm["esFolders"] );//检索的频道
                objParam.Dteline = SiteFun.ParseInt( objForm["esDteline"] );//检索的时间
                objParam.Dtewith = SiteFun.ParseBol( objForm["esDtewith"] );//天前或之前
                objParam.Fulltxt = SiteFun.ParseBol( objForm["esFulltxt"] );//全文检索（标题，电写）
                objParam.Publish = DateTime.Now;//现在的时间
                string strLogic = string.Empty;
                // Only an upper-case " AND " with no " OR " selects AND mode, since IsMatch is
                // case-sensitive; "tea AND milk" becomes "tea+milk". Mixed input such as "a AND b
                // OR c" uses OR mode and splits into "a AND b" and "c".
                if ( Regex.IsMatch( objParam.Keyword, "( AND )" ) && !Regex.IsMatch( objParam.Keyword, "( OR )" ) )
                {
                    strLogic = " AND ";
                    objParam.Keyword = Regex.Replace( objParam.Keyword, "( AND )", "+", RegexOptions.IgnoreCase );
                }
                else
                {
                    strLogic = " OR ";
                    objParam.Keyword = Regex.Replace( objParam.Keyword, "( OR )", "+", RegexOptions.IgnoreCase );
                }
                // The * wildcard becomes SQL's %, and apostrophes are removed because each term is
                // placed inside a quoted LIKE literal.
                objParam.Keyword = objParam.Keyword.Replace( "*", "%" ).Replace( "'", "" );
                StringBuilder strbuBuffer = new StringBuilder();//逻辑字符
                string strBasic = string.Empty;
                string strOperator = string.Empty;
                foreach ( string s in objParam.Keyword.Split( '+' ) )
                {
                    if ( !string.IsNullOrEmpty( s ) && SiteFun.CheckFind( s ) )
                    {
                        strBasic = s.Trim();
                        if ( objParam.Fulltxt == true )
                        {
                            // Full-text mode also matches Grabble, but only for rows whose Acccode
                            // is empty.
                            strbuBuffer.AppendFormat( "{0}(Caption LIKE '%{1}%' OR (Acccode ='' AND Grabble LIKE '%{1}%'))", strOperator, strBasic );
                        }
                        else
                        {
                            strbuBuffer.AppendFormat( "{0}Caption LIKE '%{1}%'", strOperator, strBasic );
                        }
                        // The operator is set only after the first kept term, so the clause never
                        // starts with AND or OR; empty or rejected terms are skipped.
                        strOperator = strLogic;
                    }
                }
                if ( !string.IsNullOrEmpty( strbuBuffer.ToString() ) )
                {
                    objParam.ExecSQL = " AND (" + strbuBuffer.ToString() + ")";
                }
                else
                {
                    objParam.ExecSQL = string.Empty;
                }
                //查询的频道转SQL语句格式===>
                if ( string.IsNullOrEmpty( objParam.Folders ) || Array.IndexOf( objParam.Folders.Split( ',' ), "0" ) >= 0 )
                {
                    // An empty folder list, or one that contains 0, means all folders, so no
                    // Parent filter is built.
                    objParam.Folders = "0";
                }
                // The buffer is emptied so it can be reused for the folder clause.
                strbuBuffer.Remove( 0, strbuBuffer.Length );
                if ( objParam.Folders != "0" )
                {
                    strOperator = string.Empty;
                    foreach ( string varItem in objParam.Folders.Split( ',' ) )
                    {
                        if ( SiteFun.ParseInt( varItem ) != 0 )
                        {
                            strbuBuffer.Append( strOperator );
                            // For example, folders "3,5" give " AND (Parent=3 OR Parent=5)";
                            // entries that parse to 0 are skipped.
                            strbuBuffer.AppendFormat( "Parent={0}", SiteFun.ParseInt( varItem ) );
                            strOperator = " OR ";
                        }
                    }
                }
                if ( !string.IsNullOrEmpty( strbuBuffer.ToString() ) )
                {
                    objParam.Folders = " AND (" + strbuBuffer.ToString() + ")";
                }
                else
                {
                    objParam.Folders = string.Empty;
                }
                //<<=====查询的频道转SQL格式
                objParam.FiltSQL = SiteFun.ParseStr( objParam.ExecSQL );
                _OutResult = new RecordData().SearchArticle( objParam );
            }
        }
        #endregion
    }
}
