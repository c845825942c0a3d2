/*
 * Reads and writes attachment rows in SQLite, opening a fresh connection from the stored
 * connection string for each call and disposing it before the call returns. SelectAttach counts
 * one author's attachments, optionally filtered by a group of file suffixes, and then fetches one
 * page of them, newest first. Both InsertAttach overloads add rows to BT_Attach and raise the
 * NumFile counters on BT_Member and BT_Setting inside one transaction, so the rows and the counter
 * changes commit together. The only state shared between calls is the connection string read in
 * the constructor.
 */
using System;
using System.Data;
using System.Data.SQLite;

namespace Melleto.Data
{
	public class AttachData
	{
		/// <summary>
		/// Connection string copied once from SiteSQL.Conn at construction; each method opens its
		/// own connection with it.
		/// </summary>
		private string _Conn;

		public AttachData()
		{
			_Conn = SiteSQL.Conn;
		}

		/// <summary>
		/// Sets oList.Number to the count of matching rows across all pages, and adds only the rows
		/// of page intCurPage, where the first page is 1.
		/// </summary>
		public AttachList SelectAttach(int intUserID, byte bteNature, int intCurPage, int btePerPage)
		{
			AttachList oList = new AttachList();
			string strExt = String.Empty;
			// bteNature 1 limits the results to image suffixes and 2 to audio and video suffixes.
			// Any other value leaves strExt empty, so all of the author's attachments match. The
			// same fixed fragment is formatted into both queries, so the count and the page use
			// the same filter.
			switch (bteNature)
			{				
				case 1:
					strExt = " AND Suffix IN ('png','gif','jpg','jpeg','bmp')";
					break;
				case 2:
					strExt = " AND Suffix IN ('flv','mp3','wma','wmv','ra','avi','rm','ram','rmvb','mpg','swf','mov','asf','mid','qt')";
					break;
			}

            SQLiteParameter[] sqlParams = new SQLiteParameter[3];
            sqlParams[0] = new SQLiteParameter("@MemID", DbType.Int32, 4);
            sqlParams[0].Value = intUserID;

            sqlParams[1] = new SQLiteParameter("@CurPG", DbType.Int32, 4);
            // Converts a page number to a row offset. Page 3 with 10 per page gives (3-1)*10 = 20,
            // so rows 21 to 30 come back; page 1 gives offset 0.
            sqlParams[1].Value = (intCurPage - 1) * btePerPage;

            sqlParams[2] = new SQLiteParameter("@PerPG", DbType.Int32, 4);
            sqlParams[2].Value = btePerPage;

            using (SQLiteConnection oConn = new SQLiteConnection(_Conn))
            {
                oConn.Open();
                using (SQLiteCommand oSql = oConn.CreateCommand())
                {
                    // All three parameters are bound once and stay on the command for both
                    // queries; the count query just does not reference @CurPG or @PerPG.
                    oSql.Parameters.AddRange(sqlParams);

                    oSql.CommandText = String.Format("SELECT COUNT(ID) FROM BT_Attach WHERE Author=@MemID{0}", strExt);
                    oList.Number = Convert.ToInt32(oSql.ExecuteScalar());

                    // A zero count skips the page query, so the list is returned empty with Number
                    // 0.
                    if (oList.Number != 0)
                    {
                        oSql.CommandText = String.Format("SELECT ID,Filename,Prefix,Suffix,Publish FROM BT_Attach WHERE Author=@MemID{0} ORDER BY Publish DESC LIMIT @PerPG OFFSET @CurPG", strExt);
                        using (SQLiteDataReader oRead = oSql.ExecuteReader())
                        {
                            while (oRead.Read())
                            {
                                AttachItem oAttach = new AttachItem();
                                // ID is read as text, matching the string ID that InsertAttach
                                // writes.
                                oAttach.ID = oRead.GetString(0);
                                oAttach.Filename = oRead.GetString(1);
                                oAttach.Prefix = oRead.GetString(2);
                                oAttach.Suffix = oRead.GetString(3);
                                // InsertAttach stores Publish as "yyyy-MM-dd HH:mm:ss" text, and
                                // it is parsed back into a DateTime here.
                                oAttach.Publish = oRead.GetDateTime(4);
                                oList.Add(oAttach);
                            }
                        }
                    }
                }
            }

			return oList;
		}

		/// <summary>
		/// Inserts one attachment and adds 1 to its author's NumFile and to the site-wide NumFile.
		/// </summary>
		public void InsertAttach(AttachItem oAttach)
		{
            SQLiteParameter[] sqlParams = new SQLiteParameter[9];
            sqlParams[0] = new SQLiteParameter("@ID", DbType.String);
            sqlParams[0].Value = oAttach.ID;

            sqlParams[1] = new SQLiteParameter("@Author", DbType.Int32, 4);
            sqlParams[1].Value = oAttach.Author.ID;

            sqlParams[2] = new SQLiteParameter("@Mimetype", DbType.String, 50);
            sqlParams[2].Value = oAttach.Mimetype;

            sqlParams[3] = new SQLiteParameter("@Filename", DbType.String, 50);
            sqlParams[3].Value = oAttach.Filename;

            sqlParams[4] = new SQLiteParameter("@Prefix", DbType.String, 6);
            sqlParams[4].Value = oAttach.Prefix;

            sqlParams[5] = new SQLiteParameter("@Suffix", DbType.String, 20);
            sqlParams[5].Value = oAttach.Suffix;

            sqlParams[6] = new SQLiteParameter("@Filesize", DbType.Int32, 4);
            sqlParams[6].Value = oAttach.Filesize;

            sqlParams[7] = new SQLiteParameter("@Address", DbType.String, 20);
            sqlParams[7].Value = oAttach.Address;

            sqlParams[8] = new SQLiteParameter("@Publish", DbType.String);
            // Publish is stamped with the local server time at the moment of the call, formatted
            // as text; any Publish already set on oAttach is not written.
            sqlParams[8].Value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            using (SQLiteConnection oConn = new SQLiteConnection(_Conn))
            {
                oConn.Open();
                // If any statement throws, Commit is never reached and disposing the transaction
                // rolls it back, so the row and both counters change together or not at all.
                using (SQLiteTransaction oTran = oConn.BeginTransaction())
                {
                    using (SQLiteCommand oSql = oConn.CreateCommand())
                    {
                        oSql.Parameters.AddRange(sqlParams);

                        oSql.CommandText = "INSERT INTO BT_Attach(ID,Author,Mimetype,Filename,Prefix,Suffix,Filesize,Address,Publish) VALUES(@ID,@Author,@Mimetype,@Filename,@Prefix,@Suffix,@Filesize,@Address,@Publish)";
                        oSql.ExecuteNonQuery();

                        oSql.CommandText = "UPDATE BT_Member SET NumFile=NumFile+1 WHERE ID=@Author";
                        oSql.ExecuteNonQuery();

                        // There is no WHERE clause, so every row of BT_Setting is incremented.
                        oSql.CommandText = "UPDATE BT_Setting SET NumFile=NumFile+1";
                        oSql.ExecuteNonQuery();
                    }
                    oTran.Commit();
                }
            }
		}

		/// <summary>
		/// Inserts a batch in one transaction, reusing one command and one parameter array for
		/// every row.
		/// </summary>
		public void InsertAttach(AttachList oAttList)
		{
			int intUserID = 0;
			// The count is taken before the loop and added to each counter in a single update. An
			// empty list inserts nothing and adds 0.
			int intNumber = oAttList.Count;

            SQLiteParameter[] sqlParams = new SQLiteParameter[9];
            sqlParams[0] = new SQLiteParameter("@ID", DbType.String);
            sqlParams[1] = new SQLiteParameter("@Author", DbType.Int32, 4);
            sqlParams[2] = new SQLiteParameter("@Mimetype", DbType.String, 50);
            sqlParams[3] = new SQLiteParameter("@Filename", DbType.String, 50);
            sqlParams[4] = new SQLiteParameter("@Prefix", DbType.String, 6);
            sqlParams[5] = new SQLiteParameter("@Suffix", DbType.String, 20);
            sqlParams[6] = new SQLiteParameter("@Filesize", DbType.Int32, 4);
            sqlParams[7] = new SQLiteParameter("@Address", DbType.String, 20);
            sqlParams[8] = new SQLiteParameter("@Publish", DbType.String);

            using (SQLiteConnection oConn = new SQLiteConnection(_Conn))
            {
                oConn.Open();
                using (SQLiteTransaction oTran = oConn.BeginTransaction())
                {
                    using (SQLiteCommand oSql = oConn.CreateCommand())
                    {
                        oSql.CommandText = "INSERT INTO BT_Attach(ID,Author,Mimetype,Filename,Prefix,Suffix,Filesize,Address,Publish) VALUES(@ID,@Author,@Mimetype,@Filename,@Prefix,@Suffix,@Filesize,@Address,@Publish)";
                        foreach (AttachItem oAttach in oAttList)
                        {
                            // The reused parameter objects are detached and then re-added on each
                            // pass after their values change.
                            oSql.Parameters.Clear();
                            // After the loop, intUserID holds the author of the last item, and the
                            // member update credits all intNumber files to that one author, so the
                            // list is expected to hold a single author's files; with an empty list
                            // it stays 0.
                            intUserID = oAttach.Author.ID;

                            sqlParams[0].Value = oAttach.ID;
                            sqlParams[1].Value = intUserID;
                            sqlParams[2].Value = oAttach.Mimetype;
                            sqlParams[3].Value = oAttach.Filename;
                            sqlParams[4].Value = oAttach.Prefix;
                            sqlParams[5].Value = oAttach.Suffix;
                            sqlParams[6].Value = oAttach.Filesize;
                            sqlParams[7].Value = oAttach.Address;
                            // Each row gets its own timestamp, so rows in one batch can differ by
                            // a second.
                            sqlParams[8].Value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                            oSql.Parameters.AddRange(sqlParams);
                            oSql.ExecuteNonQuery();
                        }

                        // The insert parameters are cleared so the counter updates can bind their
                        // own @Author and @Number.
                        oSql.Parameters.Clear();
                        {
                            SQLiteParameter[] sqlPara = new SQLiteParameter[2];
                            sqlPara[0] = new SQLiteParameter("@Author", DbType.Int32, 4);
                            sqlPara[0].Value = intUserID;

                            sqlPara[1] = new SQLiteParameter("@Number", DbType.Int32, 4);
                            sqlPara[1].Value = intNumber;
                            oSql.Parameters.AddRange(sqlPara);

                            oSql.CommandText = "UPDATE BT_Member SET NumFile=NumFile+@Number WHERE ID=@Author";
                            oSql.ExecuteNonQuery();

                            oSql.CommandText = "UPDATE BT_Setting SET NumFile=NumFile+@Number";
                            oSql.ExecuteNonQuery();
                        }
                    }
                    oTran.Commit();
                }
            }
		}
	}
}
