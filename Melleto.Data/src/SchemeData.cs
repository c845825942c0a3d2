/*
 * Reads and writes a SQLite database through a connection string taken once at construction, with
 * each public method opening and closing its own connection. The methods cover several areas: the
 * site settings row in BT_Setting; recounts of cached totals from the source tables; mail
 * settings; per-day article counts; visit counters; file compaction; raw SQL batches; and a
 * find-and-rewrite cycle for article and comment content. GetArtDom and GetComDom return matching
 * rows for the caller to edit, and SetArtDom and SetComDom write the edited lists back. Writes
 * that touch several statements or rows run in a single transaction, so a failure leaves none of
 * them applied.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Collections;
using System.Collections.Generic;

namespace Melleto.Data
{
	public class SchemeData
	{
		/// <summary>
		/// Holds the value SiteSQL.Conn had when this instance was built, so a later change there
		/// does not reach an existing instance.
		/// </summary>
		private string _Conn;

		public SchemeData()
		{
			_Conn = SiteSQL.Conn;
		}

		/// <summary>
		/// Maps each column by its position in the SELECT list, so adding or reordering a column
		/// there means shifting every ordinal below. The result of Read is not checked, so an empty
		/// table or a NULL column makes the typed getters throw instead of returning defaults.
		/// </summary>
		public SchemeItem GetSetup()
		{
			SchemeItem oSetup = new SchemeItem();
			using (SQLiteConnection oConn = new SQLiteConnection(_Conn))
			{
				oConn.Open();
				using (SQLiteCommand oCmd = oConn.CreateCommand())
				{
					// With LIMIT 1 and no ORDER BY, this takes whichever row SQLite returns first,
					// while GetSevMail picks the row with the highest ID.
					oCmd.CommandText = "SELECT Caption,Explain,Keyword,Contact,MiBeian,Closure,Antirub,Themes,Locale,Filter,Publish,ExtFile,LimFile,NumView,NumPost,NumComm,NumLabs,NumFile,ArticlePG,CommentPG,FeedrssPG,RecentsPG,RecommsPG,RemarksPG,FormatsDT FROM BT_Setting LIMIT 1";
					SQLiteDataReader oReader = oCmd.ExecuteReader();
					oReader.Read();
					oSetup.Caption = oReader.GetString(0);
					oSetup.Explain = oReader.GetString(1);
					oSetup.Keyword = oReader.GetString(2);
					oSetup.Contact = oReader.GetString(3);
					oSetup.MiBeian = oReader.GetString(4);
					oSetup.Closure = oReader.GetBoolean(5);
					oSetup.Antirub = oReader.GetBoolean(6);
					oSetup.Themes = oReader.GetString(7);
					oSetup.Locale = oReader.GetString(8);
					oSetup.Filter = oReader.GetString(9);
					oSetup.Publish = oReader.GetDateTime(10);
					oSetup.ExtFile = oReader.GetString(11);
					oSetup.LimFile = oReader.GetInt32(12);
					oSetup.NumView = oReader.GetInt32(13);
					oSetup.NumPost = oReader.GetInt32(14);
					oSetup.NumComm = oReader.GetInt32(15);
					oSetup.NumLabs = oReader.GetInt32(16);
					oSetup.NumFile = oReader.GetInt32(17);
					oSetup.ArticlePG = oReader.GetByte(18);
					oSetup.CommentPG = oReader.GetByte(19);
					oSetup.FeedrssPG = oReader.GetByte(20);
					oSetup.RecentsPG = oReader.GetByte(21);
					oSetup.RecommsPG = oReader.GetByte(22);
					oSetup.RemarksPG = oReader.GetByte(23);
					oSetup.FormatsDT = oReader.GetString(24);
					oReader.Close();
				}
			}
			return oSetup;
		}

		/// <summary>
		/// Writes only the fields edited together here. The Num counters, Themes, Locale, Filter,
		/// Publish and SevMail are left alone; ReferStatus, SetCounter and the Update methods
		/// change most of them.
		/// </summary>
		public void SetSetup(SchemeItem oSetup)
		{
			// The position of each parameter in this array is the index used by the assignments
			// below, so the two lists must stay in step.
			SQLiteParameter[] oPms =
			{
				new SQLiteParameter("@Caption", DbType.String, 32),
				new SQLiteParameter("@Explain", DbType.String, 200),
				new SQLiteParameter("@Keyword", DbType.String, 200),
				new SQLiteParameter("@Contact", DbType.String, 50),
				new SQLiteParameter("@MiBeian", DbType.String, 20),
				new SQLiteParameter("@Closure", DbType.Boolean),
				new SQLiteParameter("@Antirub", DbType.Boolean),
				new SQLiteParameter("@ExtFile", DbType.String, 200),
				new SQLiteParameter("@LimFile", DbType.Int32),
				new SQLiteParameter("@ArticlePG", DbType.Int32),
				new SQLiteParameter("@CommentPG", DbType.Int32),
				new SQLiteParameter("@FeedrssPG", DbType.Int32),
				new SQLiteParameter("@RecentsPG", DbType.Int32),
				new SQLiteParameter("@RecommsPG", DbType.Int32),
				new SQLiteParameter("@RemarksPG", DbType.Int32),
				new SQLiteParameter("@FormatsDT", DbType.String)
			};
			oPms[0].Value = oSetup.Caption;
			oPms[1].Value = oSetup.Explain;
			oPms[2].Value = oSetup.Keyword;
			oPms[3].Value = oSetup.Contact;
			oPms[4].Value = oSetup.MiBeian;
			oPms[5].Value = oSetup.Closure;
			oPms[6].Value = oSetup.Antirub;
			oPms[7].Value = oSetup.ExtFile;
			oPms[8].Value = oSetup.LimFile;
			oPms[9].Value = oSetup.ArticlePG;
			oPms[10].Value = oSetup.CommentPG;
			oPms[11].Value = oSetup.FeedrssPG;
			oPms[12].Value = oSetup.RecentsPG;
			oPms[13].Value = oSetup.RecommsPG;
			oPms[14].Value = oSetup.RemarksPG;
			oPms[15].Value = oSetup.FormatsDT;

			using (SQLiteConnection oConn = new SQLiteConnection(_Conn))
			{
				oConn.Open();
				using (SQLiteCommand oCmd = oConn.CreateCommand())
				{
					oCmd.Parameters.AddRange(oPms);
					// There is no WHERE clause, so every row in BT_Setting takes these values.
					oCmd.CommandText = "UPDATE BT_Setting SET Caption=@Caption,Explain=@Explain,Keyword=@Keyword,Contact=@Contact,MiBeian=@MiBeian,Closure=@Closure,Antirub=@Antirub,ExtFile=@ExtFile,LimFile=@LimFile,ArticlePG=@ArticlePG,CommentPG=@CommentPG,FeedrssPG=@FeedrssPG,RecentsPG=@RecentsPG,RecommsPG=@RecommsPG,RemarksPG=@RemarksPG,FormatsDT=@FormatsDT";
					// An UPDATE yields no rows, so Read returns false here and the reader is then
					// only closed.
					SQLiteDataReader oReader = oCmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SingleRow);
					oReader.Read();
					oReader.Close();
				}
            }
        }

		/// <summary>
		/// Rebuilds cached counts from the source tables, and intKind selects the scope. With 1,
		/// the site totals are set. With 2, the per-member totals are set. With 3, each article
		/// gets its comment count. With 4, each folder gets its article count. Any other value does
		/// nothing.
		/// </summary>
		public void ReferStatus(int intKind)
		{
			switch (intKind)
			{
				case 1:
					using (SQLiteConnection oConn = new SQLiteConnection(_Conn))
					{
						oConn.Open();
						using (SQLiteCommand oCmd = oConn.CreateCommand())
						{
							// The site-wide NumComm counts every comment, while the per-member and
							// per-article counts below only count rows with Shield=0.
							oCmd.CommandText = "UPDATE BT_Setting SET NumPost =(SELECT COUNT(ID) FROM BT_Article),NumComm=(SELECT COUNT(ID) FROM BT_Comment),NumFile=(SELECT COUNT(ID) FROM BT_Attach),NumLabs=(SELECT COUNT(ID) FROM BT_Labels)";
							oCmd.ExecuteNonQuery();
						}
					}
					break;
				case 2:
					using (SQLiteConnection oConn = new SQLiteConnection(_Conn))
					{
						oConn.Open();
						using (SQLiteCommand oCmd = oConn.CreateCommand())
						{
							oCmd.CommandText = "UPDATE BT_Member SET NumPost =(SELECT COUNT(ID) FROM BT_Article WHERE Author=BT_Member.ID),NumComm=(SELECT COUNT(ID) FROM BT_Comment WHERE Author=BT_Member.ID AND Shield=0),NumFile=(SELECT COUNT(ID) FROM BT_Attach WHERE Author=BT_Member.ID)";
							oCmd.ExecuteNonQuery();
						}
					}
					break;
				case 3:
					using (SQLiteConnection oConn = new SQLiteConnection(_Conn))
					{
						oConn.Open();
						using (SQLiteCommand oCmd = oConn.CreateCommand())
						{
							// For example, an article with three comments, one of them with a
							// nonzero Shield, gets NumComm 2.
							oCmd.CommandText = "UPDATE BT_Article SET NumComm = (SELECT COUNT(ID) FROM BT_Comment WHERE Parent=BT_Article.ID AND Shield=0)";
							oCmd.ExecuteNonQuery();
						}
					}
					break;
				case 4:
					using (SQLiteConnection oConn = new SQLiteConnection(_Conn))
					{
						oConn.Open();
						using (SQLiteCommand oCmd = oConn.CreateCommand())
						{
							oCmd.CommandText = "UPDATE BT_Folder SET NumPost = (SELECT COUNT(ID) FROM BT_Article WHERE Parent=BT_Folder.ID)";
							oCmd.ExecuteNonQuery();
						}
					}
					break;
			}
		}

		/// <summary>
		/// Filter is the only one of the three single-column updates that gives no parameter size.
		/// Like the others, it sets the column on every row.
		/// </summary>
		public void UpdateFilter(string strFilter)
		{
			SQLiteParameter oPm = new SQLiteParameter("@Filter", DbType.String);
			oPm.Value = strFilter;

			using (SQLiteConnection oConn = new SQLiteConnection(_Conn))
			{
				oConn.Open();
				using (SQLiteCommand oCmd = oConn.CreateCommand())
				{
					oCmd.Parameters.Add(oPm);
					oCmd.CommandText = "UPDATE BT_Setting SET Filter=@Filter";
					oCmd.ExecuteNonQuery();
				}
			}
		}

		public void UpdateThemes(string strThemes)
		{
			SQLiteParameter oPm = new SQLiteParameter("@Themes", DbType.String, 32);
			oPm.Value = strThemes;

			using (SQLiteConnection oConn = new SQLiteConnection(_Conn))
			{
				oConn.Open();
				using (SQLiteCommand oCmd = oConn.CreateCommand())
				{
					oCmd.Parameters.Add(oPm);
					oCmd.CommandText = "UPDATE BT_Setting SET Themes=@Themes";
					oCmd.ExecuteNonQuery();
				}
			}
		}

		public void UpdateLocale(string strLocale)
		{
			SQLiteParameter oPm = new SQLiteParameter("@Locale", DbType.String, 12);
			oPm.Value = strLocale;

			using (SQLiteConnection oConn = new SQLiteConnection(_Conn))
			{
				oConn.Open();
				using (SQLiteCommand oCmd = oConn.CreateCommand())
				{
					oCmd.Parameters.Add(oPm);
					oCmd.CommandText = "UPDATE BT_Setting SET Locale=@Locale";
					oCmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Takes the row with the highest ID. With no row, the new SevMailItem comes back without
		/// GetStr being called or SMTPFrom being set. The site Caption fills SMTPFrom.
		/// </summary>
		public SevMailItem GetSevMail()
		{
			SevMailItem oMail = new SevMailItem();
			using (SQLiteConnection oConn = new SQLiteConnection(_Conn))
			{
				oConn.Open();
				using (SQLiteCommand oCmd = oConn.CreateCommand())
				{
					oCmd.CommandText = "SELECT SevMail,Caption FROM BT_Setting ORDER BY ID DESC LIMIT 1";
					using (SQLiteDataReader oReader = oCmd.ExecuteReader())
					{
						if (oReader.Read())
						{
							oMail.GetStr(oReader.GetString(0));
							oMail.SMTPFrom = oReader.GetString(1);
						}
					}
				}
			}
			return oMail;
		}

		/// <summary>
		/// Stores the text built by SetStr in SevMail on every row; GetSevMail hands that text back
		/// to GetStr.
		/// </summary>
		public void SetSevMail(SevMailItem oSevMail)
		{
			SQLiteParameter oPm = new SQLiteParameter("@SevMail", DbType.String, 12);
			oPm.Value = oSevMail.SetStr();

			using (SQLiteConnection oConn = new SQLiteConnection(_Conn))
			{
				oConn.Open();
				using (SQLiteCommand oCmd = oConn.CreateCommand())
				{
					oCmd.Parameters.Add(oPm);
					oCmd.CommandText = "UPDATE BT_Setting SET SevMail=@SevMail";
					oCmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Counts non-secret articles per calendar day. GROUP BY gives each day once, so
		/// SortedList.Add never meets a duplicate key. The key is a zero-padded year-month-day
		/// string, so the list's ascending key order is also chronological, whatever the DESC in
		/// the query.
		/// </summary>
		public SortedList BindCalendar()
		{
			SortedList sorlst = new SortedList();
			using (SQLiteConnection oConn = new SQLiteConnection(_Conn))
			{
				oConn.Open();
				using (SQLiteCommand oCmd = oConn.CreateCommand())
				{
					// DATE() returns text, which GetDateTime below parses back before it is
					// reformatted.
					oCmd.CommandText = "SELECT DATE(Publish) AS DTE,COUNT(ID) AS ArticleDate FROM BT_Article WHERE Secret=0 GROUP BY DTE ORDER BY DTE DESC";
					using (SQLiteDataReader oReader = oCmd.ExecuteReader())
					{
						while (oReader.Read())
						{
							sorlst.Add(oReader.GetDateTime(0).ToString("yyyy-MM-dd"), oReader.GetInt32(1));
						}
					}
				}
			}
			return sorlst;
		}

		/// <summary>
		/// Records one visit in a single transaction. It adds one to the site NumView, makes sure a
		/// row exists for the current Month value, then raises by one every counter row whose
		/// Nature and String match one of the seven values. Only Month rows are created on demand,
		/// so an OS, Browser, Bot, Refer, Hour or Week value with no row yet is not counted. If,
		/// for example, only the OS, Browser and Month values have rows, exactly three rows are
		/// incremented.
		/// </summary>
		public void SetCounter(CounterSets oCounter)
		{
			SQLiteParameter[] oPms =
				{
					new SQLiteParameter("@Month", DbType.String, 50),
					new SQLiteParameter("@OS", DbType.String, 50),
					new SQLiteParameter("@Browser", DbType.String, 50),
					new SQLiteParameter("@Bot", DbType.String, 50),
					new SQLiteParameter("@Refer", DbType.String, 50),
					new SQLiteParameter("@Hour", DbType.String, 50),
					new SQLiteParameter("@Week", DbType.String, 50)
				};
			oPms[0].Value = oCounter.Month;
			oPms[1].Value = oCounter.OS;
			oPms[2].Value = oCounter.Browser;
			oPms[3].Value = oCounter.Bot;
			oPms[4].Value = oCounter.Refer;
			oPms[5].Value = oCounter.Hour;
			oPms[6].Value = oCounter.Week;

			using (SQLiteConnection oConn = new SQLiteConnection(_Conn))
			{
				oConn.Open();
				using (SQLiteTransaction oTran = oConn.BeginTransaction())
				{
					using (SQLiteCommand oCmd = oConn.CreateCommand())
					{
						oCmd.Transaction = oTran;
						oCmd.CommandText = "UPDATE BT_Setting SET NumView=NumView+1";
						oCmd.ExecuteNonQuery();

						// The parameters are attached after the first UPDATE, which uses none, and
						// they stay attached for the three statements that follow.
						oCmd.Parameters.AddRange(oPms);
						oCmd.CommandText = "SELECT COUNT(ID) FROM BT_Counter WHERE Nature='Month' AND String=@Month";
						// COUNT comes back as a 64-bit integer, which Convert.ToInt32 narrows for
						// the comparison.
						if (Convert.ToInt32(oCmd.ExecuteScalar()) == 0)
						{
							// Number is left to the column default; the UPDATE below then adds one
							// to it, so a new month starts from one visit above that default.
							oCmd.CommandText = "INSERT INTO BT_Counter(Nature,String) VALUES ('Month',@Month)";
							oCmd.ExecuteNonQuery();
                        }
						oCmd.CommandText = "UPDATE BT_Counter SET Number=Number+1 WHERE (Nature='OS' AND String=@OS) OR (Nature='Browser' AND String=@Browser) OR (Nature='Bot' AND String=@Bot) OR (Nature='Refer' AND String=@Refer) OR (Nature='Hour' AND String=@Hour) OR (Nature='Week' AND String=@Week) OR (Nature='Month' AND String=@Month)";
						oCmd.ExecuteNonQuery();
					}
					oTran.Commit();
				}
			}
		}

		/// <summary>
		/// Returns the counters of one Nature. When any exist, the first entry is named "MaxItem"
		/// and holds the largest Number, followed by every entry in String order, so that largest
		/// value appears twice. With no rows, the list is empty and has no MaxItem entry.
		/// </summary>
		public CounterList GetCounter(string strVal)
		{
			CounterList oCountlst = new CounterList();
			CounterItem oCounter;
			SQLiteParameter oPm = new SQLiteParameter("@Nature", DbType.String, 20);
			oPm.Value = strVal;
			using (SQLiteConnection oConn = new SQLiteConnection(_Conn))
			{
				oConn.Open();
				using (SQLiteCommand oCmd = oConn.CreateCommand())
				{
					oCmd.Parameters.Add(oPm);
					oCmd.CommandText = "SELECT Number FROM BT_Counter WHERE Nature=@Nature ORDER BY Number DESC LIMIT 1";
					using (SQLiteDataReader oReader = oCmd.ExecuteReader())
					{
						if (oReader.Read())
						{
							oCounter = new CounterItem();
							oCounter.Name = "MaxItem";
							oCounter.Nums = oReader.GetInt32(0);
							oCountlst.Add(oCounter);
						}
					}
					oCmd.CommandText = "SELECT String,Number FROM BT_Counter WHERE Nature=@Nature ORDER BY String ASC";
					using (SQLiteDataReader oReader = oCmd.ExecuteReader())
					{
						while (oReader.Read())
						{
							oCounter = new CounterItem();
							oCounter.Name = oReader.GetString(0);
							oCounter.Nums = oReader.GetInt32(1);
							oCountlst.Add(oCounter);
						}
					}
				}
			}
			return oCountlst;
		}

		/// <summary>
		/// VACUUM rebuilds the database file and cannot run inside an open transaction, so it runs
		/// alone on its own connection.
		/// </summary>
		public void RunZIP()
		{
			using (SQLiteConnection oConn = new SQLiteConnection(_Conn))
			{
				oConn.Open();
				using (SQLiteCommand oCmd = oConn.CreateCommand())
				{
					oCmd.CommandText = "VACUUM";
					oCmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Splits only on a semicolon followed by a bare newline. For example, "A;\nB;\nC" runs as
		/// three statements, while pieces separated by ";\r\n" or "; " stay joined in one command.
		/// Every piece runs in one transaction: if any statement throws, Commit is skipped and
		/// disposing the transaction rolls back the earlier ones.
		/// </summary>
		public void RunSQL(string strSQL)
		{
			string[] strSQLs = strSQL.Split(new string[] { ";\n" }, StringSplitOptions.None);
			using (SQLiteConnection oConn = new SQLiteConnection(_Conn))
			{
				oConn.Open();
				using (SQLiteTransaction oTran = oConn.BeginTransaction())
				{
					using (SQLiteCommand oCmd = oConn.CreateCommand())
					{
						oCmd.Transaction = oTran;
						foreach (String strCom in strSQLs)
						{
							oCmd.CommandText = strCom.Trim();
							oCmd.ExecuteNonQuery();
						}
					}
					oTran.Commit();
				}
			}
		}

		/// <summary>
		/// Wraps strDom in % signs for a substring match with LIKE. Any % or _ inside strDom also
		/// acts as a wildcard, and SQLite matches ASCII letters without regard to case. Only ID and
		/// Content (as Details) are filled; the caller sets Grabble and Extract before passing the
		/// list to SetArtDom.
		/// </summary>
		public RecordList GetArtDom(string strDom)
		{
			RecordList oArtList = new RecordList();
			RecordItem oArticle;
			SQLiteParameter oPm = new SQLiteParameter("@Str",DbType.String);
			oPm.Value = String.Format("%{0}%",strDom);

			using (SQLiteConnection oConn = new SQLiteConnection(_Conn))
			{
				oConn.Open();
				using (SQLiteCommand oCmd = oConn.CreateCommand())
				{
					oCmd.Parameters.Add(oPm);
					oCmd.CommandText = "SELECT ID,Content FROM BT_Article WHERE Content LIKE @Str";
					using (SQLiteDataReader oReader = oCmd.ExecuteReader())
					{
						while (oReader.Read())
						{
							oArticle = new RecordItem();
							oArticle.ID = oReader.GetInt32(0);
							oArticle.Details = oReader.GetString(1);
							oArtList.Add(oArticle);
                        }
					}
				}
			}
			return oArtList;
		}

		/// <summary>
		/// Writes every article in the list under one transaction and one command text. An ID with
		/// no matching row updates nothing and raises no error, and an empty list commits with no
		/// change.
		/// </summary>
		public void SetArtDom(RecordList oArtList)
		{
			var oPms = new SQLiteParameter[]
			{
				new SQLiteParameter("@Content", DbType.String),
				new SQLiteParameter("@Grabble", DbType.String),
				new SQLiteParameter("@Explain", DbType.String),
				new SQLiteParameter("@ID", DbType.Int32, 4)
			};

			using (SQLiteConnection oConn = new SQLiteConnection(_Conn))
			{
				oConn.Open();
				using (SQLiteTransaction oTran = oConn.BeginTransaction())
				{
					using (SQLiteCommand oCmd = oConn.CreateCommand())
					{
						oCmd.Transaction = oTran;
						oCmd.CommandText = "UPDATE BT_Article SET Content=@Content,Grabble=@Grabble,Explain=@Explain WHERE ID=@ID";
						foreach (RecordItem oArticle in oArtList)
						{
							// The same four parameter objects are reused for every row. Clearing
							// first keeps AddRange from attaching a second copy on each pass.
							oCmd.Parameters.Clear();
							oPms[0].Value = oArticle.Details;
							oPms[1].Value = oArticle.Grabble;
							oPms[2].Value = oArticle.Extract;
							oPms[3].Value = oArticle.ID;
							oCmd.Parameters.AddRange(oPms);
							oCmd.ExecuteNonQuery();
						}
					}
					oTran.Commit();
				}
            }
        }

		/// <summary>
		/// Same substring match as GetArtDom, applied to comments and returning ID and Content for
		/// SetComDom.
		/// </summary>
		public RemarkList GetComDom(string strDom)
		{
			RemarkList oComList = new RemarkList();
			RemarkItem oComment;
			SQLiteParameter oPm = new SQLiteParameter("@Str", DbType.String);
			oPm.Value = String.Format("%{0}%", strDom);

			using (SQLiteConnection oConn = new SQLiteConnection(_Conn))
			{
				oConn.Open();
				using (SQLiteCommand oCmd = oConn.CreateCommand())
				{
					oCmd.Parameters.Add(oPm);
					oCmd.CommandText = "SELECT ID,Content FROM BT_Comment WHERE Content LIKE @Str";
					using (SQLiteDataReader oReader = oCmd.ExecuteReader())
					{
						while (oReader.Read())
						{
							oComment = new RemarkItem();
							oComment.ID = oReader.GetInt32(0);
							oComment.Content = oReader.GetString(1);
							oComList.Add(oComment);
						}
					}
				}
			}
			return oComList;
		}

		/// <summary>
		/// Writes each comment's Content back by ID in one transaction, reusing the two parameter
		/// objects as SetArtDom does.
		/// </summary>
		public void SetComDom(RemarkList oComList)
		{
			var oPms = new SQLiteParameter[]
			{
				new SQLiteParameter("@Content", DbType.String),
				new SQLiteParameter("@ID", DbType.Int32, 4)
			};
			using (SQLiteConnection oConn = new SQLiteConnection(_Conn))
			{
				oConn.Open();
				using (SQLiteTransaction oTran = oConn.BeginTransaction())
				{
					using (SQLiteCommand oCmd = oConn.CreateCommand())
					{
						oCmd.Transaction = oTran;
						oCmd.CommandText = "UPDATE BT_Comment SET Content=@Content WHERE ID=@ID";
						foreach (RemarkItem oComment in oComList)
						{
							oCmd.Parameters.Clear();
							oPms[0].Value = oComment.Content;
							oPms[1].Value = oComment.ID;
							oCmd.Parameters.AddRange(oPms);
							oCmd.ExecuteNonQuery();
						}
					}
					oTran.Commit();
				}
			}
		}
	}
}
