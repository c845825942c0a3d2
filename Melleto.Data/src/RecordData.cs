/*
 * Reads and writes article rows in an SQLite database through System.Data.SQLite, turning each
 * result row into a RecordItem. It also handles SearchItem for cached searches and ResumeItem for
 * saved drafts. Each public method opens its own connection from the string captured at
 * construction and runs its statements on one reused SQLiteCommand, so calls share no connection
 * state. Lookups that find nothing return an item with ID 0 or an empty list, never null.
 * Multi-table writes run in one transaction, and TicketData label bookkeeping is called only after
 * that transaction commits. Front-end reads filter on Secret=0, while management reads apply the
 * member Grade rule instead.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text;
using System.Data;
using System.Data.SQLite;

namespace Melleto.Data
{
	/// <summary>
	/// RecordData类。
	/// </summary>
	public class RecordData
	{
		/// <summary>
		/// Connection string copied once from SiteSQL.Conn by the constructor. Every method builds
		/// a new SQLiteConnection from this copy, so reassigning SiteSQL.Conn later does not affect
		/// an instance that already exists.
		/// </summary>
		private string _Conn;

		public RecordData()
		{
			_Conn = SiteSQL.Conn;
		}

		/// <summary>获取文章[主键]</summary>
		/// <param name="intVal">文章ID</param>
		/// <returns>RecordItem</returns>
		public RecordItem SelectArticle(int intVal)
		{
			// ID 0 is the not-found marker. If the SELECT returns no row, the caller gets this
			// item with nothing else filled in. That happens when the article is missing or
			// secret, or when its author or folder row is missing and the inner joins drop it.
			RecordItem oArtItem = new RecordItem();
			oArtItem.ID = 0;

			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				SQLiteTransaction oTran = myCnn.BeginTransaction();
				using (SQLiteCommand myCmd = myCnn.CreateCommand()) {
					// IN参数
					myCmd.Parameters.Add("@aID", DbType.Int32).Value = intVal;

					// UPDATE语句
					myCmd.CommandText = "UPDATE BT_Article SET NumView = NumView + 1 WHERE ID=@aID";
					// The view counter is raised before the read on the same connection, so the
					// NumView returned below already counts this request.
					myCmd.ExecuteNonQuery();
					
					// SELECT语句
					myCmd.CommandText = "SELECT A.ID,A.Caption,A.Content,A.Publish,A.Locale,"
						+ "A.Labels,A.Correct,A.NumComm,A.NumView,A.Closed,"
						+ "A.Pinned,A.Recomm,M.ID AS Author,M.Username,F.ID AS FolderID,"
						+ "F.Caption AS Folder,F.Locale AS FolderURL,A.AccCode "
						+ "FROM BT_Article AS A,BT_Folder AS F,BT_Member AS M WHERE M.ID=A.Author AND F.ID=A.Parent "
						+ "AND A.Secret=0 AND A.ID=@aID";
					// Column ordinals are positional. Every GetXxx index below depends on the
					// exact column order of the SELECT above, so adding, removing or reordering a
					// column means renumbering every index after it.
					using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
						if (myReader.Read()) {
							oArtItem.ID = myReader.GetInt32(0);
							// Caption is stored in Problem and Content in Details. This same
							// column-to-property mapping recurs in the readers throughout this
							// class, together with Explain to Extract and Recomm to Market.
							oArtItem.Problem = myReader.GetString(1);
							oArtItem.Details = myReader.GetString(2);
							oArtItem.Publish = myReader.GetDateTime(3);
							oArtItem.Locale = myReader.GetString(4);
							oArtItem.Ticket = new TicketList();
							// Labels is one stored string rebuilt into a TicketList here.
							// InsertArticle and UpdateArticle write it with Ticket.Serialize, so
							// Serialize and Deserialize have to stay compatible.
							oArtItem.Ticket.Deserialize(myReader.GetString(5));
							oArtItem.Correct = myReader.GetString(6);
							oArtItem.NumComm = myReader.GetInt32(7);
							oArtItem.NumView = myReader.GetInt32(8);
							oArtItem.Closed = myReader.GetBoolean(9);
							oArtItem.Pinned = myReader.GetBoolean(10);
							// The Recomm column is exposed as the Market property. InsertArticle
							// and UpdateArticle write Market back into Recomm.
							oArtItem.Market = myReader.GetBoolean(11);
							oArtItem.Author = new AuthorItem();
							oArtItem.Author.ID = myReader.GetInt32(12);
							oArtItem.Author.UserName = myReader.GetString(13);
							oArtItem.Parent = new FolderItem();
							oArtItem.Parent.ID = myReader.GetInt32(14);
							oArtItem.Parent.Caption = myReader.GetString(15);
							oArtItem.Parent.Locale = myReader.GetString(16);
							// AccCode is returned as stored. GetPwdArticle compares a supplied
							// code against this column, and the feed queries skip rows where it is
							// non-empty.
							oArtItem.AccCode = myReader.GetString(17);
						}
					}
				}
				oTran.Commit();
			}

			return oArtItem;
		}

		/// <summary>
		/// Loads only ID, author ID, Locale and Caption (into Problem) for a non-secret article.
		/// Unlike SelectArticle it leaves NumView alone and joins no member or folder table, so a
		/// missing author or folder row does not hide the article. ID stays 0 when nothing matches.
		/// </summary>
		public RecordItem CommentArticle(int intVal)
		{
			RecordItem oArtItem = new RecordItem();
			oArtItem.ID = 0;

			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				using (SQLiteCommand myCmd = myCnn.CreateCommand()) {
					myCmd.Parameters.Add("@aID", DbType.Int32).Value = intVal;

					myCmd.CommandText = "SELECT ID,Author,Locale,Caption FROM BT_Article WHERE Secret=0 AND ID=@aID";
					using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
						if (myReader.Read()) {
							oArtItem.ID = myReader.GetInt32(0);
							oArtItem.Author = new AuthorItem();
							oArtItem.Author.ID = myReader.GetInt32(1);
							oArtItem.Locale = myReader.GetString(2);
							oArtItem.Problem = myReader.GetString(3);
						}
					}
				}
			}

			return oArtItem;
		}

		/// <summary>获取文章[备用]</summary>
		/// <param name="strVal">文章ID</param>
		/// <returns>RecordItem</returns>
		public RecordItem SelectArticle(string strVal)
		{
			RecordItem oArtItem = new RecordItem();
			oArtItem.ID = 0;

			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				SQLiteTransaction oTran = myCnn.BeginTransaction();
				using (SQLiteCommand myCmd = myCnn.CreateCommand()) {
					// This overload selects by the Locale string instead of the numeric ID.
					// ValidateLocale reports whether a Locale is still unused, so one article per
					// Locale is the expected case.
					myCmd.Transaction = oTran;

					// IN参数
					myCmd.Parameters.Add("@aID", DbType.String, 32).Value = strVal;

					// UPDATE语句
					myCmd.CommandText = "UPDATE BT_Article SET NumView=NumView+1 WHERE Locale=@aID";
					// Every article whose Locale matches has its NumView raised. Only the first
					// row of the following SELECT is read into the result.
					myCmd.ExecuteNonQuery();
					
					// SELECT语句
					myCmd.CommandText = "SELECT A.ID,A.Caption,A.Content,A.Publish,A.Locale,"
						+ "A.Labels,A.Correct,A.NumComm,A.NumView,A.Closed,"
						+ "A.Pinned,A.Recomm,M.ID AS Author,M.Username,F.ID AS FolderID,"
						+ "F.Caption AS Folder,F.Locale AS FolderURL,A.AccCode "
						+ "FROM BT_Article AS A,BT_Folder AS F,BT_Member AS M WHERE M.ID=A.Author AND F.ID=A.Parent "
						+ "AND A.Secret=0 AND A.Locale =@aID";
					using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
						if (myReader.Read()) {
							oArtItem.ID = myReader.GetInt32(0);
							oArtItem.Problem = myReader.GetString(1);
							oArtItem.Details = myReader.GetString(2);
							oArtItem.Publish = myReader.GetDateTime(3);
							oArtItem.Locale = myReader.GetString(4);
							oArtItem.Ticket = new TicketList();
							oArtItem.Ticket.Deserialize(myReader.GetString(5));
							oArtItem.Correct = myReader.GetString(6);
							oArtItem.NumComm = myReader.GetInt32(7);
							oArtItem.NumView = myReader.GetInt32(8);
							oArtItem.Closed = myReader.GetBoolean(9);
							oArtItem.Pinned = myReader.GetBoolean(10);
							oArtItem.Market = myReader.GetBoolean(11);
							oArtItem.Author = new AuthorItem();
							oArtItem.Author.ID = myReader.GetInt32(12);
							oArtItem.Author.UserName = myReader.GetString(13);
							oArtItem.Parent = new FolderItem();
							oArtItem.Parent.ID = myReader.GetInt32(14);
							oArtItem.Parent.Caption = myReader.GetString(15);
							oArtItem.Parent.Locale = myReader.GetString(16);
							oArtItem.AccCode = myReader.GetString(17);
						}
					}
				}
				oTran.Commit();
			}

			return oArtItem;
		}

		/// <summary>获取下一篇分享的文章</summary>
		/// <param name="intVal">文章ID</param>
		/// <returns>RecordItem</returns>
		public RecordItem SelectNextArticle(int intVal)
		{
			RecordItem oArtItem = new RecordItem();
			oArtItem.ID = 0;

			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				using (SQLiteCommand myCmd = myCnn.CreateCommand()) {
					// IN参数
					myCmd.Parameters.Add("@aID", DbType.Int32).Value = intVal;

					// SELECT语句
					myCmd.CommandText = "SELECT ID,Locale,Caption FROM BT_Article "
						+ "WHERE Secret=0 AND Publish>(SELECT Publish FROM BT_Article WHERE ID=@aID) "
						+ "ORDER BY Publish ASC LIMIT 1";
					// The subquery fetches the given article's Publish, and the outer query takes
					// the earliest non-secret article published strictly after it. If intVal
					// matches no row, the subquery yields NULL, no comparison is true, and the
					// item returns with ID 0. Two articles with identical Publish values can never
					// reach each other this way; ValidatePublish lets callers keep those values
					// distinct.
					using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
						if (myReader.Read()) {
							oArtItem.ID = myReader.GetInt32(0);
							oArtItem.Locale = myReader.GetString(1);
							oArtItem.Problem = myReader.GetString(2);
						}
					}
				}
			}

			return oArtItem;
		}

		/// <summary>获取上一篇分享的文章</summary>
		/// <param name="intVal">文章ID</param>
		/// <returns>RecordItem</returns>
		public RecordItem SelectPrevArticle(int intVal)
		{
			RecordItem oArtItem = new RecordItem();
			oArtItem.ID = 0;

			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				using (SQLiteCommand myCmd = myCnn.CreateCommand()) {
					// IN参数
					myCmd.Parameters.Add("@aID", DbType.Int32).Value = intVal;

					// SELECT语句
					myCmd.CommandText = "SELECT ID,Locale,Caption FROM BT_Article "
						+ "WHERE Secret=0 AND Publish<(SELECT Publish FROM BT_Article WHERE ID=@aID) "
						+ "ORDER BY Publish DESC LIMIT 1";
					// Mirror of SelectNextArticle: strictly earlier Publish, ordered newest first,
					// so the nearest older non-secret article is returned. A missing intVal or
					// tied timestamps behave the same way as there.
					using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
						if (myReader.Read()) {
							oArtItem.ID = myReader.GetInt32(0);
							oArtItem.Locale = myReader.GetString(1);
							oArtItem.Problem = myReader.GetString(2);
						}
					}
				}
			}

			return oArtItem;
		}

		/// <summary>获取文章发布时间</summary>
		/// <param name="intVal">文章ID</param>
		/// <returns>DateTime</returns>
		public DateTime GetArticlePublish(int intVal)
		{
			// DateTime.Now is the fallback value. It is returned unchanged when intVal is zero or
			// negative, in which case no query runs at all, and also when no article has that ID.
			DateTime oDteTime = DateTime.Now;

			if (intVal > 0) {
				using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
					myCnn.Open();
					using (SQLiteCommand myCmd = myCnn.CreateCommand()) {
						// IN参数
						myCmd.Parameters.Add("@aID", DbType.Int32).Value = intVal;

						// SELECT语句
						myCmd.CommandText = "SELECT Publish FROM BT_Article WHERE ID = @aID";
						using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
							if (myReader.Read()) {
								oDteTime = myReader.GetDateTime(0);
							}
						}
					}
				}
			}

			return oDteTime;
		}

		/// <summary>删除验证[管理]</summary>
		/// <param name="intArtID">文章ID</param>
		/// <param name="intUserID">用户ID</param>
		/// <returns>RecordItem</returns>
		public RecordItem ValidateArticle(int intArtID, int intUserID)
		{
			// Defaults are set first so a failed check still yields a usable item: ID 0, an Author
			// whose ID is 0, Closed false and an empty Locale. Callers can test ID or Author.ID
			// without null checks on Author.
			RecordItem oArtItem = new RecordItem();
			oArtItem.ID = 0;
			oArtItem.Author = new AuthorItem();
			oArtItem.Author.ID = 0;
			oArtItem.Closed = false;
			oArtItem.Locale = string.Empty;

			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				using (SQLiteCommand myCmd = myCnn.CreateCommand()) {
					// IN参数
					myCmd.Parameters.Add("@uID", DbType.Int32).Value = intUserID;
					myCmd.Parameters.Add("@aID", DbType.Int32).Value = intArtID;

					// SELECT语句
					myCmd.CommandText = "SELECT A.ID,A.Author,A.Closed,A.Locale,A.Tacback FROM BT_Article AS A,BT_Folder AS F,BT_Member AS M "
						+ "WHERE F.ID=A.Parent AND M.ID=@uID AND (M.Grade=2 OR (M.Grade=1 AND A.Author=M.ID)) AND A.ID =@aID";
					// This is the permission rule used throughout the class. Member @uID passes if
					// its Grade is 2, or if its Grade is 1 and it wrote the article; any other
					// Grade, or an unknown member, yields no row and ID 0. There is no Secret
					// filter, so secret articles pass. The BT_Folder join drops articles whose
					// parent folder row is missing.
					using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
						if (myReader.Read()) {
							oArtItem.ID = myReader.GetInt32(0);
							oArtItem.Author.ID = myReader.GetInt32(1);
							oArtItem.Closed = myReader.GetBoolean(2);
							oArtItem.Locale = myReader.GetString(3);
							oArtItem.Tacback = myReader.GetString(4);
						}
					}
				}
			}

			return oArtItem;
		}

		/// <summary>删除验证[无用户ID验证]</summary>
		/// <param name="intArtID">文章ID</param>
		/// <returns>RecordItem</returns>
		public RecordItem ValidateArticle(int intArtID)
		{
			RecordItem oArtItem = new RecordItem();
			oArtItem.ID = 0;
			oArtItem.Author = new AuthorItem();
			oArtItem.Author.ID = 0;
			oArtItem.Closed = false;
			oArtItem.Locale = string.Empty;
			SQLiteParameter myAID = new SQLiteParameter("@aID", DbType.Int32, 4);
			myAID.Value = intArtID;

			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				using (SQLiteCommand myCmd = myCnn.CreateCommand()) {
					// IN参数
					myCmd.Parameters.Add(myAID);

					// SELECT语句
					myCmd.CommandText = "SELECT ID,Author,Closed,Locale,Tacback FROM BT_Article "
						+ "WHERE ID=@aID AND Secret=0";
					// Same defaults and columns as the two-argument overload, but with no member
					// check at all. Only non-secret articles match, and no folder join is
					// involved.
					using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
						if (myReader.Read()) {
							oArtItem.ID = myReader.GetInt32(0);
							oArtItem.Author.ID = myReader.GetInt32(1);
							oArtItem.Closed = myReader.GetBoolean(2);
							oArtItem.Locale = myReader.GetString(3);
							oArtItem.Tacback = myReader.GetString(4);
						}
					}
				}
			}

			return oArtItem;
		}

		/// <summary>验证文章标题</summary>
		/// <param name="strVal">标题标识</param>
		/// <returns>true:可用;false:不可用</returns>
		public bool ValidateLocale(string strVal)
		{
			int i = 0;
			SQLiteParameter myUrl = new SQLiteParameter("@aUrl", DbType.String, 32);
			myUrl.Value = strVal;

			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				using (SQLiteCommand myCmd = myCnn.CreateCommand()) {
					myCmd.Parameters.Add(myUrl);
					myCmd.CommandText = "SELECT COUNT(ID) FROM BT_Article WHERE Locale=@aUrl";
					// Counts every article with this Locale, secret ones included. There is no
					// article-ID exclusion, so re-checking an existing article's own unchanged
					// Locale returns false.
					i = Convert.ToInt32(myCmd.ExecuteScalar());
				}
			}

			return i==0;
		}

		/// <summary>获取文章[用户获取自己发表的文章]</summary>
		/// <param name="intArtID">文章ID</param>
		/// <param name="intUserID">用户ID</param>
		/// <returns>RecordItem</returns>
		public RecordItem SelectArticle(int intArtID, int intUserID)
		{
			RecordItem oArtItem = new RecordItem();
			oArtItem.ID = 0;
			
			SQLiteParameter[] myPara = new SQLiteParameter[2];
			myPara[0] = new SQLiteParameter("@uID", DbType.Int32, 4);
			myPara[0].Value = intUserID;
			myPara[1] = new SQLiteParameter("@aID", DbType.Int32, 4);
			myPara[1].Value = intArtID;

			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				using (SQLiteCommand myCmd = myCnn.CreateCommand()) {
					// IN参数
					myCmd.Parameters.AddRange(myPara);

					// SELECT语句
					myCmd.CommandText = "SELECT A.ID,A.Caption,A.Content,A.Publish,A.Labels,"
						+ "A.Closed,A.Pinned,A.Recomm,M.ID AS Author,M.Username,"
						+ "F.ID AS Parent,F.Caption AS Folder "
						+ "FROM BT_Article AS A,BT_Folder AS F,BT_Member AS M "
						+ "WHERE M.ID=A.Author AND F.ID=A.Parent AND A.Secret=0 "
						+ "AND A.ID =@aID AND A.Author=@uID";
					// Ownership is tested directly with A.Author=@uID and no Grade check, so even
					// a Grade 2 member gets only their own articles here. Secret articles are
					// excluded. Locale, Correct, the counters and AccCode are not selected, so
					// those properties keep their RecordItem defaults.
					using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
						if (myReader.Read()) {
							oArtItem.ID = myReader.GetInt32(0);
							oArtItem.Problem = myReader.GetString(1);
							oArtItem.Details = myReader.GetString(2);
							oArtItem.Publish = myReader.GetDateTime(3);
							oArtItem.Ticket = new TicketList();
							oArtItem.Ticket.Deserialize(myReader.GetString(4));
							oArtItem.Closed = myReader.GetBoolean(5);
							oArtItem.Pinned = myReader.GetBoolean(6);
							oArtItem.Market = myReader.GetBoolean(7);
							oArtItem.Author = new AuthorItem();
							oArtItem.Author.ID = myReader.GetInt32(8);
							oArtItem.Author.UserName = myReader.GetString(9);
							oArtItem.Parent = new FolderItem();
							oArtItem.Parent.ID = myReader.GetInt32(10);
							oArtItem.Parent.Caption = myReader.GetString(11);
						}
					}
				}
			}

			return oArtItem;
		}

		/// <summary>选择文章</summary>
		/// <param name="intCPG">当前页</param>
		/// <param name="btePPG">记数</param>
		/// <returns>RecordList</returns>
		public RecordList SelectArticle(int intCPG, byte btePPG)
		{
			RecordList oArtList = new RecordList();
			RecordItem oArtItem;

			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				using (SQLiteCommand myCmd = myCnn.CreateCommand()) {
					myCmd.CommandText = "SELECT COUNT(A.ID) FROM BT_Article AS A,BT_Member AS M,BT_Folder AS F "
						+ "WHERE M.ID=A.Author AND F.ID=A.Parent AND A.Secret=0";
					// Number holds the total count of non-secret articles across all pages, for
					// the pager. The page query runs only when this count is non-zero, so an empty
					// table returns an empty list with Number 0. The count uses the same joins as
					// the page query, so both cover the same rows.
					oArtList.Number = Convert.ToInt32(myCmd.ExecuteScalar());
					if (oArtList.Number != 0) {
						
						// IN参数
						myCmd.Parameters.Add("@PerPG", DbType.Byte).Value = btePPG;
						// The paging parameters are added only after the count has run, because
						// the count statement does not use them. OFFSET comes from a 1-based page
						// number: page 3 with 10 per page gives (3-1)*10 = 20, skipping the first
						// 20 rows. btePPG is a byte, so a page holds at most 255 rows.
						myCmd.Parameters.Add("@CurPG", DbType.Int32).Value = (intCPG-1)*btePPG;

						myCmd.CommandText = "SELECT A.ID,A.Caption,A.Content,A.Explain,A.Publish,A.Locale,"
							+ "A.Labels,A.Correct,A.NumComm,A.NumView,A.Closed,A.Pinned,A.Recomm,M.Username,F.ID,"
							+ "F.Caption AS Forder,F.Locale AS FolderURL,A.AccCode "
							+ "FROM BT_Article AS A,BT_Member AS M,BT_Folder AS F WHERE M.ID=A.Author AND F.ID=A.Parent AND A.Secret=0 "
							+ "ORDER BY A.Pinned DESC,A.Publish DESC LIMIT @PerPG OFFSET @CurPG";
						// Pinned articles sort ahead of all others on every page, and within each
						// group the newest Publish comes first. Only the author's username is
						// selected, so Author.ID is left unset in these items.
						using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
							while (myReader.Read()) {
								oArtItem = new RecordItem();
								oArtItem.ID = myReader.GetInt32(0);
								oArtItem.Problem = myReader.GetString(1);
								oArtItem.Details = myReader.GetString(2);
								oArtItem.Extract = myReader.GetString(3);
								oArtItem.Publish = myReader.GetDateTime(4);
								oArtItem.Locale = myReader.GetString(5);
								oArtItem.Ticket = new TicketList();
								oArtItem.Ticket.Deserialize(myReader.GetString(6));
								oArtItem.Correct = myReader.GetString(7);
								oArtItem.NumComm = myReader.GetInt32(8);
								oArtItem.NumView = myReader.GetInt32(9);
								oArtItem.Closed = myReader.GetBoolean(10);
								oArtItem.Pinned = myReader.GetBoolean(11);
								oArtItem.Market = myReader.GetBoolean(12);
								oArtItem.Author = new AuthorItem();
								oArtItem.Author.UserName = myReader.GetString(13);
								oArtItem.Parent = new FolderItem();
								oArtItem.Parent.ID = myReader.GetInt32(14);
								oArtItem.Parent.Caption = myReader.GetString(15);
								oArtItem.Parent.Locale = myReader.GetString(16);
								oArtItem.AccCode = myReader.GetString(17);
								oArtList.Add(oArtItem);
							}
						}
					}
				}
			}

			return oArtList;
		}

		/// <summary>获取文章访问密码</summary>
		/// <param name="intArtID">文章ID</param>
		/// <param name="strArtPW">文章密码</param>
		/// <returns>string访问密码</returns>
		public string GetPwdArticle(int intArtID, string strArtPW)
		{
			string strVal = string.Empty;

			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				using (SQLiteCommand myCmd = myCnn.CreateCommand()) {
					// IN参数
					myCmd.Parameters.Add("@aID", DbType.Int32).Value = intArtID;
					myCmd.Parameters.Add("@aPW", DbType.String, 12).Value = strArtPW;

					// Returns the article's Content only when both the ID and the stored AccCode
					// equal the supplied values. Otherwise it returns the empty string. This query
					// has no Secret filter.
					myCmd.CommandText = "SELECT Content FROM BT_Article WHERE ID = @aID AND AccCode = @aPW";
					using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
						if (myReader.Read()) {
							strVal = myReader.GetString(0);
						}
					}
				}
			}

			return strVal;
		}

		/// <summary>获取文章管理列表</summary>
		/// <param name="intUserID">用户ID</param>
		/// <param name="intCatID">栏目ID</param>
		/// <param name="strSee">文章标题</param>
		/// <param name="intCurPage">当前页</param>
		/// <param name="btePerPage">记数</param>
		/// <returns>RecordList</returns>
		public RecordList AdminsArticle(int intUserID, int intCatID, string strSee, int intCurPage, byte btePerPage)
		{
			RecordList oArtList = new RecordList();
			RecordItem oArtItem;

			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				using (SQLiteCommand myCmd = myCnn.CreateCommand()) {

					// IN参数
					myCmd.Parameters.Add("@uID", DbType.Int32).Value = intUserID;

					// Exactly one filter applies. A positive intCatID limits results to that
					// folder and takes precedence over strSee; otherwise a non-empty strSee
					// matches titles; otherwise all permitted articles are included. The page
					// query below repeats this branch order, and the two must stay identical or
					// Number will not match the listed rows.
					if (intCatID>0) {
						myCmd.Parameters.Add("@cID", DbType.Int32).Value = intCatID;
						myCmd.CommandText = "SELECT COUNT(A.ID) FROM BT_Article AS A,BT_Member AS M,BT_Folder AS F "
							+ "WHERE F.ID=A.Parent AND M.ID=@uID AND (M.Grade=2 OR (M.Grade=1 AND A.Author=M.ID)) AND A.Parent = @cID";
					} else if (!string.IsNullOrEmpty(strSee)) {
						// The search text is wrapped in % on both sides for a substring LIKE
						// match, so abc becomes %abc%.
						myCmd.Parameters.Add("@See", DbType.String, 50).Value = "%"+strSee+"%";
						myCmd.CommandText = "SELECT COUNT(A.ID) FROM BT_Article AS A,BT_Member AS M,BT_Folder AS F "
							+ "WHERE F.ID=A.Parent AND M.ID=@uID AND (M.Grade=2 OR (M.Grade=1 AND A.Author=M.ID)) AND A.Caption LIKE @See";
					} else {
						myCmd.CommandText = "SELECT COUNT(A.ID) FROM BT_Article AS A,BT_Member AS M,BT_Folder AS F "
							+ "WHERE F.ID=A.Parent AND M.ID=@uID AND (M.Grade=2 OR (M.Grade=1 AND A.Author=M.ID))";
					}
					// In these count queries M is the requesting member, not the author, and there
					// is no Secret filter. Number therefore counts every article this member may
					// manage, hidden ones included.
					oArtList.Number = Convert.ToInt32(myCmd.ExecuteScalar());
					if (oArtList.Number != 0) {
						myCmd.Parameters.Add("@PerPG", DbType.Byte).Value = btePerPage;
						myCmd.Parameters.Add("@CurPG", DbType.Int32).Value = (intCurPage-1)*btePerPage;

						if (intCatID>0) {
							// The page queries join BT_Member twice: U applies the Grade rule to
							// the requesting member, and M supplies the author's username. Secret
							// is selected because no Secret filter applies here, so each row
							// carries its own flag.
							myCmd.CommandText = "SELECT A.ID,A.Caption,A.Publish,M.Username,F.ID,F.Caption,"
								+ "A.Pinned,A.Secret,A.Closed,A.Recomm "
								+ "FROM BT_Article AS A,BT_Member AS M,BT_Member AS U,BT_Folder AS F "
								+ "WHERE F.ID=A.Parent AND U.ID=@uID AND (U.Grade=2 OR (U.Grade=1 AND A.Author=U.ID)) AND M.ID = A.Author AND A.Parent = @cID "
								+ "ORDER BY A.Pinned DESC,A.Publish DESC LIMIT @PerPG OFFSET @CurPG";
						} else if (!string.IsNullOrEmpty(strSee)) {
							myCmd.CommandText = "SELECT A.ID,A.Caption,A.Publish,M.Username,F.ID,F.Caption,"
								+ "A.Pinned,A.Secret,A.Closed,A.Recomm "
								+ "FROM BT_Article AS A,BT_Member AS M,BT_Member AS U,BT_Folder AS F "
								+ "WHERE F.ID=A.Parent AND U.ID=@uID AND (U.Grade=2 OR (U.Grade=1 AND A.Author=U.ID)) AND M.ID = A.Author AND A.Caption LIKE @See "
								+ "ORDER BY A.Pinned DESC,A.Publish DESC LIMIT @PerPG OFFSET @CurPG";
						} else {
							myCmd.CommandText = "SELECT A.ID,A.Caption,A.Publish,M.Username,F.ID,F.Caption,"
								+ "A.Pinned,A.Secret,A.Closed,A.Recomm "
								+ "FROM BT_Article AS A,BT_Member AS M,BT_Member AS U,BT_Folder AS F "
								+ "WHERE F.ID=A.Parent AND U.ID=@uID AND (U.Grade=2 OR (U.Grade=1 AND A.Author=U.ID)) AND M.ID = A.Author "
								+ "ORDER BY A.Pinned DESC,A.Publish DESC LIMIT @PerPG OFFSET @CurPG";
						}
						using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
							while (myReader.Read()) {
								oArtItem = new RecordItem();
								oArtItem.ID = myReader.GetInt32(0);
								oArtItem.Problem = myReader.GetString(1);
								oArtItem.Publish = myReader.GetDateTime(2);
								oArtItem.Author = new AuthorItem();
								oArtItem.Author.UserName = myReader.GetString(3);
								oArtItem.Parent = new FolderItem();
								oArtItem.Parent.ID = myReader.GetInt32(4);
								oArtItem.Parent.Caption = myReader.GetString(5);
								oArtItem.Pinned = myReader.GetBoolean(6);
								oArtItem.Secret = myReader.GetBoolean(7);
								oArtItem.Closed = myReader.GetBoolean(8);
								oArtItem.Market = myReader.GetBoolean(9);
								oArtList.Add(oArtItem);
							}
						}
					}
				}
			}

			return oArtList;
		}

		/// <summary>获取文章[管理]</summary>
		/// <param name="intArtID">文章ID</param>
		/// <param name="intUserID">用户ID</param>
		/// <returns>RecordItem</returns>
		public RecordItem AdminsArticle(int intArtID, int intUserID)
		{
			SQLiteParameter[] myPara = new SQLiteParameter[2];
			myPara[0] = new SQLiteParameter("@uID", DbType.Int32, 4);
			myPara[0].Value = intUserID;
			myPara[1] = new SQLiteParameter("@aID", DbType.Int32, 4);
			myPara[1].Value = intArtID;
			
			RecordItem oItem = new RecordItem();
			oItem.ID = 0;
			
			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				using (SQLiteCommand myCmd = myCnn.CreateCommand()) {

					// IN参数
					myCmd.Parameters.AddRange(myPara);

					// SELECT语句
					myCmd.CommandText = "SELECT A.ID,A.Caption,A.Content,A.Publish,A.Locale,"
						+ "A.Labels,A.Closed,A.Pinned,A.Recomm,A.Secret,F.ID AS Parent,"
						+ "A.Tacback,A.AccCode "
						+ "FROM BT_Article AS A,BT_Folder AS F,BT_Member AS M "
						+ "WHERE F.ID=A.Parent AND M.ID=@uID AND (M.Grade=2 OR (M.Grade=1 AND A.Author=M.ID)) "
						+ "AND A.ID =@aID";
					// Loads the editable fields of one article under the Grade rule, including
					// Secret, Tacback and AccCode. There is no Secret filter. Author, Correct and
					// the counters are not read, and Parent carries only its ID.
					using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
						if (myReader.Read()) {
							oItem.ID = myReader.GetInt32(0);
							oItem.Problem = myReader.GetString(1);
							oItem.Details = myReader.GetString(2);
							oItem.Publish = myReader.GetDateTime(3);
							oItem.Locale = myReader.GetString(4);
							oItem.Ticket = new TicketList();
							oItem.Ticket.Deserialize(myReader.GetString(5));
							oItem.Closed = myReader.GetBoolean(6);
							oItem.Pinned = myReader.GetBoolean(7);
							oItem.Market = myReader.GetBoolean(8);
							oItem.Secret = myReader.GetBoolean(9);
							oItem.Parent = new FolderItem();
							oItem.Parent.ID = myReader.GetInt32(10);
							oItem.Tacback = myReader.GetString(11);
							oItem.AccCode = myReader.GetString(12);
						}
					}
				}
			}

			return oItem;
		}

		/// <summary>获取栏目内容[前端]</summary>
		/// <param name="intCat">栏目ID</param>
		/// <param name="intCurPage">当前页</param>
		/// <param name="btePerPage">记录数</param>
		/// <returns>RecordList</returns>
		public RecordList FolderArticle(int intCat, int intCurPage, byte btePerPage)
		{
			RecordList oArtList = new RecordList();
			RecordItem oArtItem;

			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				using (SQLiteCommand myCmd = myCnn.CreateCommand()) {
					// IN参数
					myCmd.Parameters.Add("@cID", DbType.Int32).Value = intCat;

					// SELECT语句
					myCmd.CommandText = "SELECT COUNT(A.ID) FROM BT_Article AS A,BT_Member AS M,BT_Folder AS F "
						+ "WHERE M.ID=A.Author AND F.ID=A.Parent AND A.Secret=0 AND A.Parent=@cID";
					// The count and the page query share the same joins and the same @cID filter,
					// so Number is the folder's count of non-secret articles. A folder with no
					// such articles, or an unknown folder ID, returns an empty list with Number 0.
					oArtList.Number = Convert.ToInt32(myCmd.ExecuteScalar());
					if (oArtList.Number != 0) {
						// IN参数
						myCmd.Parameters.Add("@PerPG", DbType.Byte).Value = btePerPage;
						// Same 1-based paging arithmetic as SelectArticle(int, byte): page 2 with
						// 20 per page starts at row 20.
						myCmd.Parameters.Add("@CurPG", DbType.Int32).Value = (intCurPage-1)*btePerPage;

						myCmd.CommandText = "SELECT A.ID,A.Caption,A.Content,A.Explain,A.Publish,A.Locale,A.Labels,"
							+ "A.Correct,A.NumComm,A.NumView,A.Closed,A.Pinned,A.Recomm,M.Username,F.ID,F.Caption AS Forder,F.Locale AS FolderURL,A.AccCode "
							+ "FROM BT_Article AS A,BT_Member AS M,BT_Folder AS F WHERE M.ID=A.Author AND F.ID=A.Parent AND A.Secret=0 AND A.Parent=@cID "
							+ "ORDER BY A.Pinned DESC,A.Publish DESC LIMIT @PerPG OFFSET @CurPG";
						using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
							while (myReader.Read()) {
								oArtItem = new RecordItem();
								oArtItem.ID = myReader.GetInt32(0);
								oArtItem.Problem = myReader.GetString(1);
								oArtItem.Details = myReader.GetString(2);
								oArtItem.Extract = myReader.GetString(3);
								oArtItem.Publish = myReader.GetDateTime(4);
								oArtItem.Locale = myReader.GetString(5);
								oArtItem.Ticket = new TicketList();
								oArtItem.Ticket.Deserialize(myReader.GetString(6));
								oArtItem.Correct = myReader.GetString(7);
								oArtItem.NumComm = myReader.GetInt32(8);
								oArtItem.NumView = myReader.GetInt32(9);
								oArtItem.Closed = myReader.GetBoolean(10);
								oArtItem.Pinned = myReader.GetBoolean(11);
								oArtItem.Market = myReader.GetBoolean(12);
								oArtItem.Author = new AuthorItem();
								oArtItem.Author.UserName = myReader.GetString(13);
								oArtItem.Parent = new FolderItem();
								oArtItem.Parent.ID = myReader.GetInt32(14);
								oArtItem.Parent.Caption = myReader.GetString(15);
								oArtItem.Parent.Locale = myReader.GetString(16);
								oArtItem.AccCode = myReader.GetString(17);
								oArtList.Add(oArtItem);
							}
						}
					}
				}
			}

			return oArtList;
		}

		/// <summary>搜索文章并返回搜索编号</summary>
		/// <param name="oSearch">SearchItem</param>
		/// <returns>搜索编号</returns>
		public int SearchArticle(SearchItem oSearch)
		{
			// ID and Results are reset because this method fills them on every path. Numbers
			// changes only when a new search actually runs. The other SearchItem fields are the
			// search criteria and are only read.
			oSearch.ID = 0;
			oSearch.Results = string.Empty;
			bool bolIsDte = false;

			// These five values form the cache key. A stored BT_Search row is reused only when
			// keyword, folders, full-text flag, day limit and day direction all match exactly.
			SQLiteParameter[] myPara = new SQLiteParameter[5];
			myPara[0] = new SQLiteParameter("@sSearchs", DbType.String);
			myPara[0].Value = oSearch.Keyword;
			myPara[1] = new SQLiteParameter("@sFolders", DbType.String);
			myPara[1].Value = oSearch.Folders;
			myPara[2] = new SQLiteParameter("@sFulltxt", DbType.Boolean);
			myPara[2].Value = oSearch.Fulltxt;
			myPara[3] = new SQLiteParameter("@sDteLine", DbType.Int32);
			myPara[3].Value = oSearch.Dteline;
			myPara[4] = new SQLiteParameter("@sDtewith", DbType.Boolean);
			myPara[4].Value = oSearch.Dtewith;

			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				// The lookup, the possible delete of a stale entry, the new search and its INSERT
				// share this one transaction, committed once at the end.
				using (SQLiteTransaction myTran = myCnn.BeginTransaction()) {

					// 查询是否执行过搜索
					using (SQLiteCommand myCmd = myCnn.CreateCommand()) {
						myCmd.Parameters.AddRange(myPara);
						myCmd.CommandText = "SELECT ID,Publish FROM BT_Search "
							+ "WHERE Searchs=@sSearchs AND Folders=@sFolders "
							+ "AND Fulltxt=@sFulltxt AND Dteline=@sDteLine AND Dtewith=@sDtewith";
						using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
							if (myReader.Read()) {
								oSearch.ID = myReader.GetInt32(0);
								// Age is measured from the stored Publish up to oSearch.Publish,
								// which the caller supplies, not the current clock. TimeSpan.Days
								// truncates, so an entry goes stale only after three whole days. A
								// gap of 2 days 23 hours gives Days = 2 and the entry is kept; 3
								// days 1 hour gives Days = 3 and it is re-run.
								TimeSpan oSpan = new TimeSpan(oSearch.Publish.Ticks-myReader.GetDateTime(1).Ticks);
								bolIsDte = oSpan.Days>2;
							}
						}
						
						// 过期重新搜索
						if (oSearch.ID != 0) {
							if (bolIsDte) {
								SQLiteParameter myID = new SQLiteParameter("@sID", DbType.Int32);
								myID.Value = oSearch.ID;
								
								myCmd.Parameters.Add(myID);
								myCmd.CommandText = "DELETE FROM BT_Search WHERE ID=@sID";
								myCmd.ExecuteNonQuery();

								oSearch.ID = 0;
							}
						}
						
						// 执行搜索并纪录搜索结果
						if (oSearch.ID == 0) {
							// The search statement is built as text. ExecSQL and Folders are
							// condition text appended after Secret=0, so each has to be empty or
							// begin with a connector such as AND for the statement to parse.
							// Folders also serves as a plain parameter value in the cache key
							// above.
							StringBuilder oSQL = new StringBuilder("SELECT ID FROM BT_Article WHERE Secret=0");
							oSQL.Append(oSearch.ExecSQL);
							oSQL.Append(oSearch.Folders);
							// Dteline counts days, and a value of 0 or less adds no date
							// condition. Otherwise JULIANDAY('NOW') minus JULIANDAY(Publish) gives
							// the article's age in fractional days. Dtewith true keeps articles at
							// most Dteline days old; false keeps older ones. With Dteline 7, an
							// article 3.5 days old passes when Dtewith is true and fails when it
							// is false.
							if (oSearch.Dteline>0) {
								if (oSearch.Dtewith) {
									oSQL.AppendFormat(" AND JULIANDAY('NOW')-JULIANDAY(Publish)<={0}", oSearch.Dteline);
								} else {
									oSQL.AppendFormat(" AND JULIANDAY('NOW')-JULIANDAY(Publish)>{0}", oSearch.Dteline);
								}
							}
							oSQL.Append(" ORDER BY Publish DESC");
							
							// Results becomes a comma-separated ID list in newest-first order, and
							// Numbers their count. Three matches might give 12,9,4 and 3. An empty
							// result leaves Results empty and Numbers 0, and it is still stored.
							oSearch.Numbers = 0;
							string strComma = string.Empty;
							myCmd.CommandText = oSQL.ToString();
							using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
								while (myReader.Read()) {
									oSearch.Numbers += 1;
									// strComma is empty before the first ID and a comma after it,
									// so the list never has a leading or trailing comma.
									oSearch.Results = oSearch.Results + strComma + myReader.GetInt32(0).ToString();
									strComma = ",";
								}
							}
							
							SQLiteParameter[] myAddPara = new SQLiteParameter[5];
							myAddPara[0] = new SQLiteParameter("@sFiltSQL", DbType.String);
							myAddPara[0].Value = oSearch.FiltSQL;
							myAddPara[1] = new SQLiteParameter("@sResult", DbType.String);
							myAddPara[1].Value = oSearch.Results;
							myAddPara[2] = new SQLiteParameter("@sNumbers", DbType.String);
							myAddPara[2].Value = oSearch.Numbers;
							myAddPara[3] = new SQLiteParameter("@sPublish", DbType.String);
							// The stored timestamp uses the yyyy-MM-dd HH:mm:ss layout, the same
							// layout InsertArticle writes into BT_Article's Publish.
							myAddPara[3].Value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
							// The INSERT below spells the day limit @sDteline; names are matched case-sensitively.
							myAddPara[4] = new SQLiteParameter("@sDteline", DbType.Int32);
							myAddPara[4].Value = oSearch.Dteline;

							// The new parameters are added beside the five criteria parameters,
							// plus @sID if a stale row was deleted. The INSERT reuses the criteria
							// values by name, and unused names are ignored.
							myCmd.Parameters.AddRange(myAddPara);
							myCmd.CommandText = "INSERT INTO BT_Search(Searchs,FiltSQL,Folders,Results,Numbers,Fulltxt,Dteline,Dtewith,Publish) "
								+ "VALUES (@sSearchs,@sFiltSQL,@sFolders,@sResult,@sNumbers,@sFulltxt,@sDteline,@sDtewith,@sPublish)";
							myCmd.ExecuteNonQuery();
							
							// The new row's ID is taken as the highest ID in BT_Search, read
							// inside the same transaction straight after the INSERT.
							myCmd.CommandText = "SELECT ID FROM BT_Search ORDER BY ID DESC LIMIT 1";
							oSearch.ID = Convert.ToInt32(myCmd.ExecuteScalar());
						}
					}
					myTran.Commit();
				}
			}

			return oSearch.ID;
		}

		/// <summary>搜索文章并返回搜索结果</summary>
		/// <param name="intVar">搜索编号</param>
		/// <returns>SearchItem</returns>
		public SearchItem SearchArticle(int intVar)
		{
			SearchItem oSearch = new SearchItem();
			oSearch.ID = 0;
			SQLiteParameter myID = new SQLiteParameter("@ID", DbType.Int32, 4);
			myID.Value = intVar;
			
			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				using (SQLiteCommand myCmd = myCnn.CreateCommand()) {

					// IN参数
					myCmd.Parameters.Add(myID);

					// SELECT语句
					myCmd.CommandText = "SELECT ID,Numbers,Searchs,Results FROM BT_Search WHERE ID=@ID";
					// Loads a stored search by ID: Numbers, the keyword and the comma-separated
					// Results list that SearchArticle(string, int, byte) pages through. ID stays 0
					// when the row does not exist, for example after a stale entry has been
					// deleted and replaced.
					using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
						if (myReader.Read()) {
							oSearch.ID = myReader.GetInt32(0);
							oSearch.Numbers = myReader.GetInt32(1);
							oSearch.Keyword = myReader.GetString(2);
							oSearch.Results = myReader.GetString(3);
						}
					}
				}
			}

			return oSearch;
		}

		/// <summary>搜索文章并返回搜索结果</summary>
		/// <param name="strVar">文章ID组合</param>
		/// <param name="intCurPage">当前页</param>
		/// <param name="btePerPage">单页记录数</param>
		/// <returns>RecordList</returns>
		public RecordList SearchArticle(string strVar, int intCurPage, byte btePerPage)
		{
			RecordList oArtList = new RecordList();
			RecordItem oArtItem;

			SQLiteParameter[] myPara = new SQLiteParameter[2];
			myPara[0] = new SQLiteParameter("@CurPG", DbType.Int32, 4);
			myPara[0].Value = (intCurPage-1)*btePerPage;
			myPara[1] = new SQLiteParameter("@PerPG", DbType.Int32, 4);
			myPara[1].Value = btePerPage;
			
			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				using (SQLiteCommand myCmd = myCnn.CreateCommand()) {

					// IN参数
					myCmd.Parameters.AddRange(myPara);

					// SELECT语句
					myCmd.CommandText = string.Format("SELECT A.ID,A.Caption,A.Content,A.Explain,A.Publish,A.Locale,"
						+ "A.Labels,A.Correct,A.NumComm,A.NumView,A.Closed,A.Pinned,A.Recomm,M.Username,F.ID,"
						+ "F.Caption AS Forder,F.Locale AS FolderURL,A.AccCode "
						+ "FROM BT_Article AS A,BT_Member AS M,BT_Folder AS F WHERE M.ID=A.Author AND F.ID=A.Parent "
						+ "AND A.Secret=0 AND A.ID IN ({0}) ORDER BY A.Pinned DESC,A.Publish DESC LIMIT @PerPG OFFSET @CurPG", strVar);
					// strVar is placed inside IN (...) as text, so it is expected to be a
					// comma-separated list of numeric IDs, such as the Results of a stored search.
					// Rows are re-sorted by Pinned and Publish rather than kept in list order, and
					// secret articles are dropped even if listed. This method does not assign
					// Number; the total lives in the search's Numbers.
					using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
						while (myReader.Read()) {
							oArtItem = new RecordItem();
							oArtItem.ID = myReader.GetInt32(0);
							oArtItem.Problem = myReader.GetString(1);
							oArtItem.Details = myReader.GetString(2);
							oArtItem.Extract = myReader.GetString(3);
							oArtItem.Publish = myReader.GetDateTime(4);
							oArtItem.Locale = myReader.GetString(5);
							oArtItem.Ticket = new TicketList();
							oArtItem.Ticket.Deserialize(myReader.GetString(6));
							oArtItem.Correct = myReader.GetString(7);
							oArtItem.NumComm = myReader.GetInt32(8);
							oArtItem.NumView = myReader.GetInt32(9);
							oArtItem.Closed = myReader.GetBoolean(10);
							oArtItem.Pinned = myReader.GetBoolean(11);
							oArtItem.Market = myReader.GetBoolean(12);
							oArtItem.Author = new AuthorItem();
							oArtItem.Author.UserName = myReader.GetString(13);
							oArtItem.Parent = new FolderItem();
							oArtItem.Parent.ID = myReader.GetInt32(14);
							oArtItem.Parent.Caption = myReader.GetString(15);
							oArtItem.Parent.Locale = myReader.GetString(16);
							oArtItem.AccCode = myReader.GetString(17);
							oArtList.Add(oArtItem);
						}
					}
				}
			}

			return oArtList;
		}

		/// <summary>获取标签文章[前端]</summary>
		/// <param name="strLab">标签</param>
		/// <param name="intCurPage">当前页</param>
		/// <param name="btePerPage">记录数</param>
		/// <returns>RecordList</returns>
		public RecordList LabelsArticle(string strLab, int intCurPage, byte btePerPage)
		{
			// TicketItem here only holds the label's stored article list and post count. An empty
			// list and 0 stand for a label that does not exist.
			TicketItem oItem = new TicketItem();
			oItem.Article = string.Empty;
			oItem.NumPost = 0;
			
			RecordList oArtList = new RecordList();
			RecordItem oArtItem;
			
			SQLiteParameter myLab = new SQLiteParameter("@LabST", DbType.String);
			myLab.Value = strLab;

			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				using (SQLiteCommand myCmd = myCnn.CreateCommand()) {

					// IN参数
					myCmd.Parameters.Add(myLab);

					// SELECT语句
					myCmd.CommandText = "SELECT Article,NumPost FROM BT_Labels WHERE Caption=@LabST";
					using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
						if (myReader.Read()) {
							oItem.Article = myReader.GetString(0);
							oItem.NumPost = myReader.GetInt32(1);
						}
					}
					
					// Number is the label's stored NumPost, not a count of the rows the page query
					// can return, and the page query still filters out secret articles. An unknown
					// label, or a NumPost of 0, returns an empty list without a second query.
					oArtList.Number = oItem.NumPost;
					if (oItem.NumPost != 0) {
						
						SQLiteParameter[] myPara = new SQLiteParameter[2];
						myPara[0] = new SQLiteParameter("@CurPG", DbType.Int32, 4);
						myPara[0].Value = (intCurPage-1)*btePerPage;
						myPara[1] = new SQLiteParameter("@PerPG", DbType.Int32, 4);
						myPara[1].Value = btePerPage;
						
						myCmd.Parameters.AddRange(myPara);
						// The label's stored ID list is placed into IN (...) and paged with the
						// same 1-based OFFSET arithmetic as the other lists. The paging parameters
						// are added to the one already bound for the label lookup.
						myCmd.CommandText = string.Format("SELECT A.ID,A.Caption,A.Content,A.Explain,A.Publish,A.Locale,A.Labels,"
							+ "A.Correct,A.NumComm,A.NumView,A.Closed,A.Pinned,A.Recomm,M.Username,F.ID,F.Caption AS Forder,F.Locale AS FolderURL,A.AccCode "
							+ "FROM BT_Article AS A,BT_Member AS M,BT_Folder AS F WHERE M.ID=A.Author AND F.ID=A.Parent AND A.Secret=0 AND A.ID IN ({0}) "
							+ "ORDER BY A.Pinned DESC,A.Publish DESC LIMIT @PerPG OFFSET @CurPG", oItem.Article);
						using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
							while (myReader.Read()) {
								oArtItem = new RecordItem();
								oArtItem.ID = myReader.GetInt32(0);
								oArtItem.Problem = myReader.GetString(1);
								oArtItem.Details = myReader.GetString(2);
								oArtItem.Extract = myReader.GetString(3);
								oArtItem.Publish = myReader.GetDateTime(4);
								oArtItem.Locale = myReader.GetString(5);
								oArtItem.Ticket = new TicketList();
								oArtItem.Ticket.Deserialize(myReader.GetString(6));
								oArtItem.Correct = myReader.GetString(7);
								oArtItem.NumComm = myReader.GetInt32(8);
								oArtItem.NumView = myReader.GetInt32(9);
								oArtItem.Closed = myReader.GetBoolean(10);
								oArtItem.Pinned = myReader.GetBoolean(11);
								oArtItem.Market = myReader.GetBoolean(12);
								oArtItem.Author = new AuthorItem();
								oArtItem.Author.UserName = myReader.GetString(13);
								oArtItem.Parent = new FolderItem();
								oArtItem.Parent.ID = myReader.GetInt32(14);
								oArtItem.Parent.Caption = myReader.GetString(15);
								oArtItem.Parent.Locale = myReader.GetString(16);
								oArtItem.AccCode = myReader.GetString(17);
								oArtList.Add(oArtItem);
							}
						}
					}
				}
			}

			return oArtList;
		}

		/// <summary>获取年度文章[前端]</summary>
		/// <param name="intYear">年份</param>
		/// <param name="intCurPage">当前页</param>
		/// <param name="btePerPage">记录数</param>
		/// <returns>RecordList</returns>
		public RecordList PublicArticle(int intYear, int intCurPage, byte btePerPage)
		{
			// IN参数
			SQLiteParameter[] myPara = new SQLiteParameter[3];
			myPara[0] = new SQLiteParameter("@Year", DbType.String);
			// STRFTIME('%Y', Publish) yields the year as text, so the year is bound as a string
			// for a text comparison. All three parameters are bound before the count query, which
			// simply ignores the paging ones.
			myPara[0].Value = intYear.ToString();
			myPara[1] = new SQLiteParameter("@CurPG", DbType.Int32, 4);
			myPara[1].Value = (intCurPage-1)*btePerPage;
			myPara[2] = new SQLiteParameter("@PerPG", DbType.Int32, 4);
			myPara[2].Value = btePerPage;
			
			RecordList oArtList = new RecordList();
			RecordItem oArtItem;

			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				using (SQLiteCommand myCmd = myCnn.CreateCommand()) {

					// IN参数
					myCmd.Parameters.AddRange(myPara);

					// SELECT语句
					myCmd.CommandText = "SELECT COUNT(A.ID) FROM BT_Article AS A,BT_Member AS M,BT_Folder AS F "
						+ "WHERE M.ID=A.Author AND F.ID=A.Parent AND A.Secret=0 AND STRFTIME('%Y',A.Publish)=@Year";
					// The count and the page query share the same year filter and joins, so Number
					// matches the rows being paged. The page query runs only when Number is
					// non-zero.
					oArtList.Number = Convert.ToInt32(myCmd.ExecuteScalar());
					if (oArtList.Number != 0) {
						myCmd.CommandText = "SELECT A.ID,A.Caption,A.Content,A.Explain,A.Publish,A.Locale,A.Labels,A.Correct,A.NumComm,"
							+ "A.NumView,A.Closed,A.Pinned,A.Recomm,M.Username,F.ID,F.Caption AS Forder,F.Locale AS FolderURL,A.AccCode "
							+ "FROM BT_Article AS A,BT_Member AS M,BT_Folder AS F WHERE M.ID=A.Author AND F.ID=A.Parent AND A.Secret=0 "
							+ "AND STRFTIME('%Y',A.Publish)=@Year ORDER BY A.Pinned DESC,A.Publish DESC LIMIT @PerPG OFFSET @CurPG";
						using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
							while (myReader.Read()) {
								oArtItem = new RecordItem();
								oArtItem.ID = myReader.GetInt32(0);
								oArtItem.Problem = myReader.GetString(1);
								oArtItem.Details = myReader.GetString(2);
								oArtItem.Extract = myReader.GetString(3);
								oArtItem.Publish = myReader.GetDateTime(4);
								oArtItem.Locale = myReader.GetString(5);
								oArtItem.Ticket = new TicketList();
								oArtItem.Ticket.Deserialize(myReader.GetString(6));
								oArtItem.Correct = myReader.GetString(7);
								oArtItem.NumComm = myReader.GetInt32(8);
								oArtItem.NumView = myReader.GetInt32(9);
								oArtItem.Closed = myReader.GetBoolean(10);
								oArtItem.Pinned = myReader.GetBoolean(11);
								oArtItem.Market = myReader.GetBoolean(12);
								oArtItem.Author = new AuthorItem();
								oArtItem.Author.UserName = myReader.GetString(13);
								oArtItem.Parent = new FolderItem();
								oArtItem.Parent.ID = myReader.GetInt32(14);
								oArtItem.Parent.Caption = myReader.GetString(15);
								oArtItem.Parent.Locale = myReader.GetString(16);
								oArtItem.AccCode = myReader.GetString(17);
								oArtList.Add(oArtItem);
							}
						}
					}
				}
			}

			return oArtList;
		}

		/// <summary>获取月份文章[前端]</summary>
		/// <param name="intYear">年份</param>
		/// <param name="intMonth">月份</param>
		/// <param name="intCurPage">当前页</param>
		/// <param name="btePerPage">记录数</param>
		/// <returns>RecordList</returns>
		public RecordList PublicArticle(int intYear, int intMonth, int intCurPage, byte btePerPage)
		{
			// IN参数
			SQLiteParameter[] myPara = new SQLiteParameter[4];
			myPara[0] = new SQLiteParameter("@Year", DbType.String);
			myPara[0].Value = intYear.ToString();
			myPara[1] = new SQLiteParameter("@Month", DbType.String);
			// STRFTIME('%m') returns a two-digit month, so the month is left-padded: 3 becomes 03.
			// Without padding, single-digit months would never match.
			myPara[1].Value = intMonth.ToString().PadLeft(2,'0');
			myPara[2] = new SQLiteParameter("@CurPG", DbType.Int32, 4);
			myPara[2].Value = (intCurPage-1)*btePerPage;
			myPara[3] = new SQLiteParameter("@PerPG", DbType.Int32, 4);
			myPara[3].Value = btePerPage;
			
			RecordList oArtList = new RecordList();
			RecordItem oArtItem;

			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				using (SQLiteCommand myCmd = myCnn.CreateCommand()) {

					// IN参数
					myCmd.Parameters.AddRange(myPara);

					// SELECT语句
					myCmd.CommandText = "SELECT COUNT(A.ID) FROM BT_Article AS A,BT_Member AS M,BT_Folder AS F "
						+ "WHERE M.ID=A.Author AND F.ID=A.Parent AND A.Secret=0 AND STRFTIME('%Y',A.Publish)=@Year AND STRFTIME('%m',A.Publish)=@Month";
					oArtList.Number = Convert.ToInt32(myCmd.ExecuteScalar());
					if (oArtList.Number != 0) {
						myCmd.CommandText = "SELECT A.ID,A.Caption,A.Content,A.Explain,A.Publish,A.Locale,A.Labels,A.Correct,A.NumComm,"
							+ "A.NumView,A.Closed,A.Pinned,A.Recomm,M.Username,F.ID,F.Caption AS Forder,F.Locale AS FolderURL,A.AccCode "
							+ "FROM BT_Article AS A,BT_Member AS M,BT_Folder AS F WHERE M.ID=A.Author AND F.ID=A.Parent AND A.Secret=0 "
							+ "AND STRFTIME('%Y',A.Publish)=@Year AND STRFTIME('%m',A.Publish)=@Month ORDER BY A.Pinned DESC,A.Publish DESC LIMIT @PerPG OFFSET @CurPG";
						using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
							while (myReader.Read()) {
								oArtItem = new RecordItem();
								oArtItem.ID = myReader.GetInt32(0);
								oArtItem.Problem = myReader.GetString(1);
								oArtItem.Details = myReader.GetString(2);
								oArtItem.Extract = myReader.GetString(3);
								oArtItem.Publish = myReader.GetDateTime(4);
								oArtItem.Locale = myReader.GetString(5);
								oArtItem.Ticket = new TicketList();
								oArtItem.Ticket.Deserialize(myReader.GetString(6));
								oArtItem.Correct = myReader.GetString(7);
								oArtItem.NumComm = myReader.GetInt32(8);
								oArtItem.NumView = myReader.GetInt32(9);
								oArtItem.Closed = myReader.GetBoolean(10);
								oArtItem.Pinned = myReader.GetBoolean(11);
								oArtItem.Market = myReader.GetBoolean(12);
								oArtItem.Author = new AuthorItem();
								oArtItem.Author.UserName = myReader.GetString(13);
								oArtItem.Parent = new FolderItem();
								oArtItem.Parent.ID = myReader.GetInt32(14);
								oArtItem.Parent.Caption = myReader.GetString(15);
								oArtItem.Parent.Locale = myReader.GetString(16);
								oArtItem.AccCode = myReader.GetString(17);
								oArtList.Add(oArtItem);
							}
						}
					}
				}
			}

			return oArtList;
		}

		/// <summary>获取指定天数文章[前端]</summary>
		/// <param name="intYear">年份</param>
		/// <param name="intMonth">月份</param>
		/// <param name="intDay">天数</param>
		/// <param name="intCurPage">当前页</param>
		/// <param name="btePerPage">记录数</param>
		/// <returns>RecordList</returns>
		public RecordList PublicArticle(int intYear, int intMonth, int intDay, int intCurPage, byte btePerPage)
		{
			// IN参数
			SQLiteParameter[] myPara = new SQLiteParameter[5];
			myPara[0] = new SQLiteParameter("@Year", DbType.String);
			myPara[0].Value = intYear.ToString();
			myPara[1] = new SQLiteParameter("@Month", DbType.String);
			myPara[1].Value = intMonth.ToString().PadLeft(2,'0');
			myPara[2] = new SQLiteParameter("@Day", DbType.String);
			// The day is padded the same way, so 7 becomes 07 to match STRFTIME('%d'). Year, month
			// and day must all match, so the list covers one calendar day.
			myPara[2].Value = intDay.ToString().PadLeft(2,'0');
			myPara[3] = new SQLiteParameter("@CurPG", DbType.Int32, 4);
			myPara[3].Value = (intCurPage-1)*btePerPage;
			myPara[4] = new SQLiteParameter("@PerPG", DbType.Int32, 4);
			myPara[4].Value = btePerPage;
			
			RecordList oArtList = new RecordList();
			RecordItem oArtItem;

			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				using (SQLiteCommand myCmd = myCnn.CreateCommand()) {

					// IN参数
					myCmd.Parameters.AddRange(myPara);

					// SELECT语句
					myCmd.CommandText = "SELECT COUNT(A.ID) FROM BT_Article AS A,BT_Member AS M,BT_Folder AS F "
						+ "WHERE M.ID=A.Author AND F.ID=A.Parent AND A.Secret=0 AND STRFTIME('%Y',A.Publish)=@Year "
						+ "AND STRFTIME('%m',A.Publish)=@Month AND STRFTIME('%d',A.Publish)=@Day";
					oArtList.Number = Convert.ToInt32(myCmd.ExecuteScalar());
					if (oArtList.Number != 0) {
						myCmd.CommandText = "SELECT A.ID,A.Caption,A.Content,A.Explain,A.Publish,A.Locale,A.Labels,A.Correct,A.NumComm,"
							+ "A.NumView,A.Closed,A.Pinned,A.Recomm,M.Username,F.ID,F.Caption AS Forder,F.Locale AS FolderURL,A.AccCode "
							+ "FROM BT_Article AS A,BT_Member AS M,BT_Folder AS F WHERE M.ID=A.Author AND F.ID=A.Parent AND A.Secret=0 "
							+ "AND STRFTIME('%Y',A.Publish)=@Year AND STRFTIME('%m',A.Publish)=@Month AND STRFTIME('%d',A.Publish)=@Day "
							+ "ORDER BY A.Pinned DESC,A.Publish DESC LIMIT @PerPG OFFSET @CurPG";
						using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
							while (myReader.Read()) {
								oArtItem = new RecordItem();
								oArtItem.ID = myReader.GetInt32(0);
								oArtItem.Problem = myReader.GetString(1);
								oArtItem.Details = myReader.GetString(2);
								oArtItem.Extract = myReader.GetString(3);
								oArtItem.Publish = myReader.GetDateTime(4);
								oArtItem.Locale = myReader.GetString(5);
								oArtItem.Ticket = new TicketList();
								oArtItem.Ticket.Deserialize(myReader.GetString(6));
								oArtItem.Correct = myReader.GetString(7);
								oArtItem.NumComm = myReader.GetInt32(8);
								oArtItem.NumView = myReader.GetInt32(9);
								oArtItem.Closed = myReader.GetBoolean(10);
								oArtItem.Pinned = myReader.GetBoolean(11);
								oArtItem.Market = myReader.GetBoolean(12);
								oArtItem.Author = new AuthorItem();
								oArtItem.Author.UserName = myReader.GetString(13);
								oArtItem.Parent = new FolderItem();
								oArtItem.Parent.ID = myReader.GetInt32(14);
								oArtItem.Parent.Caption = myReader.GetString(15);
								oArtItem.Parent.Locale = myReader.GetString(16);
								oArtItem.AccCode = myReader.GetString(17);
								oArtList.Add(oArtItem);
							}
						}
					}
				}
			}

			return oArtList;
		}

		/// <summary>验证发布时间是否重复</summary>
		/// <param name="dteVal">发布时间</param>
		/// <returns>true:不重复或参数有误;false:重复</returns>
		public bool ValidatePublish(DateTime dteVal)
		{
			int i = 0;
			SQLiteParameter myPublish = new SQLiteParameter("@Publish", DbType.String);
			// Publish is compared as text, so the value is formatted in the yyyy-MM-dd HH:mm:ss
			// layout that InsertArticle and UpdateArticle store. Fractional seconds are dropped,
			// so any stored value within the same second counts as a match.
			myPublish.Value = dteVal.ToString("yyyy-MM-dd HH:mm:ss");
			
			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				using (SQLiteCommand myCmd = myCnn.CreateCommand()) {
					myCmd.Parameters.Add(myPublish);
					myCmd.CommandText = "SELECT COUNT(ID) FROM BT_Article WHERE Publish=@Publish";
					i = Convert.ToInt32(myCmd.ExecuteScalar());
				}
			}

			// True only when no article, secret or not, has exactly this timestamp.
			return i==0;
		}

		/// <summary>验证发布时间是否重复</summary>
		/// <param name="intVal">文章ID</param>
		/// <param name="dteVal">发布时间</param>
		/// <returns>true:不重复或参数有误;false:重复</returns>
		public bool ValidatePublish(int intVal, DateTime dteVal)
		{
			int i = 0;
			SQLiteParameter[] myPara = new SQLiteParameter[2];
			myPara[0] = new SQLiteParameter("@ID", DbType.Int32, 4);
			myPara[0].Value = intVal;
			myPara[1] = new SQLiteParameter("@Publish", DbType.String);
			myPara[1].Value = dteVal.ToString("yyyy-MM-dd HH:mm:ss");
			
			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				using (SQLiteCommand myCmd = myCnn.CreateCommand()) {
					myCmd.Parameters.AddRange(myPara);
					// Same test, but the article being edited is ignored via ID<>@ID. Saving an
					// article with its own unchanged Publish therefore still returns true.
					myCmd.CommandText = "SELECT COUNT(ID) FROM BT_Article WHERE ID<>@ID AND Publish=@Publish";
					i = Convert.ToInt32(myCmd.ExecuteScalar());
				}
			}

			return i==0;
		}

		/// <summary>获取文章推荐列表[前端]</summary>
		/// <param name="intCurPage">当前页</param>
		/// <param name="btePerPage">记录数</param>
		/// <returns>RecordList</returns>
		public RecordList RecommArticle(int intCurPage, byte btePerPage)
		{
			RecordList oArtList = new RecordList();
			RecordItem oArtItem;

			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				using (SQLiteCommand myCmd = myCnn.CreateCommand()) {
					// Only articles with Recomm=1 are counted and listed. Apart from that it
					// follows SelectArticle(int, byte): count first, then the page query with
					// Pinned first and newest Publish next.
					myCmd.CommandText = "SELECT COUNT(A.ID) FROM BT_Article AS A,BT_Member AS M,BT_Folder AS F "
					+ "WHERE M.ID=A.Author AND F.ID=A.Parent AND A.Secret=0 AND A.Recomm=1";
					oArtList.Number = Convert.ToInt32(myCmd.ExecuteScalar());
					if (oArtList.Number != 0) {
						// IN参数
						SQLiteParameter[] myPara = new SQLiteParameter[2];
						myPara[0] = new SQLiteParameter("@PerPG", DbType.Byte, 1);
						myPara[0].Value = btePerPage;
						myPara[1] = new SQLiteParameter("@CurPG", DbType.Int32, 4);
						// Page offset as elsewhere: page 1 gives offset 0, and page 4 with 5 per
						// page gives 15.
						myPara[1].Value = (intCurPage-1)*btePerPage;
						myCmd.Parameters.AddRange(myPara);

						// SELECT语句
						myCmd.CommandText = "SELECT A.ID,A.Caption,A.Content,A.Explain,A.Publish,A.Locale,A.Labels,A.Correct,"
							+ "A.NumComm,A.NumView,A.Closed,A.Pinned,A.Recomm,M.Username,F.ID,F.Caption AS Forder,F.Locale AS FolderURL,A.AccCode "
							+ "FROM BT_Article AS A,BT_Member AS M,BT_Folder AS F WHERE M.ID=A.Author AND F.ID=A.Parent "
							+ "AND A.Secret=0 AND A.Recomm=1 ORDER BY A.Pinned DESC,A.Publish DESC LIMIT @PerPG OFFSET @CurPG";
						using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
							while (myReader.Read()) {
								oArtItem = new RecordItem();
								oArtItem.ID = myReader.GetInt32(0);
								oArtItem.Problem = myReader.GetString(1);
								oArtItem.Details = myReader.GetString(2);
								oArtItem.Extract = myReader.GetString(3);
								oArtItem.Publish = myReader.GetDateTime(4);
								oArtItem.Locale = myReader.GetString(5);
								oArtItem.Ticket = new TicketList();
								oArtItem.Ticket.Deserialize(myReader.GetString(6));
								oArtItem.Correct = myReader.GetString(7);
								oArtItem.NumComm = myReader.GetInt32(8);
								oArtItem.NumView = myReader.GetInt32(9);
								oArtItem.Closed = myReader.GetBoolean(10);
								oArtItem.Pinned = myReader.GetBoolean(11);
								oArtItem.Market = myReader.GetBoolean(12);
								oArtItem.Author = new AuthorItem();
								oArtItem.Author.UserName = myReader.GetString(13);
								oArtItem.Parent = new FolderItem();
								oArtItem.Parent.ID = myReader.GetInt32(14);
								oArtItem.Parent.Caption = myReader.GetString(15);
								oArtItem.Parent.Locale = myReader.GetString(16);
								oArtItem.AccCode = myReader.GetString(17);
								oArtList.Add(oArtItem);
							}
						}
					}
				}
			}

			return oArtList;
		}

		/// <summary>获取文章列表[输出面板]</summary>
		/// <param name="bteGetNums">获取记录数</param>
		/// <returns>RecordList</returns>
		public RecordList RecentArticlePan(byte bteGetNums)
		{
			RecordList oArtList = new RecordList();
			RecordItem oArtItem;

			SQLiteParameter myPerPG = new SQLiteParameter("@PerPG", DbType.Byte, 1);
			myPerPG.Value = bteGetNums;

			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				using (SQLiteCommand myCmd = myCnn.CreateCommand()) {
					myCmd.Parameters.Add(myPerPG);

					myCmd.CommandText = "SELECT A.ID,A.Locale,A.Caption,A.Labels,A.Publish,M.ID,M.Username,F.ID,F.Caption "
						+ "FROM BT_Article AS A,BT_Member AS M,BT_Folder AS F "
						+ "WHERE F.ID = A.Parent AND M.ID = A.Author AND A.Secret=0 "
						+ "ORDER BY A.Publish DESC LIMIT @PerPG";
					// A fixed-size list with no count and no offset: the bteGetNums newest
					// non-secret articles by Publish, ignoring Pinned. Only ID, Locale, title,
					// labels, Publish, author and folder are read.
					using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
						while (myReader.Read()) {
							oArtItem = new RecordItem();
							oArtItem.ID = myReader.GetInt32(0);
							oArtItem.Locale = myReader.GetString(1);
							oArtItem.Problem = myReader.GetString(2);
							oArtItem.Ticket = new TicketList();
							oArtItem.Ticket.Deserialize(myReader.GetString(3));
							oArtItem.Publish = myReader.GetDateTime(4);
							oArtItem.Author = new AuthorItem();
							oArtItem.Author.ID = myReader.GetInt32(5);
							oArtItem.Author.UserName = myReader.GetString(6);
							oArtItem.Parent = new FolderItem();
							oArtItem.Parent.ID = myReader.GetInt32(7);
							oArtItem.Parent.Caption = myReader.GetString(8);
							oArtList.Add(oArtItem);
						}
					}
				}
			}

			return oArtList;
		}

		/// <summary>获取文章列表[输出面板]</summary>
		/// <param name="bteGetNums">获取记录数</param>
		/// <returns>RecordList</returns>
		public RecordList RecommArticlePan(byte bteGetNums)
		{
			RecordList oArtList = new RecordList();
			RecordItem oArtItem;

			SQLiteParameter myPerPG = new SQLiteParameter("@PerPG", DbType.Byte, 1);
			myPerPG.Value = bteGetNums;

			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				using (SQLiteCommand myCmd = myCnn.CreateCommand()) {
					myCmd.Parameters.Add(myPerPG);

					myCmd.CommandText = "SELECT A.ID,A.Locale,A.Caption,A.Labels,A.Publish,M.ID,M.Username,F.ID,F.Caption "
						+ "FROM BT_Article AS A,BT_Member AS M,BT_Folder AS F "
						+ "WHERE F.ID = A.Parent AND M.ID = A.Author AND A.Secret=0 AND A.Recomm = 1 "
						+ "ORDER BY A.Publish DESC LIMIT @PerPG";
					// Same as RecentArticlePan, restricted to articles with Recomm = 1.
					using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
						while (myReader.Read()) {
							oArtItem = new RecordItem();
							oArtItem.ID = myReader.GetInt32(0);
							oArtItem.Locale = myReader.GetString(1);
							oArtItem.Problem = myReader.GetString(2);
							oArtItem.Ticket = new TicketList();
							oArtItem.Ticket.Deserialize(myReader.GetString(3));
							oArtItem.Publish = myReader.GetDateTime(4);
							oArtItem.Author = new AuthorItem();
							oArtItem.Author.ID = myReader.GetInt32(5);
							oArtItem.Author.UserName = myReader.GetString(6);
							oArtItem.Parent = new FolderItem();
							oArtItem.Parent.ID = myReader.GetInt32(7);
							oArtItem.Parent.Caption = myReader.GetString(8);
							oArtList.Add(oArtItem);
						}
					}
				}
			}

			return oArtList;
		}

		/// <summary>获取RSS文章列表</summary>
		/// <param name="bteGetNums">记录数</param>
		/// <returns>RecordList</returns>
		public RecordList FeedrssArticle(byte bteGetNums)
		{
			RecordList oArtList = new RecordList();
			RecordItem oArtItem;

			SQLiteParameter myPerPG = new SQLiteParameter("@PerPG", DbType.Byte, 1);
			myPerPG.Value = bteGetNums;

			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				using (SQLiteCommand myCmd = myCnn.CreateCommand()) {
					myCmd.Parameters.Add(myPerPG);

					myCmd.CommandText = "SELECT A.ID,A.Locale,A.Caption,SUBSTR(A.Grabble,1,300),A.Content,A.Publish,M.UserName,M.UserMail,F.Caption AS Folder "
						+ "FROM BT_Article AS A,BT_Folder AS F,BT_Member AS M WHERE M.ID=A.Author AND F.ID=A.Parent AND A.Secret=0 "
						+ "AND LENGTH(A.AccCode) = 0 ORDER BY A.Publish DESC LIMIT @PerPG";
					// Articles with a non-empty AccCode are left out, as are secret ones. SUBSTR
					// keeps only the first 300 characters of Grabble, while Details still receives
					// the full Content. Author name and mail and the folder caption come from the
					// joins.
					using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
						while (myReader.Read()) {
							oArtItem = new RecordItem();
							oArtItem.ID = myReader.GetInt32(0);
							oArtItem.Locale = myReader.GetString(1);
							oArtItem.Problem = myReader.GetString(2);
							oArtItem.Grabble = myReader.GetString(3);
							oArtItem.Details = myReader.GetString(4);
							oArtItem.Publish = myReader.GetDateTime(5);
							oArtItem.Author = new AuthorItem();
							oArtItem.Author.UserName = myReader.GetString(6);
							oArtItem.Author.UserMail = myReader.GetString(7);
							oArtItem.Parent = new FolderItem();
							oArtItem.Parent.Caption = myReader.GetString(8);
							oArtList.Add(oArtItem);
						}
					}
				}
			}

			return oArtList;
		}

		/// <summary>获取RSS文章列表</summary>
		/// <param name="intCatID">栏目ID</param>
		/// <param name="bteGetNums">记录数</param>
		/// <returns>RecordList</returns>
		public RecordList FeedrssArticle(int intCatID, byte bteGetNums)
		{
			RecordList oArtList = new RecordList();
			RecordItem oArtItem;

			SQLiteParameter[] myPara = new SQLiteParameter[2];
			myPara[0] = new SQLiteParameter("@PerPG", DbType.Byte, 1);
			myPara[0].Value = bteGetNums;
			myPara[1] = new SQLiteParameter("@Parent", DbType.Int32, 4);
			myPara[1].Value = intCatID;

			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				using (SQLiteCommand myCmd = myCnn.CreateCommand()) {
					myCmd.Parameters.AddRange(myPara);

					// Per-folder variant. It adds A.Parent=@Parent and does not select the
					// author's UserName, so Author carries only UserMail and the column indexes
					// from UserMail onward sit one lower than in the overload above.
					myCmd.CommandText = "SELECT A.ID,A.Locale,A.Caption,SUBSTR(A.Grabble,1,300),A.Content,A.Publish,M.UserMail,F.Caption AS Folder "
						+ "FROM BT_Article AS A,BT_Folder AS F,BT_Member AS M WHERE M.ID=A.Author AND F.ID=A.Parent AND A.Secret=0 "
						+ "AND LENGTH(A.AccCode) = 0 AND A.Parent=@Parent ORDER BY A.Publish DESC LIMIT @PerPG";
					using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
						while (myReader.Read()) {
							oArtItem = new RecordItem();
							oArtItem.ID = myReader.GetInt32(0);
							oArtItem.Locale = myReader.GetString(1);
							oArtItem.Problem = myReader.GetString(2);
							oArtItem.Grabble = myReader.GetString(3);
							oArtItem.Details = myReader.GetString(4);
							oArtItem.Publish = myReader.GetDateTime(5);
							oArtItem.Author = new AuthorItem();
							oArtItem.Author.UserMail = myReader.GetString(6);
							oArtItem.Parent = new FolderItem();
							oArtItem.Parent.Caption = myReader.GetString(7);
							oArtList.Add(oArtItem);
						}
					}
				}
			}

			return oArtList;
		}

		/// <summary>获取XMLRPC列表</summary>
		/// <param name="intGetNums">记录数</param>
		/// <param name="intUserID">用户ID</param>
		/// <returns>RecordList</returns>
		public RecordList XMLRPCArticle(int intGetNums, int intUserID)
		{
			RecordList oArtList = new RecordList();
			RecordItem oArtItem;
			
			SQLiteParameter[] myPara = new SQLiteParameter[2];
			myPara[0] = new SQLiteParameter("@PerPG", DbType.Int32, 4);
			myPara[0].Value = intGetNums;
			myPara[1] = new SQLiteParameter("@MemID", DbType.Int32, 4);
			myPara[1].Value = intUserID;

			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				using (SQLiteCommand myCmd = myCnn.CreateCommand()) {
					// IN参数
					myCmd.Parameters.AddRange(myPara);

					// SELECT语句
					myCmd.CommandText = "SELECT A.ID,A.Locale,A.Caption,A.Publish,A.Content,M.ID,M.Username,F.ID AS FID,F.Caption AS FCP "
						+ "FROM BT_Article AS A,BT_Folder AS F,BT_Member AS M,BT_Member AS U "
						+ "WHERE F.ID = A.Parent AND M.ID = A.Author AND U.ID=@MemID AND (U.Grade=2 OR (U.Grade=1 AND A.Author=U.ID)) "
						+ "ORDER BY A.Publish DESC LIMIT @PerPG";
					// No Secret or AccCode filter applies: every article the member may manage
					// under the Grade rule is included, newest first. U is the requesting member
					// and M the author. Unlike the byte counts of the other short lists,
					// intGetNums is an int.
					using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
						while (myReader.Read()) {
							oArtItem = new RecordItem();
							oArtItem.ID = myReader.GetInt32(0);
							oArtItem.Locale = myReader.GetString(1);
							oArtItem.Problem = myReader.GetString(2);
							oArtItem.Publish = myReader.GetDateTime(3);
							oArtItem.Details = myReader.GetString(4);
							oArtItem.Author = new AuthorItem();
							oArtItem.Author.ID = myReader.GetInt32(5);
							oArtItem.Author.UserName = myReader.GetString(6);
							oArtItem.Parent = new FolderItem();
							oArtItem.Parent.ID = myReader.GetInt32(7);
							oArtItem.Parent.Caption = myReader.GetString(8);
							oArtList.Add(oArtItem);
						}
					}
				}
			}

			return oArtList;
		}

		/// <summary>添加文章并且返回文章ID</summary>
		/// <param name="oArtItem">RecordItem</param>
		/// <returns>文章ID</returns>
		public int InsertArticle(RecordItem oArtItem)
		{
			// All fifteen values are bound before the connection opens. Correct, NumComm and
			// NumView are not part of this INSERT, so those columns are not written here.
			SQLiteParameter[] myPara = new SQLiteParameter[15];
			myPara[0] = new SQLiteParameter("@Author", DbType.Int32, 4);
			// oArtItem.Author, Parent and Ticket are dereferenced directly, so all three must be
			// set before the call.
			myPara[0].Value = oArtItem.Author.ID;
			myPara[1] = new SQLiteParameter("@Parent", DbType.Int32, 4);
			myPara[1].Value = oArtItem.Parent.ID;
			myPara[2] = new SQLiteParameter("@Caption", DbType.String, 60);
			myPara[2].Value = oArtItem.Problem;
			myPara[3] = new SQLiteParameter("@Labels", DbType.String);
			// The Serialize output becomes the Labels text that every reader in this class passes
			// back to Deserialize.
			myPara[3].Value = oArtItem.Ticket.Serialize();
			myPara[4] = new SQLiteParameter("@Secret", DbType.Boolean);
			myPara[4].Value = oArtItem.Secret;
			myPara[5] = new SQLiteParameter("@Pinned", DbType.Boolean);
			myPara[5].Value = oArtItem.Pinned;
			myPara[6] = new SQLiteParameter("@Recomm", DbType.Boolean);
			myPara[6].Value = oArtItem.Market;
			myPara[7] = new SQLiteParameter("@Closed", DbType.Boolean);
			myPara[7].Value = oArtItem.Closed;
			myPara[8] = new SQLiteParameter("@Content", DbType.String);
			myPara[8].Value = oArtItem.Details;
			myPara[9] = new SQLiteParameter("@Grabble", DbType.String);
			myPara[9].Value = oArtItem.Grabble;
			myPara[10] = new SQLiteParameter("@Explain", DbType.String);
			myPara[10].Value = oArtItem.Extract;
			myPara[11] = new SQLiteParameter("@Locale", DbType.String, 50);
			myPara[11].Value = oArtItem.Locale;
			myPara[12] = new SQLiteParameter("@Address", DbType.String, 20);
			myPara[12].Value = oArtItem.Address;
			myPara[13] = new SQLiteParameter("@Publish", DbType.String);
			// Publish is stored as text in yyyy-MM-dd HH:mm:ss form. ValidatePublish and the
			// search cache rely on this same layout.
			myPara[13].Value = oArtItem.Publish.ToString("yyyy-MM-dd HH:mm:ss");
			myPara[14] = new SQLiteParameter("@AccCode", DbType.String, 12);
			myPara[14].Value = oArtItem.AccCode;

			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				using (SQLiteTransaction myTran = myCnn.BeginTransaction()) {
					using (SQLiteCommand myCmd = myCnn.CreateCommand()) {
						myCmd.Parameters.AddRange(myPara);
						myCmd.CommandText = "INSERT INTO BT_Article(Author,Parent,Locale,Labels,Secret,Pinned,Closed,"
							+ "Recomm,Caption,Content,Grabble,Explain,Publish,Address,AccCode) "
							+ "VALUES (@Author,@Parent,@Locale,@Labels,@Secret,@Pinned,@Closed,@Recomm,@Caption,"
							+ "@Content,@Grabble,@Explain,@Publish,@Address,@AccCode)";
						myCmd.ExecuteNonQuery();

						// The new article's ID is read back as the highest ID in BT_Article, on
						// the same connection and inside the transaction.
						myCmd.CommandText = "SELECT ID FROM BT_Article ORDER BY ID DESC LIMIT 1";
						using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
							if (myReader.Read()) {
								oArtItem.ID = myReader.GetInt32(0);
							}
						}
						
						// The three NumPost counters for member, folder and site are raised only
						// once an ID is known. The BT_Setting update has no WHERE clause, so it
						// raises every row of that table.
						if (oArtItem.ID != 0) {
							myCmd.CommandText = "UPDATE BT_Member SET NumPost=NumPost+1 WHERE ID=@Author";
							myCmd.ExecuteNonQuery();
	
							myCmd.CommandText = "UPDATE BT_Folder SET NumPost=NumPost+1 WHERE ID=@Parent";
							myCmd.ExecuteNonQuery();
		
							myCmd.CommandText = "UPDATE BT_Setting SET NumPost=NumPost+1";
							myCmd.ExecuteNonQuery();
						}
					}
					myTran.Commit();
				}
			}

			// Label references are updated after the commit, in a separate call. The new label set
			// is passed with an empty old set, so every label of the new article counts as added.
			// If RefersLabels fails, the article and its counters are already saved.
			if (oArtItem.ID != 0) {
				TicketData oRefData = new TicketData();
				oRefData.RefersLabels(oArtItem.ID, oArtItem.Ticket, new TicketList());
			}

			return oArtItem.ID;
		}

		/// <summary>更新文章并且返回文章ID</summary>
		/// <param name="oArtItem">RecordItem</param>
		/// <returns>文章ID</returns>
		public int UpdateArticle(RecordItem oArtItem)
		{
			// myArt holds the stored version of the article (ID, old Parent, old labels), read
			// before the update. It drives the folder counter adjustment and the label comparison
			// afterward.
			RecordItem myArt = new RecordItem();
			myArt.ID = 0;
			SQLiteParameter myID = new SQLiteParameter("@ID", DbType.Int32, 4);
			myID.Value = oArtItem.ID;

			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				using (SQLiteTransaction myTran = myCnn.BeginTransaction()) {
					using (SQLiteCommand myCmd = myCnn.CreateCommand()) {
						
						myCmd.Parameters.Add(myID);
						myCmd.CommandText = "SELECT ID,Parent,Labels FROM BT_Article WHERE ID=@ID";
						using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
							if (myReader.Read()) {
								myArt.ID = myReader.GetInt32(0);
								myArt.Parent = new FolderItem();
								myArt.Parent.ID = myReader.GetInt32(1);
								myArt.Ticket = new TicketList();
								myArt.Ticket.Deserialize(myReader.GetString(2));
							}
						}

						// An unknown ID skips every write. The method then returns 0 and
						// RefersLabels is not called.
						if (myArt.ID != 0) {
							SQLiteParameter myParent = new SQLiteParameter("@Parent", DbType.Int32, 4);
							myParent.Value = oArtItem.Parent.ID;
							myCmd.Parameters.Add(myParent);
							
							// Folder counters move only when the parent changes. Moving from
							// folder 4 to folder 7 lowers folder 4's NumPost by one and raises
							// folder 7's by one. Member and site counters stay as they are.
							if (oArtItem.Parent.ID != myArt.Parent.ID) {
								SQLiteParameter myOldPar = new SQLiteParameter("@OldParent", DbType.Int32, 4);
								myOldPar.Value = myArt.Parent.ID;
								
								myCmd.Parameters.Add(myOldPar);
								myCmd.CommandText = "UPDATE BT_Folder SET NumPost=NumPost-1 WHERE ID=@OldParent";
								myCmd.ExecuteNonQuery();

								myCmd.CommandText = "UPDATE BT_Folder SET NumPost=NumPost+1 WHERE ID=@Parent";
								myCmd.ExecuteNonQuery();
							}
							
							// Every editable column is overwritten from oArtItem, so the caller
							// must supply full values, not only the changed ones. Correct is
							// written here even though InsertArticle does not write it.
							SQLiteParameter[] myPara = new SQLiteParameter[14];
							myPara[0] = new SQLiteParameter("@Caption", DbType.String, 60);
							myPara[0].Value = oArtItem.Problem;
							myPara[1] = new SQLiteParameter("@Labels", DbType.String);
							myPara[1].Value = oArtItem.Ticket.Serialize();
							myPara[2] = new SQLiteParameter("@Secret", DbType.Boolean);
							myPara[2].Value = oArtItem.Secret;
							myPara[3] = new SQLiteParameter("@Pinned", DbType.Boolean);
							myPara[3].Value = oArtItem.Pinned;
							myPara[4] = new SQLiteParameter("@Recomm", DbType.Boolean);
							myPara[4].Value = oArtItem.Market;
							myPara[5] = new SQLiteParameter("@Closed", DbType.Boolean);
							myPara[5].Value = oArtItem.Closed;
							myPara[6] = new SQLiteParameter("@Content", DbType.String);
							myPara[6].Value = oArtItem.Details;
							myPara[7] = new SQLiteParameter("@Grabble", DbType.String);
							myPara[7].Value = oArtItem.Grabble;
							myPara[8] = new SQLiteParameter("@Explain", DbType.String);
							myPara[8].Value = oArtItem.Extract;
							myPara[9] = new SQLiteParameter("@Locale", DbType.String, 50);
							myPara[9].Value = oArtItem.Locale;
							myPara[10] = new SQLiteParameter("@Correct", DbType.String, 255);
							myPara[10].Value = oArtItem.Correct;
							myPara[11] = new SQLiteParameter("@Address", DbType.String, 20);
							myPara[11].Value = oArtItem.Address;
							myPara[12] = new SQLiteParameter("@Publish", DbType.String);
							myPara[12].Value = oArtItem.Publish.ToString("yyyy-MM-dd HH:mm:ss");
							myPara[13] = new SQLiteParameter("@AccCode", DbType.String, 12);
							myPara[13].Value = oArtItem.AccCode;

							myCmd.Parameters.AddRange(myPara);
							myCmd.CommandText = "UPDATE BT_Article SET Parent=@Parent,Caption=@Caption,Labels=@Labels,"
								+ "Secret=@Secret,Pinned=@Pinned,Recomm=@Recomm,Closed=@Closed,Content=@Content,Grabble=@Grabble,"
								+ "Explain=@Explain,Locale=@Locale,Correct=@Correct,Address=@Address,Publish=@Publish,AccCode=@AccCode "
								+ "WHERE ID=@ID";
							myCmd.ExecuteNonQuery();
						}
					}
					myTran.Commit();
				}
			}

			// After the commit, RefersLabels receives the new Ticket and the one read from the
			// database, under the stored article ID.
			if (myArt.ID != 0) {
				TicketData oRefData = new TicketData();
				oRefData.RefersLabels(myArt.ID, oArtItem.Ticket, myArt.Ticket);
			}

			return myArt.ID;
		}

		/// <summary>[XML_RPC]获取文章列表</summary>
		/// <param name="intArtID">文章ID</param>
		/// <returns>RecordItem</returns>
		public RecordItem XmlOldArticle(int intArtID)
		{
			RecordItem oArtItem = new RecordItem();
			oArtItem.ID = 0;
			SQLiteParameter myID = new SQLiteParameter("@aID", DbType.Int32, 4);
			myID.Value = intArtID;
			
			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				using (SQLiteCommand myCmd = myCnn.CreateCommand()) {
	
					// IN参数
					myCmd.Parameters.Add(myID);
	
					// SELECT语句
					myCmd.CommandText = "SELECT ID,Publish,Labels,Closed,Pinned,Recomm,Locale,AccCode "
						+ "FROM BT_Article WHERE ID = @aID";
					// Reads Publish, labels, flags, Locale and AccCode for any article by ID, with
					// no Secret or member check. ID stays 0 if the row is missing.
					using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
						if (myReader.Read()) {
							oArtItem.ID = myReader.GetInt32(0);
							oArtItem.Publish = myReader.GetDateTime(1);
							oArtItem.Ticket = new TicketList();
							oArtItem.Ticket.Deserialize(myReader.GetString(2));
							oArtItem.Closed = myReader.GetBoolean(3);
							oArtItem.Pinned = myReader.GetBoolean(4);
							oArtItem.Market = myReader.GetBoolean(5);
							oArtItem.Locale = myReader.GetString(6);
							oArtItem.AccCode = myReader.GetString(7);
						}
					}
				}
			}

			return oArtItem;
		}

		/// <summary>删除文章</summary>
		/// <param name="intArtID">文章ID</param>
		/// <param name="intUserID">用户ID</param>
		/// <returns>true删除;false失败</returns>
		public bool DeleteArticle(int intArtID, int intUserID)
		{
			bool bolIsTrue = false;
			RecordItem oArtItem = new RecordItem();
			oArtItem.ID = 0;
			
			SQLiteParameter[] myPara = new SQLiteParameter[2];
			myPara[0] = new SQLiteParameter("@MemID", DbType.Int32, 4);
			myPara[0].Value = intUserID;
			myPara[1] = new SQLiteParameter("@ArtID", DbType.Int32, 4);
			myPara[1].Value = intArtID;
			
			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				using (SQLiteTransaction myTran = myCnn.BeginTransaction()) {
					using (SQLiteCommand myCmd = myCnn.CreateCommand()) {

						// IN参数
						myCmd.Parameters.AddRange(myPara);

						// 查询验证%更新参数%删除语句
						myCmd.CommandText = "SELECT A.ID,A.Author,A.Parent,A.Labels,A.NumComm FROM BT_Article AS A,BT_Member AS M "
							+ "WHERE M.ID=@MemID AND (M.Grade=2 OR (M.Grade=1 AND A.Author=M.ID)) AND A.ID=@ArtID";
						// The Grade rule gates deletion. The row read here supplies the author,
						// parent folder, labels and comment count that the counter updates need
						// once the article row is gone.
						using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
							if (myReader.Read()) {
								oArtItem.ID = myReader.GetInt32(0);
								oArtItem.Author = new AuthorItem();
								oArtItem.Author.ID = myReader.GetInt32(1);
								oArtItem.Parent = new FolderItem();
								oArtItem.Parent.ID = myReader.GetInt32(2);
								oArtItem.Ticket = new TicketList();
								oArtItem.Ticket.Deserialize(myReader.GetString(3));
								oArtItem.NumComm = myReader.GetInt32(4);
							}
						}

						// When the member may not delete the article or it does not exist, nothing
						// is removed, the empty transaction commits, and false is returned.
						if (oArtItem.ID != 0) {
							// 删除文章
							myCmd.CommandText = "DELETE FROM BT_Article WHERE ID=@ArtID";
							myCmd.ExecuteNonQuery();
							
							// 更新评论作者统计
							ArrayList myCom = new ArrayList();
							// Comment authors are collected after the article row is deleted but
							// before its comments are, because the comment rows are needed to find
							// them. An author appears once per comment, so someone with three
							// comments on the article is lowered by three.
							myCmd.CommandText = "SELECT M.ID FROM BT_Member AS M,BT_Comment AS C "
								+ "WHERE M.ID=C.Author AND C.Parent=@ArtID";
							using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
								while (myReader.Read()) {
									myCom.Add(myReader.GetInt32(0));
								}
							}
							
							SQLiteParameter myComAuthor = new SQLiteParameter("@CommAuthor", DbType.Int32, 4);
							myComAuthor.Value = 0;
							myCmd.Parameters.Add(myComAuthor);
							foreach (int intVal in myCom) {
								// The single @CommAuthor parameter is removed, given the next
								// author ID and re-added on each pass. It is removed for good
								// after the loop so later statements do not carry it.
								myCmd.Parameters.Remove(myComAuthor);
								myComAuthor.Value = intVal;
								myCmd.Parameters.Add(myComAuthor);

								myCmd.CommandText = "UPDATE BT_Member SET NumComm=NumComm-1 WHERE ID=@CommAuthor";
								myCmd.ExecuteNonQuery();
							}
							myCmd.Parameters.Remove(myComAuthor);
							
							// 更新参数
							SQLiteParameter[] myUpPara = new SQLiteParameter[3];
							myUpPara[0] = new SQLiteParameter("@ParentID", DbType.Int32, 4);
							myUpPara[0].Value = oArtItem.Parent.ID;
							myUpPara[1] = new SQLiteParameter("@NumComm", DbType.Int32, 4);
							// @NumComm is the article's own comment count, subtracted from the
							// site-wide total. An article with 5 comments lowers
							// BT_Setting.NumComm by 5.
							myUpPara[1].Value = oArtItem.NumComm;
							myUpPara[2] = new SQLiteParameter("@AutID", DbType.Int32, 4);
							myUpPara[2].Value = oArtItem.Author.ID;
							myCmd.Parameters.AddRange(myUpPara);

							// 删除评论
							myCmd.CommandText = "DELETE FROM BT_Comment WHERE Parent=@ArtID";
							// Comments are deleted only now, after their authors have been counted
							// above.
							myCmd.ExecuteNonQuery();
							
							// 更新文章数
							myCmd.CommandText = "UPDATE BT_Folder SET NumPost=NumPost-1 WHERE ID=@ParentID";
							// The old folder, the author and the site each lose one post. The
							// BT_Setting update has no WHERE clause and applies to every row.
							myCmd.ExecuteNonQuery();
							
							// 更新作者文章数
							myCmd.CommandText = "UPDATE BT_Member SET NumPost=NumPost-1 WHERE ID=@AutID";
							myCmd.ExecuteNonQuery();
							
							// 更新总数
							myCmd.CommandText = "UPDATE BT_Setting SET NumPost=NumPost-1,NumComm=NumComm-@NumComm";
							myCmd.ExecuteNonQuery();
							
							bolIsTrue = true;
						}
					}
					myTran.Commit();
				}
			}

			// Labels are released after the commit by passing an empty new set together with the
			// deleted article's old labels.
			if (oArtItem.ID != 0) {
				TicketData oRefData = new TicketData();
				oRefData.RefersLabels(oArtItem.ID, new TicketList(), oArtItem.Ticket);
			}

			return bolIsTrue;
		}

		/// <summary>移动文章</summary>
		/// <param name="intArtID">文章ID</param>
		/// <param name="intCatID">栏目ID</param>
		/// <param name="intUserID">用户ID</param>
		/// <returns>bool</returns>
		public bool RemoveArticle(int intArtID, int intCatID, int intUserID)
		{
			bool bolValue = false;
			RecordItem oArtItem = new RecordItem();
			oArtItem.ID = 0;
			
			SQLiteParameter[] myPara = new SQLiteParameter[3];
			myPara[0] = new SQLiteParameter("@MemID", DbType.Int32, 4);
			myPara[0].Value = intUserID;
			myPara[1] = new SQLiteParameter("@ArtID", DbType.Int32, 4);
			myPara[1].Value = intArtID;
			myPara[2] = new SQLiteParameter("@CatID", DbType.Int32, 4);
			myPara[2].Value = intCatID;

			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				using (SQLiteTransaction myTran = myCnn.BeginTransaction()) {
					using (SQLiteCommand myCmd = myCnn.CreateCommand()) {

						// IN参数
						myCmd.Parameters.AddRange(myPara);

						// SELECT语句
						myCmd.CommandText = "SELECT A.ID,A.Parent FROM BT_Article AS A,BT_Member AS M "
							+ "WHERE M.ID=@MemID AND (M.Grade=2 OR (M.Grade=1 AND A.Author=M.ID)) AND A.Parent<>@CatID AND A.ID=@ArtID";
						// A row is found only if the member passes the Grade rule and the article
						// is not already in the target folder. Moving an article to its current
						// folder therefore leaves ID 0 and returns false.
						using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
							if (myReader.Read()) {
								oArtItem.ID = myReader.GetInt32(0);
								oArtItem.Parent = new FolderItem();
								oArtItem.Parent.ID = myReader.GetInt32(1);
							}
						}

						// SELECT语句
						myCmd.CommandText = "SELECT COUNT(ID) FROM BT_Folder WHERE ID=@CatID";
						// Checks separately that the target folder exists. Both checks run before
						// any write, and both must pass for the move to happen.
						int myValue = Convert.ToInt32(myCmd.ExecuteScalar());
						if (oArtItem.ID != 0 && myValue != 0) {
							// IN参数
							SQLiteParameter myOldCat = new SQLiteParameter("@oldCat", DbType.Int32,4);
							myOldCat.Value = oArtItem.Parent.ID;
							myCmd.Parameters.Add(myOldCat);
							
							// 更改参数%更改语句%栏目统计
							myCmd.CommandText = "UPDATE BT_Article SET Parent=@CatID WHERE ID=@ArtID";
							// The article's Parent is changed first, then the old folder loses one
							// post and the new folder gains one, all inside the one transaction.
							myCmd.ExecuteNonQuery();

							myCmd.CommandText = "UPDATE BT_Folder SET NumPost=NumPost-1 WHERE ID=@oldCat";
							myCmd.ExecuteNonQuery();

							myCmd.CommandText = "UPDATE BT_Folder SET NumPost=NumPost+1 WHERE ID=@CatID";
							myCmd.ExecuteNonQuery();

							bolValue = true;
						}
					}
					myTran.Commit();
				}
			}

			return bolValue;
		}

		/// <summary>更新引用地址列表</summary>
		/// <param name="intVal">文章ID</param>
		/// <param name="strVal">引用地址列表</param>
		public void UpdateTrackback(int intVal, string strVal)
		{
			SQLiteParameter[] myPara = new SQLiteParameter[2];
			myPara[0] = new SQLiteParameter("@ID", DbType.Int32, 4);
			myPara[0].Value = intVal;
			myPara[1] = new SQLiteParameter("@TB", DbType.String);
			myPara[1].Value = strVal;
			
			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				using (SQLiteCommand myCmd = myCnn.CreateCommand()) {
					// IN参数
					myCmd.Parameters.AddRange(myPara);
					
					// Replaces Tacback entirely with strVal. An ID that matches no row changes
					// nothing and raises no error.
					myCmd.CommandText = "UPDATE BT_Article SET Tacback=@TB WHERE ID=@ID";
					myCmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>添加断点并返回断点ID</summary>
		/// <param name="oRestore">ResumeItem</param>
		/// <returns>断点ID</returns>
		public int InsertRestore(ResumeItem oRestore)
		{
			SQLiteParameter[] myPara = new SQLiteParameter[5];
			myPara[0] = new SQLiteParameter("@ID", DbType.Int32, 4);
			myPara[0].Value = oRestore.ID;
			myPara[1] = new SQLiteParameter("@Author", DbType.Int32, 4);
			myPara[1].Value = oRestore.Author.ID;
			myPara[2] = new SQLiteParameter("@Content", DbType.String);
			myPara[2].Value = oRestore.Content;
			myPara[3] = new SQLiteParameter("@Grabble", DbType.String);
			myPara[3].Value = oRestore.Grabble;
			myPara[4] = new SQLiteParameter("@Publish", DbType.String);
			myPara[4].Value = oRestore.Publish.ToString("yyyy-MM-dd HH:mm:ss");

			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				using (SQLiteTransaction myTran = myCnn.BeginTransaction()) {
					using (SQLiteCommand myCmd = myCnn.CreateCommand()) {
						myCmd.Parameters.AddRange(myPara);

						// A draft is updated in place only when oRestore.ID is non-zero and that
						// row belongs to the same Author. Every other case inserts a new row, so
						// an ID owned by another author yields a new draft instead of changing
						// theirs.
						myCmd.CommandText = "SELECT COUNT(ID) FROM BT_Restore WHERE ID=@ID AND Author=@Author";
						int myValue = Convert.ToInt32(myCmd.ExecuteScalar());
						if (oRestore.ID != 0 && myValue != 0) {
							myCmd.CommandText = "UPDATE BT_Restore SET Content=@Content,Grabble=@Grabble,Publish=@Publish WHERE ID=@ID";
							myCmd.ExecuteNonQuery();
						} else {
							myCmd.CommandText = "INSERT INTO BT_Restore(Author,Content,Grabble,Publish) VALUES (@Author,@Content,@Grabble,@Publish)";
							myCmd.ExecuteNonQuery();

							// The new draft's ID is the highest ID in BT_Restore. On the update
							// path the caller's ID is returned unchanged.
							myCmd.CommandText = "SELECT ID FROM BT_Restore ORDER BY ID DESC LIMIT 1";
							oRestore.ID = Convert.ToInt32(myCmd.ExecuteScalar());
						}
					}
					myTran.Commit();
				}
			}

			return oRestore.ID;
		}

		/// <summary>获取断点数据</summary>
		/// <param name="intMemID">用户ID</param>
		/// <returns>ResumeList</returns>
		public ResumeList SelectRestore(int intMemID)
		{
			ResumeList oRestore = new ResumeList();
			ResumeItem myItem;
			SQLiteParameter myMem = new SQLiteParameter("@MemID", DbType.Int32, 4);
			myMem.Value = intMemID;

			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				using (SQLiteCommand myCmd = myCnn.CreateCommand()) {
					myCmd.Parameters.Add(myMem);
					// Returns at most the five newest drafts of this member, ordered by ID
					// descending. Older rows stay in the table.
					myCmd.CommandText = "SELECT ID,Content,Grabble,Publish FROM BT_Restore WHERE Author=@MemID ORDER BY ID DESC LIMIT 5";
					using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
						while (myReader.Read()) {
							myItem = new ResumeItem();
							myItem.ID = myReader.GetInt32(0);
							myItem.Content = myReader.GetString(1);
							myItem.Grabble = myReader.GetString(2);
							myItem.Publish = myReader.GetDateTime(3);
							oRestore.Add(myItem);
						}
					}
				}
			}

			return oRestore;
		}

		/// <summary>获取相关文章列表</summary>
		/// <param name="intArt">文章ID</param>
		/// <param name="intUser">用户ID</param>
		/// <param name="strLabs">标签</param>
		/// <returns>RecordList</returns>
		public RecordList RelatedArticle(int intArt, int intUser, string strLabs)
		{
			RecordList oItemList = new RecordList();
			// The 1=0 seed lets every label be appended uniformly with OR. Labels a,b produce
			// WHERE 1=0 OR Caption = @Tick0 OR Caption = @Tick1.
			string strTickID = "SELECT Article FROM BT_Labels WHERE 1=0";
			string strComma = string.Empty;
			string strSeparator = string.Empty;
			// strLabs must not be null, since Split is called on it directly. An empty string
			// still yields one label parameter holding the empty string.
			string[] strTicks = strLabs.Split(',');
			SQLiteParameter[] myTicks = new SQLiteParameter[strTicks.Length];
			for (int i = 0; i < strTicks.Length; i++) {
				strTickID += " OR Caption = @Tick"+i.ToString();
				myTicks[i] = new SQLiteParameter("@Tick"+i.ToString(), DbType.String);
				myTicks[i].Value = strTicks[i];
			}

			using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
				myCnn.Open();
				using (SQLiteCommand myCmd = myCnn.CreateCommand()) {
					myCmd.Parameters.AddRange(myTicks);
					myCmd.CommandText = strTickID;
					using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
						while (myReader.Read()) {
							// Each matching label adds its own comma-separated Article list,
							// joined with commas. Lists 3,5 and 5,9 give 3,5,5,9.
							strComma = strComma + strSeparator + myReader.GetString(0);
							strSeparator = ",";
						}
					}
				}
			}

			// When no label matched, the second query is skipped and an empty list is returned.
			if (!string.IsNullOrEmpty(strComma)) {
				// The NameValueCollection removes repeats by using each ID as its own key. The
				// example above becomes 3,5,9, kept in first-seen order by AllKeys.
				NameValueCollection oVal = new NameValueCollection();
				string[] strIDS = strComma.Split(',');
				foreach (string strSID in strIDS) {
					oVal[strSID] = strSID;
				}
				strIDS = oVal.AllKeys;

				// Candidates exclude the current article, secret articles and those with a
				// non-empty AccCode, and must be by intUser. A second 1=0 seed starts the OR chain
				// of IDs the same way as the label query.
				string strArt = "SELECT ID,Locale,Caption,Publish FROM BT_Article WHERE ID !="+intArt.ToString()+" AND Secret = 0 AND AccCode = '' AND Author = "+intUser.ToString()+" AND (1=0";
				foreach (string strID in strIDS) {
					strArt = strArt + " OR ID = "+strID;
				}
				// RANDOM() ordering with LIMIT 5 returns a random pick of up to five matches, so
				// repeated calls can return different articles.
				strArt += ") ORDER BY RANDOM() LIMIT 5";

				using (SQLiteConnection myCnn = new SQLiteConnection(_Conn)) {
					myCnn.Open();
					using (SQLiteCommand myCmd = myCnn.CreateCommand()) {
						myCmd.CommandText = strArt;
						using (SQLiteDataReader myReader = myCmd.ExecuteReader()) {
							while (myReader.Read()) {
								RecordItem oArticle = new RecordItem();
								oArticle.ID = myReader.GetInt32(0);
								oArticle.Locale = myReader.GetString(1);
								oArticle.Problem = myReader.GetString(2);
								oArticle.Publish = myReader.GetDateTime(3);
								oItemList.Add(oArticle);
							}
						}
					}
				}
			}

			return oItemList;
		}
	}
}
