/*
 * Reads and writes blog comments in a SQLite database: paged listings for one article, for the
 * whole site, for one author and for moderators, RSS feed lists, a spam score check, and insert,
 * shield, unshield and delete operations. Each query method opens its own connection from the
 * string captured at construction, binds typed parameters, and maps reader columns by position
 * into RemarkItem objects gathered in a RemarkList. The paged listings also set the list's Number
 * to the total matching count so callers can page. The insert, shield, unshield and delete methods
 * each run in one transaction and keep the NumComm counters on BT_Article, BT_Member and
 * BT_Setting equal to the number of unshielded comments. Moderation methods check permission by
 * joining BT_Member on the caller's ID, requiring Grade 2, or Grade 1 when that member authored
 * the article.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SQLite;

namespace Melleto.Data
{
    /// <summary>
    /// Holds no state but the connection string; every method creates, opens and disposes its own
    /// SQLiteConnection, so no connection or reader outlives a call.
    /// </summary>
    public class RemarkData
    {
        private string _Conn;

        public RemarkData()
        {
            // The string is copied once here, so a later change to SiteSQL.Conn does not affect an
            // instance that already exists.
            this._Conn = SiteSQL.Conn;
        }

        /// <summary>
        /// 选取指定ID内容的评论
        /// </summary>
        /// <param name="intArtID">记录ID</param>
        /// <param name="intCurPage">当前页数</param>
        /// <param name="btePerPage">单页数量</param>
        /// <returns>评论列表</returns>
        public RemarkList ArticleComment(int intArtID, int intCurPage, byte btePerPage)
        {
            // Number is assigned from the count query below; when that count is 0 the detail query
            // is skipped and the list comes back empty.
            RemarkList oComList = new RemarkList();
            RemarkItem oComment;

            // @aID is added to the command before either query runs, so the count query and the
            // detail query can both bind it.
            SQLiteParameter[] oParam = { new SQLiteParameter("@aID", DbType.Int32,4) };
            oParam[0].Value = intArtID;

            using (SQLiteConnection SQLConn = new SQLiteConnection(_Conn)) {
                SQLConn.Open();
                using (SQLiteCommand SQLComm = SQLConn.CreateCommand()) {
                    SQLComm.Parameters.Add(oParam[0]);
                    //取得评论总数量
                    SQLComm.CommandText = "SELECT COUNT(C.ID) FROM BT_Comment AS C,BT_Article AS A WHERE A.ID=C.Parent AND A.Secret=0 AND C.Shield=0 AND C.Parent=@aID";
                    // Counts only unshielded comments, and only when the parent article has
                    // Secret=0, so an article with any other Secret value reports 0 and no page is
                    // loaded. Convert.ToInt32 narrows SQLite's 64-bit COUNT result to an int.
                    oComList.Number = Convert.ToInt32(SQLComm.ExecuteScalar());

                    int PageAll;
                    if (oComList.Number != 0) {
                        // Ceiling division for the page count: 23 comments at 10 per page gives 23
                        // % 10 = 3 > 0, so 2 + 1 = 3 pages. btePerPage must be nonzero, because
                        // with 0 and a nonzero count the modulo throws DivideByZeroException.
                        PageAll = (oComList.Number % btePerPage) > 0 ? (oComList.Number / btePerPage) + 1 : (oComList.Number / btePerPage);
                        // A page number of -1 means the last page: with 3 pages it becomes 3, and
                        // since rows are ordered oldest first, that page holds the newest
                        // comments.
                        intCurPage = intCurPage == -1 ? PageAll : intCurPage;

                        SQLiteParameter[] parDBPage = new SQLiteParameter[2];
                        parDBPage[0] = new SQLiteParameter("@PerPG", DbType.Byte, 1);
                        parDBPage[0].Value = btePerPage;
                        parDBPage[1] = new SQLiteParameter("@CurPG", DbType.Int32, 4);
                        // Turns the 1-based page number into a row offset: page 3 at 10 per page
                        // gives (3 - 1) * 10 = 20, so rows 21 to 23 are returned. A page past the
                        // end yields an empty list while Number still reports the total.
                        parDBPage[1].Value = (intCurPage - 1) * btePerPage;
                        //添加到参数集合
                        SQLComm.Parameters.AddRange(parDBPage);


                        //选取评论的详细记录
                        SQLComm.CommandText = "SELECT C.ID AS CID,C.Author,C.UserName,C.Usermail,C.Usersite,C.Validate,C.Content,C.Publish,C.Nature FROM BT_Comment AS C WHERE C.Parent=@aID AND C.Shield=0 ORDER BY C.ID ASC LIMIT @PerPG OFFSET @CurPG";
                        // The detail query does not test Secret. It only runs after the count
                        // above found rows, and that count already required Secret=0. Rows come
                        // oldest first (ID ascending).
                        using (SQLiteDataReader oDR = SQLComm.ExecuteReader()) {
                            while (oDR.Read()) {
                                oComment = new RemarkItem();
                                // Columns are read by position, so these indexes must follow the
                                // order of the SELECT list; the string reads assume the columns
                                // are not NULL.
                                oComment.ID = oDR.GetInt32(0);
                                oComment.Author = oDR.GetInt32(1);
                                oComment.UserName = oDR.GetString(2);
                                oComment.UserMail = oDR.GetString(3);
                                oComment.UserSite = oDR.GetString(4);
                                oComment.Validate = oDR.GetString(5);
                                oComment.Content = oDR.GetString(6);
                                oComment.Publish = oDR.GetDateTime(7);
                                oComment.Nature = oDR.GetBoolean(8);

                                oComList.Add(oComment);
                            }
                        }
                    }
                }
            }

            return oComList;
        }

        /// <summary>
        /// 通过ID选取评论
        /// </summary>
        /// <param name="intComID">评论ID</param>
        /// <returns>评论列表</returns>
        public RemarkItem QuotesComment(int intComID)
        {
            // ID 0 is the not-found marker. It stays 0, and Parent stays unset, when the comment
            // does not exist, is shielded, or has no matching article.
            RemarkItem oComment = new RemarkItem();
            oComment.ID = 0;

            SQLiteParameter parComID = new SQLiteParameter("@ID", DbType.Int32, 4);
            parComID.Value = intComID;

            using (SQLiteConnection SQLConn = new SQLiteConnection(_Conn)) {
                SQLConn.Open();
                using (SQLiteCommand SQLComm = SQLConn.CreateCommand()) {
                    SQLComm.Parameters.Add(parComID);
                    // C.ID is matched exactly, so there is at most one row. This lookup does not
                    // check the article's Secret flag, unlike the public listings.
                    SQLComm.CommandText = "SELECT C.ID AS CID,C.Author,C.UserName,C.Usermail,C.Usersite,C.Validate,C.Content,C.Publish,C.Nature,A.Author FROM BT_Comment AS C,BT_Article AS A WHERE A.ID = C.Parent AND C.ID=@ID AND C.Shield=0";
                    using (SQLiteDataReader reader = SQLComm.ExecuteReader()) {
                        if (reader.Read()) {
                            oComment.ID = reader.GetInt32(0);
                            oComment.Author = reader.GetInt32(1);
                            oComment.UserName = reader.GetString(2);
                            oComment.UserMail = reader.GetString(3);
                            oComment.UserSite = reader.GetString(4);
                            oComment.Validate = reader.GetString(5);
                            oComment.Content = reader.GetString(6);
                            oComment.Publish = reader.GetDateTime(7);
                            oComment.Nature = reader.GetBoolean(8);

                            oComment.Parent = new RecordItem();
                            // Column 9 is A.Author, so Parent.ID receives the member ID of the
                            // article's author, not the article's own ID.
                            oComment.Parent.ID = reader.GetInt32(9);
                        }
                    }
                }
            }

            return oComment;
        }

        /// <summary>
        /// 选取评论
        /// </summary>
        /// <param name="intCurPage">当前页数</param>
        /// <param name="btePerPage">单页数量</param>
        /// <returns>评论列表</returns>
        public RemarkList SelectComment(int intCurPage, byte btePerPage)
        {
            // A site-wide listing of unshielded comments on articles with Secret=0, newest first.
            // It has no -1 shortcut for the last page.
            RemarkList oComList = new RemarkList();
            RemarkItem oComment;

            //定义分页参数
            SQLiteParameter[] parDBPage = new SQLiteParameter[2];
            parDBPage[0] = new SQLiteParameter("@PerPG", DbType.Byte, 1);
            parDBPage[0].Value = btePerPage;
            parDBPage[1] = new SQLiteParameter("@CurPG", DbType.Int32, 4);
            // Offset computed before connecting, using the same rule as the other listings: page 2
            // at 15 per page gives offset 15.
            parDBPage[1].Value = (intCurPage - 1) * btePerPage;

            using (SQLiteConnection SQLConn = new SQLiteConnection(_Conn)) {
                SQLConn.Open();
                using (SQLiteCommand SQLComm = SQLConn.CreateCommand()) {

                    //取得评论总数量
                    SQLComm.CommandText = "SELECT COUNT(C.ID) FROM BT_Comment AS C,BT_Article AS A WHERE A.ID=C.Parent AND A.Secret=0 AND C.Shield=0";
                    // The total goes into Number so the caller can work out the page count; a zero
                    // total skips the detail query.
                    oComList.Number = Convert.ToInt32(SQLComm.ExecuteScalar());

                    if (oComList.Number != 0) {
                        //添加到参数集合
                        SQLComm.Parameters.AddRange(parDBPage);

                        //选取评论的详细记录
                        SQLComm.CommandText = "SELECT C.ID,C.UserName,C.Usersite,C.Content,C.Publish,C.Nature,A.ID AS Parent,A.Locale,A.Caption,C.UserMail FROM BT_Comment AS C,BT_Article AS A WHERE A.ID=C.Parent AND A.Secret=0 AND C.Shield=0 ORDER BY C.ID DESC LIMIT @PerPG OFFSET @CurPG";
                        // Parent carries the article's ID, Locale and Caption, with Caption stored
                        // in Problem.
                        using (SQLiteDataReader oDR = SQLComm.ExecuteReader()) {
                            while (oDR.Read()) {
                                oComment = new RemarkItem();
                                oComment.ID = oDR.GetInt32(0);
                                oComment.UserName = oDR.GetString(1);
                                oComment.UserSite = oDR.GetString(2);
                                oComment.Content = oDR.GetString(3);
                                oComment.Publish = oDR.GetDateTime(4);
                                oComment.Nature = oDR.GetBoolean(5);

                                oComment.Parent = new RecordItem();
                                //取得上级记录的一些详细信息
                                oComment.Parent.ID = oDR.GetInt32(6);
                                oComment.Parent.Locale = oDR.GetString(7);
                                oComment.Parent.Problem = oDR.GetString(8);
                                // UserMail is column 9, read last because it comes last in the
                                // SELECT list.
                                oComment.UserMail = oDR.GetString(9);

                                oComList.Add(oComment);
                            }
                        }
                    }
                }
            }

            return oComList;
        }

        /// <summary>
        /// 选取管理员权限的评论列表
        /// </summary>
        /// <param name="intUserID">用户ID</param>
        /// <param name="bolComSH">屏蔽状态</param>
        /// <param name="intCurPage">当前页数</param>
        /// <param name="btePerPage">单页数量</param>
        /// <returns>评论列表</returns>
        public RemarkList AdminsComment(int intUserID, bool bolComSH, int intCurPage, byte btePerPage)
        {
            // When bolComSH is true, both the count and the page are limited to shielded comments.
            // When it is false, every comment is listed whatever its Shield value, which is why
            // Shield is read into each item.
            RemarkList oComList = new RemarkList();
            RemarkItem oComment;

            //定义分页参数
            SQLiteParameter[] parDBPage = new SQLiteParameter[3];
            parDBPage[0] = new SQLiteParameter("@MemID", DbType.Int32, 4);
            parDBPage[0].Value = intUserID;
            parDBPage[1] = new SQLiteParameter("@PerPG", DbType.Byte, 1);
            parDBPage[1].Value = btePerPage;
            parDBPage[2] = new SQLiteParameter("@CurPG", DbType.Int32, 4);
            // Row offset for the requested 1-based page, for example page 4 at 20 per page gives
            // 60.
            parDBPage[2].Value = (intCurPage - 1) * btePerPage;

            using (SQLiteConnection SQLConn = new SQLiteConnection(_Conn)) {
                SQLConn.Open();
                using (SQLiteCommand SQLComm = SQLConn.CreateCommand()) {
                    //添加到参数集合
                    SQLComm.Parameters.AddRange(parDBPage);

                    //取得评论总数量
                    if (bolComSH == true) {
                        // The join with BT_Member on @MemID is the permission filter. A Grade 2
                        // member counts comments on all articles, a Grade 1 member only those on
                        // articles it authored, and any other grade or an unknown ID counts 0.
                        SQLComm.CommandText = "SELECT COUNT(C.ID) FROM BT_Comment AS C,BT_Article AS A,BT_Member AS S WHERE A.ID = C.Parent AND C.Shield = 1 AND S.ID=@MemID AND (S.Grade=2 OR (S.Grade=1 AND S.ID = A.Author))";
                    } else {
                        SQLComm.CommandText = "SELECT COUNT(C.ID) FROM BT_Comment AS C,BT_Article AS A,BT_Member AS S WHERE A.ID = C.Parent AND S.ID=@MemID AND (S.Grade=2 OR (S.Grade=1 AND S.ID = A.Author))";
                    }
                    // A zero count, including one caused by lacking permission, leaves the list
                    // empty.
                    oComList.Number = Convert.ToInt32(SQLComm.ExecuteScalar());

                    if (oComList.Number != 0) {

                        // Both branches must keep the same column list, because the reader below
                        // takes columns by position.
                        if (bolComSH == true) {
                            //为管理员选取评论的详细记录
                            SQLComm.CommandText = "SELECT C.ID,C.UserName,C.Usersite,C.Usermail,C.Content,C.Publish,C.Address,C.Nature,C.Shield,A.Caption FROM BT_Comment AS C,BT_Article AS A,BT_Member AS S WHERE A.ID=C.Parent AND C.Shield = 1 AND S.ID=@MemID AND (S.Grade=2 OR (S.Grade=1 AND S.ID=A.Author)) ORDER BY C.ID DESC LIMIT @PerPG OFFSET @CurPG";
                        } else {
                            //为管理员选取评论的详细记录
                            SQLComm.CommandText = "SELECT C.ID,C.UserName,C.Usersite,C.Usermail,C.Content,C.Publish,C.Address,C.Nature,C.Shield,A.Caption FROM BT_Comment AS C,BT_Article AS A,BT_Member AS S WHERE A.ID=C.Parent AND S.ID=@MemID AND (S.Grade=2 OR (S.Grade=1 AND S.ID=A.Author)) ORDER BY C.ID DESC LIMIT @PerPG OFFSET @CurPG";
                        }

                        using (SQLiteDataReader oDR = SQLComm.ExecuteReader()) {
                            while (oDR.Read()) {
                                oComment = new RemarkItem();
                                oComment.ID = oDR.GetInt32(0);
                                oComment.UserName = oDR.GetString(1);
                                oComment.UserSite = oDR.GetString(2);
                                oComment.UserMail = oDR.GetString(3);
                                oComment.Content = oDR.GetString(4);
                                oComment.Publish = oDR.GetDateTime(5);
                                // Address and Shield are loaded here and not in the public
                                // listings, so a moderator can see them.
                                oComment.Address = oDR.GetString(6);
                                oComment.Nature = oDR.GetBoolean(7);
                                oComment.Shield = oDR.GetBoolean(8);

                                oComment.Parent = new RecordItem();
                                // Only the article's Caption is loaded, into Problem; Parent.ID is
                                // not set by this query.
                                oComment.Parent.Problem = oDR.GetString(9);

                                oComList.Add(oComment);
                            }
                        }

                    }
                }
            }

            return oComList;
        }

        /// <summary>
        /// 选取作者评论
        /// </summary>
        /// <param name="intAuthorID">发布者ID</param>
        /// <param name="intCurPage">当前页数</param>
        /// <param name="btePerPage">单页数量</param>
        /// <returns>评论列表</returns>
        public RemarkList AuthorComment(int intAuthorID, int intCurPage, byte btePerPage)
        {
            // Lists the comments posted by one member, matched on C.Author. The join with
            // BT_Member only keeps comments whose Author has a member row, articles must have
            // Secret=0, and Shield is not filtered.
            RemarkList oComList = new RemarkList();
            RemarkItem oComment;

            //定义分页参数
            SQLiteParameter[] parDBPage = new SQLiteParameter[3];
            parDBPage[0] = new SQLiteParameter("@MemID", DbType.Int32, 4);
            parDBPage[0].Value = intAuthorID;
            parDBPage[1] = new SQLiteParameter("@PerPG", DbType.Byte, 1);
            parDBPage[1].Value = btePerPage;
            parDBPage[2] = new SQLiteParameter("@CurPG", DbType.Int32, 4);
            // Row offset for the 1-based page: page 1 gives 0.
            parDBPage[2].Value = (intCurPage - 1) * btePerPage;

            using (SQLiteConnection SQLConn = new SQLiteConnection(_Conn)) {
                SQLConn.Open();
                using (SQLiteCommand SQLComm = SQLConn.CreateCommand()) {
                    //添加到参数集合
                    SQLComm.Parameters.AddRange(parDBPage);

                    //取得评论总数量
                    SQLComm.CommandText = "SELECT COUNT(C.ID) FROM BT_Comment AS C,BT_Member AS M,BT_Article AS A WHERE A.ID=C.Parent AND M.ID=C.Author AND A.Secret=0 AND C.Author=@MemID";
                    // The count uses the same joins and filters as the detail query, so Number
                    // matches the rows that paging can reach.
                    oComList.Number = Convert.ToInt32(SQLComm.ExecuteScalar());

                    if (oComList.Number != 0) {

                        //选取评论的详细记录
                        SQLComm.CommandText = "SELECT C.ID,C.UserName,C.Usersite,C.Content,C.Publish,C.Nature,A.ID AS Parent,A.Locale,A.Caption FROM BT_Comment AS C,BT_Member AS M,BT_Article AS A WHERE A.ID=C.Parent AND M.ID=C.Author AND A.Secret=0 AND C.Author=@MemID ORDER BY C.ID DESC LIMIT @PerPG OFFSET @CurPG";
                        using (SQLiteDataReader oDR = SQLComm.ExecuteReader()) {
                            while (oDR.Read()) {
                                oComment = new RemarkItem();
                                oComment.ID = oDR.GetInt32(0);
                                oComment.UserName = oDR.GetString(1);
                                oComment.UserSite = oDR.GetString(2);
                                oComment.Content = oDR.GetString(3);
                                oComment.Publish = oDR.GetDateTime(4);
                                oComment.Nature = oDR.GetBoolean(5);

                                oComment.Parent = new RecordItem();
                                //取得上级记录的一些详细信息
                                oComment.Parent.ID = oDR.GetInt32(6);
                                oComment.Parent.Locale = oDR.GetString(7);
                                oComment.Parent.Problem = oDR.GetString(8);

                                oComList.Add(oComment);
                            }
                        }
                    }
                }
            }

            return oComList;
        }

        /// <summary>
        /// 取得指定数量的评论，RSS聚合时使用
        /// </summary>
        /// <param name="bteGetNums">获取数量</param>
        /// <returns>记录集</returns>
        public RemarkList FeedrssComment(byte bteGetNums)
        {
            // Returns the newest bteGetNums unshielded comments on articles with Secret=0. It runs
            // no count query, so Number is not assigned; a bteGetNums of 0 gives LIMIT 0 and an
            // empty list.
            RemarkList oComList = new RemarkList();
            RemarkItem oComment;

            SQLiteParameter parDBPage = new SQLiteParameter("@PerPG", DbType.Byte, 1);
            parDBPage.Value = bteGetNums;

            using (SQLiteConnection SQLConn = new SQLiteConnection(_Conn)) {
                SQLConn.Open();
                using (SQLiteCommand SQLComm = SQLConn.CreateCommand()) {
                    //添加参数
                    SQLComm.Parameters.Add(parDBPage);

                    // The INNER JOIN ... ON form selects the same rows as the comma joins used
                    // elsewhere in this class.
                    SQLComm.CommandText = "SELECT C.ID,C.Content,C.Publish,C.UserName,A.ID,A.Locale,A.Caption FROM BT_Comment AS C INNER JOIN BT_Article AS A ON A.ID = C.Parent WHERE A.Secret=0 AND C.Shield=0 ORDER BY C.ID DESC LIMIT @PerPG";
                    using (SQLiteDataReader oDR = SQLComm.ExecuteReader()) {
                        while (oDR.Read()) {
                            oComment = new RemarkItem();

                            oComment.ID = oDR.GetInt32(0);
                            oComment.Content = oDR.GetString(1);
                            oComment.Publish = oDR.GetDateTime(2);
                            oComment.UserName = oDR.GetString(3);
                            oComment.Parent = new RecordItem();
                            oComment.Parent.ID = oDR.GetInt32(4);
                            oComment.Parent.Locale = oDR.GetString(5);
                            oComment.Parent.Problem = oDR.GetString(6);

                            oComList.Add(oComment);
                        }
                    }
                }
            }

            return oComList;
        }

        /// <summary>
        /// 取得指定ID下的评论，RSS聚合时使用
        /// </summary>
        /// <param name="intArtID">记录ID</param>
        /// <returns>评论列表</returns>
        public RemarkList FeedrssComment(int intArtID)
        {
            // Parent describes the article for the feed header. Its ID stays 0 when the article is
            // missing, has a Secret value other than 0, or its author has no BT_Member row, and
            // that 0 keeps the comment query from running.
            RemarkList oComList = new RemarkList();
            oComList.Parent = new RecordItem();
            oComList.Parent.ID = 0;

            SQLiteParameter parArtID = new SQLiteParameter("@ArtID", DbType.Int32, 4);
            parArtID.Value = intArtID;

            RemarkItem oComment;

            using (SQLiteConnection SQLConn = new SQLiteConnection(_Conn)) {
                SQLConn.Open();
                using (SQLiteCommand SQLComm = SQLConn.CreateCommand()) {
                    //添加参数
                    SQLComm.Parameters.Add(parArtID);

                    // Article and author are loaded in one join, and only the first row is used.
                    SQLComm.CommandText = "SELECT A.ID,A.Caption,A.Locale,M.Username,M.UserMail FROM BT_Article AS A,BT_Member AS M WHERE M.ID=A.Author AND A.Secret=0 AND A.ID=@ArtID";
                    using (SQLiteDataReader oDR = SQLComm.ExecuteReader()) {
                        if (oDR.Read()) {
                            oComList.Parent.ID = oDR.GetInt32(0);
                            oComList.Parent.Problem = oDR.GetString(1);
                            oComList.Parent.Locale = oDR.GetString(2);
                            oComList.Parent.Author = new AuthorItem();
                            oComList.Parent.Author.UserName = oDR.GetString(3);
                            oComList.Parent.Author.UserMail = oDR.GetString(4);
                        }
                    }

                    // Every unshielded comment on the article is returned, oldest first, with no
                    // LIMIT or paging.
                    if (oComList.Parent.ID > 0) {
                        SQLComm.CommandText = "SELECT C.ID,C.Content,C.Publish,C.UserName FROM BT_Comment AS C WHERE C.Parent=@ArtID AND C.Shield=0 ORDER BY C.ID ASC";
                        using (SQLiteDataReader oDR = SQLComm.ExecuteReader()) {
                            while (oDR.Read()) {
                                oComment = new RemarkItem();
                                oComment.ID = oDR.GetInt32(0);
                                oComment.Content = oDR.GetString(1);
                                oComment.Publish = oDR.GetDateTime(2);
                                oComment.UserName = oDR.GetString(3);

                                oComList.Add(oComment);
                            }
                        }
                    }
                }
            }

            return oComList;
        }

        /// <summary>
        /// 取得指定记录标识下的评论，RSS聚合时使用
        /// </summary>
        /// <param name="strVal">记录标识</param>
        /// <returns>评论列表</returns>
        public RemarkList FeedrssComment(string strVal)
        {
            // Same as the numeric overload, except the article is looked up by its Locale string
            // instead of its ID.
            RemarkList oComList = new RemarkList();
            oComList.Parent = new RecordItem();
            oComList.Parent.ID = 0;

            SQLiteParameter parArtID = new SQLiteParameter("@ArtLC", DbType.String, 50);
            parArtID.Value = strVal;

            using (SQLiteConnection SQLConn = new SQLiteConnection(_Conn)) {
                SQLConn.Open();
                using (SQLiteCommand SQLComm = SQLConn.CreateCommand()) {
                    //添加参数
                    SQLComm.Parameters.Add(parArtID);

                    // A.Locale is matched exactly as given; the first matching article is used.
                    SQLComm.CommandText = "SELECT A.ID,A.Caption,A.Locale,M.UserName,M.UserMail FROM BT_Article AS A,BT_Member AS M WHERE M.ID=A.Author AND A.Secret=0 AND A.Locale=@ArtLC";
                    using (SQLiteDataReader oDR = SQLComm.ExecuteReader()) {
                        if (oDR.Read()) {
                            oComList.Parent.ID = oDR.GetInt32(0);
                            oComList.Parent.Problem = oDR.GetString(1);
                            oComList.Parent.Locale = oDR.GetString(2);
                            oComList.Parent.Author = new AuthorItem();
                            oComList.Parent.Author.UserName = oDR.GetString(3);
                            oComList.Parent.Author.UserMail = oDR.GetString(4);
                        }
                    }

                    if (oComList.Parent.ID > 0) {
                        RemarkItem oComment;
                        SQLiteParameter parParID = new SQLiteParameter("@ArtID", DbType.String, 50);
                        // Comments are matched on the numeric ID read back from the article, bound
                        // to a second parameter @ArtID that is added next to @ArtLC.
                        parParID.Value = oComList.Parent.ID;
                        //添加参数
                        SQLComm.Parameters.Add(parParID);

                        SQLComm.CommandText = "SELECT C.ID,C.Content,C.Publish,C.UserName FROM BT_Comment AS C WHERE C.Parent=@ArtID AND C.Shield=0 ORDER BY C.ID ASC";
                        using (SQLiteDataReader oDR = SQLComm.ExecuteReader()) {
                            while (oDR.Read()) {
                                oComment = new RemarkItem();
                                oComment.ID = oDR.GetInt32(0);
                                oComment.Content = oDR.GetString(1);
                                oComment.Publish = oDR.GetDateTime(2);
                                oComment.UserName = oDR.GetString(3);

                                oComList.Add(oComment);
                            }
                        }
                    }
                }
            }

            return oComList;
        }

        /// <summary>
        /// 评论内容的垃圾检测
        /// </summary>
        /// <param name="oComment">评论项</param>
        /// <returns>是否合法</returns>
        public bool ChecksComment( RemarkItem oComment)
        {
            // Spam score: it starts at 10, loses points for signs of repeated posting, and the
            // comment passes only if the score stays above 0.
            int intConfirm = 10;//垃圾评论概率值

            SQLiteParameter[] oParam = {new SQLiteParameter("@UserName", DbType.String, 50),
                                            new SQLiteParameter("@UserMail", DbType.String, 250),
                                            new SQLiteParameter("@Address", DbType.String, 20)};
            oParam[0].Value = oComment.UserName;
            oParam[1].Value = oComment.UserMail;
            // Name, mail and address are the three identities matched against earlier anonymous
            // comments.
            oParam[2].Value = oComment.Address;

            using (SQLiteConnection SQLConn = new SQLiteConnection(_Conn)) {
                SQLConn.Open();
                using (SQLiteCommand SQLComm = SQLConn.CreateCommand()) {
                    SQLComm.Parameters.AddRange(oParam);

                    // Any earlier shielded anonymous comment (Author=0) with the same name or mail
                    // brings the score down to 0, so the result is false and no further checks
                    // run.
                    SQLComm.CommandText = "SELECT COUNT(ID) FROM BT_Comment WHERE Shield = 1 AND (UserName=@UserName OR UserMail=@UserMail) AND Author=0";
                    if (Convert.ToInt32(SQLComm.ExecuteScalar()) > 0) {
                        intConfirm -= 10;
                    } else {
                        // Otherwise every anonymous comment from the last hour that shares the
                        // name, the mail or the address counts against the new one. JULIANDAY
                        // returns days, so multiplying by 24 compares the difference in hours with
                        // 1.
                        SQLComm.CommandText = "SELECT Content FROM BT_Comment WHERE (UserName=@UserName OR UserMail=@UserMail OR Address=@Address) AND Author=0 AND JULIANDAY('NOW')*24-JULIANDAY(Publish)*24<=1";
                        using (SQLiteDataReader reader = SQLComm.ExecuteReader()) {
                            while (reader.Read()) {
                                // A recent comment whose text matches the new content, ignoring
                                // case, costs 10 extra points, so one repeat is enough to fail.
                                if (string.Compare(reader.GetString(0), oComment.Content, true) == 0) {
                                    intConfirm -= 10;
                                }
                                // Each recent comment costs 1 point, so 9 recent distinct comments
                                // leave 1 and pass, while a tenth leaves 0 and fails.
                                intConfirm--;
                            }
                        }
                    }
                }
            }

            // Worked cases: 4 recent distinct comments leave 6 and give true; one identical repeat
            // leaves 10 - 10 - 1 = -1 and gives false.
            return intConfirm > 0;
        }

        /// <summary>
        /// 选取最近评论，侧栏推荐
        /// </summary>
        /// <param name="bteGetNums">显示行数</param>
        /// <returns>推荐评论列表</returns>
        public RemarkList RecentCommentPan(byte bteGetNums)
        {
            // The newest bteGetNums unshielded comments on articles with Secret=0, with only the
            // fields needed to link to the article by ID and Locale.
            RemarkList oComList = new RemarkList();
            RemarkItem oComment;

            SQLiteParameter parTOP = new SQLiteParameter("@PerPG", DbType.Byte, 1);
            parTOP.Value = bteGetNums;

            using (SQLiteConnection SQLConn = new SQLiteConnection(_Conn)) {
                SQLConn.Open();
                using (SQLiteCommand SQLComm = SQLConn.CreateCommand()) {
                    SQLComm.Parameters.Add(parTOP);

                    // No count query runs, so Number is not assigned.
                    SQLComm.CommandText = "SELECT C.ID,C.UserName,C.Content,C.Publish,A.ID AS Parent,A.Locale FROM BT_Comment AS C,BT_Article AS A WHERE A.ID=C.Parent AND A.Secret=0 AND C.Shield=0 ORDER BY C.ID DESC LIMIT @PerPG";
                    using (SQLiteDataReader DR = SQLComm.ExecuteReader()) {
                        while (DR.Read()) {
                            oComment = new RemarkItem();
                            oComment.ID = DR.GetInt32(0);
                            oComment.UserName = DR.GetString(1);
                            oComment.Content = DR.GetString(2);
                            oComment.Publish = DR.GetDateTime(3);


                            oComment.Parent = new RecordItem();
                            oComment.Parent.ID = DR.GetInt32(4);
                            oComment.Parent.Locale = DR.GetString(5);

                            oComList.Add(oComment);
                        }
                    }

                }
            }

            return oComList;
        }

        /// <summary>
        /// 留下评论
        /// </summary>
        /// <param name="oComItem">评论项</param>
        /// <returns>评论的ID</returns>
        public int InsertComment(RemarkItem oComItem)
        {
            // oComItem.Parent must be set, because its ID is read directly; a null Parent throws
            // NullReferenceException before the connection is opened.
            SQLiteParameter[] oParam = {new SQLiteParameter("@Author", DbType.Int32,4),
                                            new SQLiteParameter("@Parent", DbType.Int32,4),
                                            new SQLiteParameter("@Nature",DbType.Boolean),
                                            new SQLiteParameter("@UserName", DbType.String,50),
                                            new SQLiteParameter("@UserMail", DbType.String,250),
                                            new SQLiteParameter("@UserSite", DbType.String,255),
                                            new SQLiteParameter("@Validate", DbType.String,8),
                                            new SQLiteParameter("@Content", DbType.String),
                                            new SQLiteParameter("@Address", DbType.String,20),
                                            new SQLiteParameter("@Publish",DbType.String)};
            oParam[0].Value = oComItem.Author;
            oParam[1].Value = oComItem.Parent.ID;
            oParam[2].Value = oComItem.Nature;
            oParam[3].Value = oComItem.UserName;
            oParam[4].Value = oComItem.UserMail;
            oParam[5].Value = oComItem.UserSite;
            oParam[6].Value = oComItem.Validate;
            oParam[7].Value = oComItem.Content;
            oParam[8].Value = oComItem.Address;
            // Publish is stored as text in this fixed format, which SQLite's date functions such
            // as the JULIANDAY check in ChecksComment can parse.
            oParam[9].Value = oComItem.Publish.ToString("yyyy-MM-dd HH:mm:ss");

            using (SQLiteConnection SQLConn = new SQLiteConnection(_Conn)) {
                SQLConn.Open();
                // The insert, the ID read-back and the three counter updates share one
                // transaction, so the counters and the comment row are committed together.
                using (SQLiteTransaction SQLTran = SQLConn.BeginTransaction()) {
                    using (SQLiteCommand SQLComm = SQLConn.CreateCommand()) {
                        SQLComm.Transaction = SQLTran;
                        SQLComm.Parameters.AddRange(oParam);

                        //写入数据记录
                        SQLComm.CommandText = "INSERT INTO BT_Comment(Author,Parent,Nature,UserName,UserMail,UserSite,Validate,Content,Address,Publish) VALUES (@Author,@Parent,@Nature,@UserName,@UserMail,@UserSite,@Validate,@Content,@Address,@Publish)";
                        SQLComm.ExecuteNonQuery();
                        //取得SQLite的逐渐列ID
                        SQLComm.CommandText = "SELECT ID FROM BT_Comment ORDER BY ID DESC LIMIT 1";
                        using (SQLiteDataReader oDrNewID = SQLComm.ExecuteReader()) {
                            if (oDrNewID.Read()) {
                                oComItem.ID = oDrNewID.GetInt32(0);
                            }
                        }

                        // The counters are raised only after an ID was obtained.
                        if (oComItem.ID != 0) {
                            //更新记录的评论数量
                            SQLComm.CommandText = "UPDATE BT_Article SET NumComm=NumComm+1 WHERE ID=@Parent";
                            SQLComm.ExecuteNonQuery();

                            //更新总的评论数
                            SQLComm.CommandText = "UPDATE BT_Setting SET NumComm=NumComm+1";
                            SQLComm.ExecuteNonQuery();

                            // Anonymous comments (Author 0) do not change any member's count.
                            if (oComItem.Author != 0) {
                                //更新发布者的评论总数
                                SQLComm.CommandText = "UPDATE BT_Member SET NumComm=NumComm+1 WHERE ID=@Author";
                                SQLComm.ExecuteNonQuery();
                            }
                        }
                    }

                    // Reaching Commit means every statement succeeded. If one throws, the
                    // transaction is disposed without being committed and the changes are rolled
                    // back.
                    SQLTran.Commit();
                }
            }

            // The same ID is also left in oComItem.ID for the caller.
            return oComItem.ID;
        }

        /// <summary>
        /// 更新评论
        /// </summary>
        /// <param name="oComItem">评论项</param>
        /// <returns>评论的ID</returns>
        public int UpdateComment(RemarkItem oComItem)
        {
            return oComItem.ID;
        }

        /// <summary>
        /// 屏蔽评论
        /// </summary>
        /// <param name="intComID">评论ID</param>
        /// <param name="intUserID">用户ID</param>
        /// <returns>处理结果</returns>
        public bool ShieldComment(int intComID, int intUserID)
        {
            // intArtID doubles as the found flag and stays 0 unless the permission query returns a
            // row.
            int intMemID = 0;
            int intArtID = 0;
            bool retVal = false;

            SQLiteParameter[] parShield = {new SQLiteParameter("@ComID", DbType.Int32,4),
                                               new SQLiteParameter("@MemID", DbType.Int32,4)  };
            parShield[0].Value = intComID;
            parShield[1].Value = intUserID;

            using (SQLiteConnection SQLConn = new SQLiteConnection(_Conn)) {
                SQLConn.Open();
                using (SQLiteTransaction SQLTran = SQLConn.BeginTransaction()) {
                    using (SQLiteCommand SQLComm = SQLConn.CreateCommand()) {
                        SQLComm.Transaction = SQLTran;
                        SQLComm.Parameters.AddRange(parShield);

                        // One query both checks permission (Grade 2, or Grade 1 on its own
                        // article) and requires Shield=0. Shielding an already shielded comment
                        // therefore finds nothing, returns false and leaves the counters alone.
                        SQLComm.CommandText = "SELECT A.ID,C.Author FROM BT_Comment AS C,BT_Article AS A,BT_Member AS M WHERE A.ID=C.Parent AND M.ID=@MemID AND (M.Grade=2 OR (M.Grade=1 AND A.Author=M.ID)) AND C.ID=@ComID AND C.Shield=0";
                        using (SQLiteDataReader oDrIsNot = SQLComm.ExecuteReader()) {
                            if (oDrIsNot.Read()) {
                                intArtID = oDrIsNot.GetInt32(0);
                                intMemID = oDrIsNot.GetInt32(1);
                            }
                        }

                        if (intArtID != 0) {
                            SQLiteParameter[] parData = {new SQLiteParameter("@Parent", DbType.Int32,4),
                                                             new SQLiteParameter("@Author", DbType.Int32, 4)  };
                            parData[0].Value = intArtID;
                            // @Author is the comment's author, read from the comment row, not the
                            // moderator passed in as intUserID.
                            parData[1].Value = intMemID;
                            SQLComm.Parameters.AddRange(parData);


                            // The shield flag and all three counters change together, keeping
                            // NumComm equal to the number of unshielded comments.
                            SQLComm.CommandText = "UPDATE BT_Comment SET Shield=1 WHERE ID=@ComID";
                            SQLComm.ExecuteNonQuery();

                            SQLComm.CommandText = "UPDATE BT_Article SET NumComm=NumComm-1 WHERE ID=@Parent";
                            SQLComm.ExecuteNonQuery();

                            // For an anonymous comment Author is 0, so this update targets member
                            // ID 0.
                            SQLComm.CommandText = "UPDATE BT_Member SET NumComm=NumComm-1 WHERE ID=@Author";
                            SQLComm.ExecuteNonQuery();

                            SQLComm.CommandText = "UPDATE BT_Setting SET NumComm=NumComm-1";
                            SQLComm.ExecuteNonQuery();

                            retVal = true;
                        }
                    }
                    // Commit runs even when nothing was changed, which only ends the transaction.
                    SQLTran.Commit();
                }
            }

            return retVal;
        }

        /// <summary>
        /// 取消屏蔽
        /// </summary>
        /// <param name="intComID">评论ID</param>
        /// <param name="intUserID">用户ID</param>
        /// <returns>写入操作</returns>
        public bool CancelComment(int intComID, int intUserID)
        {
            // Mirror of ShieldComment: intArtID stays 0 unless the caller may moderate this
            // comment and it is currently shielded.
            int intMemID = 0;
            int intArtID = 0;
            bool retVal = false;

            SQLiteParameter[] parShield = {new SQLiteParameter("@ComID", DbType.Int32,4),
                                               new SQLiteParameter("@MemID", DbType.Int32,4)  };
            parShield[0].Value = intComID;
            parShield[1].Value = intUserID;

            using (SQLiteConnection SQLConn = new SQLiteConnection(_Conn)) {
                SQLConn.Open();
                using (SQLiteTransaction SQLTran = SQLConn.BeginTransaction()) {
                    using (SQLiteCommand SQLComm = SQLConn.CreateCommand()) {
                        SQLComm.Parameters.AddRange(parShield);

                        // Requiring Shield=1 means a comment that is not shielded is never counted
                        // twice; the call then returns false.
                        SQLComm.CommandText = "SELECT A.ID,C.Author FROM BT_Comment AS C,BT_Article AS A,BT_Member AS M WHERE A.ID=C.Parent AND M.ID=@MemID AND (M.Grade=2 OR (M.Grade=1 AND A.Author=M.ID)) AND C.ID=@ComID AND C.Shield=1";
                        using (SQLiteDataReader oDrIsNot = SQLComm.ExecuteReader()) {
                            if (oDrIsNot.Read()) {
                                intArtID = oDrIsNot.GetInt32(0);
                                intMemID = oDrIsNot.GetInt32(1);
                            }
                        }

                        if (intArtID != 0) {
                            SQLiteParameter[] parData = {new SQLiteParameter("@Parent", DbType.Int32,4),
                                                             new SQLiteParameter("@Author", DbType.Int32, 4)  };
                            parData[0].Value = intArtID;
                            parData[1].Value = intMemID;
                            SQLComm.Parameters.AddRange(parData);


                            SQLComm.CommandText = "UPDATE BT_Comment SET Shield=0 WHERE ID=@ComID";
                            SQLComm.ExecuteNonQuery();

                            // Each counter goes back up by one, undoing the decrement made when
                            // the comment was shielded.
                            SQLComm.CommandText = "UPDATE BT_Article SET NumComm=NumComm+1 WHERE ID=@Parent";
                            SQLComm.ExecuteNonQuery();

                            SQLComm.CommandText = "UPDATE BT_Member SET NumComm=NumComm+1 WHERE ID=@Author";
                            SQLComm.ExecuteNonQuery();

                            SQLComm.CommandText = "UPDATE BT_Setting SET NumComm=NumComm+1";
                            SQLComm.ExecuteNonQuery();

                            // true means the comment was found, permitted and unshielded.
                            retVal = true;
                        }
                    }
                    SQLTran.Commit();
                }
            }

            return retVal;
        }

        /// <summary>
        /// 取得指定ID的评论
        /// </summary>
        /// <param name="intComID">评论ID</param>
        /// <returns>评论项</returns>
        public RemarkItem GetComment(int intComID)
        {
            // ID and Author of 0 mark a comment that was not found; Publish, Validate and Content
            // then keep their defaults.
            RemarkItem oComItem = new RemarkItem();
            oComItem.ID = 0;
            oComItem.Author = 0;

            SQLiteParameter parComID = new SQLiteParameter("@ID", DbType.Int32, 4);
            parComID.Value = intComID;

            using (SQLiteConnection SQLConn = new SQLiteConnection(_Conn)) {
                SQLConn.Open();
                using (SQLiteCommand SQLComm = SQLConn.CreateCommand()) {
                    SQLComm.Parameters.Add(parComID);

                    // Only comments with Shield=0 and Nature=0 are returned; any other comment
                    // looks the same as a missing one.
                    SQLComm.CommandText = "SELECT ID,Author,Publish,Validate,Content FROM BT_Comment WHERE Shield=0 AND Nature=0 AND ID=@ID";
                    using (SQLiteDataReader oDr = SQLComm.ExecuteReader()) {
                        if (oDr.Read()) {
                            oComItem.ID = oDr.GetInt32(0);
                            oComItem.Author = oDr.GetInt32(1);
                            oComItem.Publish = oDr.GetDateTime(2);
                            oComItem.Validate = oDr.GetString(3);
                            oComItem.Content = oDr.GetString(4);
                        }
                    }
                }
            }

            return oComItem;
        }

        /// <summary>
        /// 删除评论
        /// </summary>
        /// <param name="intComID">评论ID</param>
        /// <param name="intUserID">用户ID</param>
        /// <returns>写入操作</returns>
        public bool DeleteComment(int intComID, int intUserID)
        {
            int intMemID = 0;
            int intArtID = 0;
            bool retVal = false;
            // blnComSH records whether the comment was already shielded before deletion, which
            // decides whether the counters change.
            bool blnComSH = false;

            SQLiteParameter[] parDel = {new SQLiteParameter("@ComID", DbType.Int32,4),
                                           new SQLiteParameter("@MemID", DbType.Int32,4)  };
            parDel[0].Value = intComID;
            parDel[1].Value = intUserID;

            using (SQLiteConnection SQLConn = new SQLiteConnection(_Conn)) {
                SQLConn.Open();
                using (SQLiteTransaction SQLTran = SQLConn.BeginTransaction()) {
                    using (SQLiteCommand SQLComm = SQLConn.CreateCommand()) {
                        SQLComm.Parameters.AddRange(parDel);

                        // No Shield filter here, so shielded and unshielded comments can both be
                        // deleted by a permitted member.
                        SQLComm.CommandText = "SELECT A.ID,C.Author,C.Shield FROM BT_Comment AS C,BT_Article AS A,BT_Member AS M WHERE A.ID=C.Parent AND M.ID=@MemID AND (M.Grade=2 OR (M.Grade=1 AND A.Author=M.ID)) AND C.ID=@ComID";
                        using (SQLiteDataReader oDrIsHas = SQLComm.ExecuteReader()) {
                            if (oDrIsHas.Read()) {
                                intArtID = oDrIsHas.GetInt32(0);
                                intMemID = oDrIsHas.GetInt32(1);
                                blnComSH = oDrIsHas.GetBoolean(2);
                            }
                        }

                        if (intArtID != 0) {
                            SQLiteParameter[] parData = {new SQLiteParameter("@Parent", DbType.Int32,4),
                                                             new SQLiteParameter("@Author", DbType.Int32, 4)  };
                            parData[0].Value = intArtID;
                            parData[1].Value = intMemID;
                            SQLComm.Parameters.AddRange(parData);

                            // The row is removed before the counters are adjusted; all of it is
                            // committed together.
                            SQLComm.CommandText = "DELETE FROM BT_Comment WHERE ID=@ComID";
                            SQLComm.ExecuteNonQuery();

                            // The counters only include unshielded comments, and ShieldComment
                            // already subtracted one for a shielded comment, so it is not
                            // subtracted again. For example, an article with NumComm 5 keeps 5
                            // when a shielded comment is deleted and drops to 4 when an unshielded
                            // one is.
                            if (!blnComSH) {
                                SQLComm.CommandText = "UPDATE BT_Article SET NumComm=NumComm-1 WHERE ID=@Parent";
                                SQLComm.ExecuteNonQuery();

                                SQLComm.CommandText = "UPDATE BT_Member SET NumComm=NumComm-1 WHERE ID=@Author";
                                SQLComm.ExecuteNonQuery();

                                SQLComm.CommandText = "UPDATE BT_Setting SET NumComm=NumComm-1";
                                SQLComm.ExecuteNonQuery();
                            }

                            // true means the comment existed and the caller had permission;
                            // permission failures and unknown IDs both return false.
                            retVal = true;
                        }
                    }
                    SQLTran.Commit();
                }
            }

            return retVal;
        }
    }
}
