/*
 * Maintains folder rows in BT_Folder and keeps the article counters in BT_Folder.NumPost and
 * BT_Setting.NumPost in step when folders are merged or deleted. Each method opens its own
 * connection from SiteSQL.Conn and disposes it before returning. Folder order comes from the
 * integer Sorting column: SelectFolder lists folders by it, PinnedFolder swaps a folder with the
 * one before it, and DeleteFolder closes the gap that a deleted folder leaves. CheckLocale tests
 * whether a Locale value is free before a folder is saved. TicketItem, declared alongside, holds
 * an ID, a caption, article text and a post count.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Collections.Generic;

namespace Melleto.Data
{
	public class FolderData
	{
		private string _Conn;

		public FolderData()
		{
			_Conn = SiteSQL.Conn;
		}

        /// <summary>
        /// Returns all folders in ascending Sorting order; an empty table gives an empty list.
        /// </summary>
        public FolderList SelectFolder()
        {
            FolderList oList = new FolderList();
            using (SQLiteConnection oConn = new SQLiteConnection(_Conn))
            {
                oConn.Open();
                using (SQLiteCommand oSql = oConn.CreateCommand())
                {
                    oSql.CommandText = "SELECT ID,Locale,Caption,NumPost,Sorting FROM BT_Folder ORDER BY Sorting ASC";
                    using (SQLiteDataReader oRead = oSql.ExecuteReader())
                    {
                        while (oRead.Read())
                        {
                            FolderItem oFolder = new FolderItem();
                            oFolder.ID = oRead.GetInt32(0);
                            oFolder.Locale = oRead.GetString(1);
                            oFolder.Caption = oRead.GetString(2);
                            oFolder.NumPost = oRead.GetInt32(3);
                            oList.Add(oFolder);
                        }
                    }
                }
            }
            return oList;
        }

		/// <summary>
		/// Inserts a folder and returns the new row's ID.
		/// </summary>
		public int InsertFolder(FolderItem oFolder)
        {
            SQLiteParameter[] sqlParams = new SQLiteParameter[3];
            sqlParams[0] = new SQLiteParameter("@Locale", DbType.String, 50);
            sqlParams[0].Value = oFolder.Locale;

            sqlParams[1] = new SQLiteParameter("@Caption", DbType.String, 50);
            sqlParams[1].Value = oFolder.Caption;

            sqlParams[2] = new SQLiteParameter("@Sorting", DbType.Int32, 4);
            sqlParams[2].Value = oFolder.Sorting;
			
			// Sorting is stored as given; other folders are not renumbered to make room for it.
			int intID = 0;
            using (SQLiteConnection oConn = new SQLiteConnection(_Conn))
            {
                oConn.Open();
                using (SQLiteCommand oSql = oConn.CreateCommand())
                {
                    oSql.Parameters.AddRange(sqlParams);

                    oSql.CommandText = "INSERT INTO BT_Folder(Locale,Caption,Sorting) VALUES(@Locale,@Caption,@Sorting)";
                    oSql.ExecuteNonQuery();

                    // The row this connection has just inserted.
                    oSql.CommandText = "SELECT last_insert_rowid()";
                    intID = Convert.ToInt32(oSql.ExecuteScalar());
                }
            }
			return intID;
        }

		/// <summary>
		/// Changes only Caption and Locale, leaving Sorting and NumPost as they are. Returns
		/// oFolder.ID whether or not a row with that ID existed.
		/// </summary>
		public int UpdateFolder(FolderItem oFolder)
        {
            SQLiteParameter[] sqlParams = new SQLiteParameter[3];
            sqlParams[0] = new SQLiteParameter("@cID", DbType.Int32, 4);
            sqlParams[0].Value = oFolder.ID;

            sqlParams[1] = new SQLiteParameter("@Locale", DbType.String, 50);
            sqlParams[1].Value = oFolder.Locale;

            sqlParams[2] = new SQLiteParameter("@Caption", DbType.String, 50);
            sqlParams[2].Value = oFolder.Caption;
			
			using (SQLiteConnection oConn = new SQLiteConnection(_Conn))
            {
                oConn.Open();
                using (SQLiteCommand oSql = oConn.CreateCommand())
                {
                    oSql.Parameters.AddRange(sqlParams);
			
                    oSql.CommandText = "UPDATE BT_Folder SET Caption=@Caption,Locale=@Locale WHERE ID=@cID";
                    oSql.ExecuteNonQuery();
                }
            }
			return oFolder.ID;
        }

		/// <summary>
		/// Moves all articles from folder intOld to intNew and transfers the post count, leaving
		/// the old folder in place with NumPost 0. For example, if the old folder holds 7 articles
		/// and the new one has NumPost 3, the new one ends at 10 and the old one at 0.
		/// </summary>
		public void RemoveFolder(int intOld,int intNew)
		{	
            SQLiteParameter[] sqlParams = new SQLiteParameter[2];
            sqlParams[0] = new SQLiteParameter("@oID", DbType.Int32, 4);
            sqlParams[0].Value = intOld;

            sqlParams[1] = new SQLiteParameter("@nID", DbType.Int32, 4);
            sqlParams[1].Value = intNew;

            using (SQLiteConnection oConn = new SQLiteConnection(_Conn))
            {
                oConn.Open();
                using (SQLiteTransaction oTran = oConn.BeginTransaction())
                {
                    using (SQLiteCommand oSql = oConn.CreateCommand())
                    {
                        oSql.Parameters.AddRange(sqlParams);
			
                        // The count has to be read before the move, because afterwards no article
                        // has Parent=@oID and the count would be 0. The increment uses this actual
                        // article count, not the old folder's NumPost.
                        oSql.CommandText = "SELECT COUNT(ID) FROM BT_Article WHERE Parent=@oID";
                        SQLiteParameter sqlPara = new SQLiteParameter("@Num", DbType.Int32, 4);
                        sqlPara.Value = Convert.ToInt32(oSql.ExecuteScalar());
                        oSql.Parameters.Add(sqlPara);
			
                        oSql.CommandText = "UPDATE BT_Article SET Parent = @nID WHERE Parent=@oID";
                        oSql.ExecuteNonQuery();

                        oSql.CommandText = "UPDATE BT_Folder SET NumPost = NumPost + @Num WHERE ID=@nID";
                        oSql.ExecuteNonQuery();

                        oSql.CommandText = "UPDATE BT_Folder SET NumPost = 0 WHERE ID=@oID";
                        oSql.ExecuteNonQuery();
                    }
                    // The move and both counter updates commit together, or roll back when the
                    // transaction is disposed after an exception.
                    oTran.Commit();
                }
            }
		}

        /// <summary>
        /// Moves a folder up one place by swapping its Sorting with the folder directly before it.
        /// Returns the folder's Sorting from before the swap, or 0 when no folder has that ID.
        /// </summary>
        public int PinnedFolder(int intCatID)
        {
            SQLiteParameter sqlParam = new SQLiteParameter("@cID", DbType.Int32, 4);
            sqlParam.Value = intCatID;

            int intSort = 0;
            using (SQLiteConnection oConn = new SQLiteConnection(_Conn))
            {
                oConn.Open();
                using (SQLiteCommand oSql = oConn.CreateCommand())
                {
                    oSql.Parameters.Add(sqlParam);

                    oSql.CommandText = "SELECT Sorting FROM BT_Folder WHERE ID=@cID";
                    using (SQLiteDataReader oRead = oSql.ExecuteReader())
                    {
                        if (oRead.Read())
                        {
                            intSort = oRead.GetInt32(0);
                        }
                    }

                    // A Sorting of 1 or less counts as already at the top, so nothing changes.
                    if (intSort > 1)
                    {
                        int intTemp = 0;
                        SQLiteParameter sqlSort = new SQLiteParameter("@Sort", DbType.Int32, 4);
                        sqlSort.Value = intSort;
                        oSql.Parameters.Add(sqlSort);

                        // Picks the nearest lower Sorting rather than Sorting-1, so gaps in the
                        // numbering are skipped.
                        oSql.CommandText = "SELECT ID FROM BT_Folder WHERE Sorting<@Sort ORDER BY Sorting DESC LIMIT 1";
                        using (SQLiteDataReader oRead = oSql.ExecuteReader())
                        {
                            if (oRead.Read())
                            {
                                intTemp = oRead.GetInt32(0);
                            }
                        }

                        // intTemp stays 0 when no folder has a lower Sorting, and then no update
                        // runs.
                        if (intTemp != 0)
                        {
                            SQLiteParameter sqlNew= new SQLiteParameter("@nID", DbType.Int32, 4);
                            sqlNew.Value = intTemp;
                            oSql.Parameters.Add(sqlNew);

                            // The two rows swap their Sorting values, also across a gap: 5 and 3
                            // become 3 and 5.
                            oSql.CommandText = "UPDATE BT_Folder SET Sorting = (SELECT Sorting FROM BT_Folder WHERE ID =@nID) WHERE ID =@cID";
                            oSql.ExecuteNonQuery();
                        
                            // This runs second because the update above has already read the
                            // neighbour's old Sorting; in the reverse order both rows would end up
                            // with @Sort.
                            oSql.CommandText = "UPDATE BT_Folder SET Sorting = @Sort WHERE ID =@nID";
                            oSql.ExecuteNonQuery();
                        }
                    }
                }
            }
            return intSort;
        }


		/// <summary>
		/// Deletes a folder together with its articles. Returns the folder's ID, or 0 when no
		/// folder matches, in which case nothing is deleted.
		/// </summary>
		public int DeleteFolder(int intCatID)
		{	
            SQLiteParameter sqlParam = new SQLiteParameter("@cID", DbType.Int32, 4);
            sqlParam.Value = intCatID;

            int intID = 0;
            int intSort = 0;
            using (SQLiteConnection oConn = new SQLiteConnection(_Conn))
            {
                oConn.Open();
                using (SQLiteCommand oSql = oConn.CreateCommand())
                {
                    oSql.Parameters.Add(sqlParam);

                    oSql.CommandText = "SELECT ID,Sorting FROM BT_Folder WHERE ID=@cID";
                    using (SQLiteDataReader oRead = oSql.ExecuteReader())
                    {
                        if (oRead.Read())
                        {
                            intID = oRead.GetInt32(0);
                            intSort = oRead.GetInt32(1);
                        }
                    }

                    if (intID != 0)
                    {
                        // Counted before the delete so that the site-wide NumPost can be lowered
                        // by the number of articles removed.
                        oSql.CommandText = "SELECT COUNT(ID) FROM BT_Article WHERE Parent=@cID";
                        int intNum = Convert.ToInt32(oSql.ExecuteScalar());

                        SQLiteParameter[] sqlPara = new SQLiteParameter[2];
                        sqlPara[0] = new SQLiteParameter("@Num", DbType.Int32, 4);
                        sqlPara[0].Value = intNum;

                        sqlPara[1] = new SQLiteParameter("@Sort", DbType.Int32);
                        sqlPara[1].Value = intSort;
                        oSql.Parameters.AddRange(sqlPara);

                        oSql.CommandText = "DELETE FROM BT_Article WHERE Parent=@cID";
                        oSql.ExecuteNonQuery();

                        oSql.CommandText = "DELETE FROM BT_Folder WHERE ID=@cID";
                        oSql.ExecuteNonQuery();

                        // Closes the gap in the ordering. With folders at 1, 2, 3 and 4, deleting
                        // 2 makes 3 and 4 become 2 and 3.
                        oSql.CommandText = "UPDATE BT_Folder SET Sorting=Sorting-1 WHERE Sorting>@Sort";
                        oSql.ExecuteNonQuery();

                        oSql.CommandText = "UPDATE BT_Setting SET NumPost=NumPost-@Num";
                        oSql.ExecuteNonQuery();
                    }
                }
            }
            return intID;
		}


		/// <summary>
		/// Returns true when no other folder uses strFoUrl as its Locale. An intFoID of 0 checks
		/// all folders, as for a new folder. A non-zero ID leaves out that folder's own row, so
		/// saving a folder with its unchanged Locale still passes.
		/// </summary>
		public bool CheckLocale(int intFoID, string strFoUrl)
		{
            SQLiteParameter[] sqlParams = new SQLiteParameter[2];
            sqlParams[0] = new SQLiteParameter("@ID", DbType.String, 50);
            sqlParams[0].Value = intFoID;

            sqlParams[1] = new SQLiteParameter("@Locale", DbType.String, 50);
            sqlParams[1].Value = strFoUrl;
			
			bool bolRet = false;
            using (SQLiteConnection oConn = new SQLiteConnection(_Conn))
            {
                oConn.Open();
                using (SQLiteCommand oSql = oConn.CreateCommand())
                {
                    oSql.Parameters.AddRange(sqlParams);
                    if (intFoID == 0)
                    {
                        oSql.CommandText = "SELECT COUNT(ID) FROM BT_Folder WHERE Locale = @Locale";
                    }
                    else
                    {
                        oSql.CommandText = "SELECT COUNT(ID) FROM BT_Folder WHERE Locale = @Locale AND ID != @ID";
                    }
			
                    bolRet = 0 == Convert.ToInt32(oSql.ExecuteScalar());
                }
            }
			return bolRet;
		}
	}

    /// <summary>
    /// Holds an ID, caption, article text and post count; ID and NumPost start at 0 and the strings
    /// start as null.
    /// </summary>
    public class TicketItem
    {
        private int _ID = 0;
        public int ID
        {
            get { return _ID; } 
            set { _ID = value; } 
        }

        private string _Caption;
        public string Caption
        {
            get { return _Caption; }
            set { _Caption = value; }
        }

        private string _Article;
        public string Article
        {
            get { return _Article; }
            set { _Article = value; }
        }

        private int _NumPost = 0;
        public int NumPost
        {
            get { return _NumPost; }
            set { _NumPost = value; }
        }
    }
}
