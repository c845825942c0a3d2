/*
 * Reads and changes the BT_Fellow table in SQLite and moves rows between it and FellowItem
 * objects. Each method opens its own connection from the connection string stored by the
 * constructor, so instances share no open connection. The Sorting column is the list order:
 * SelectFellow returns rows by it, DeleteFellow closes the gap a removed row leaves, and
 * PinnedFellow swaps a row with the one just before it. InsertFellow does not choose a Sorting
 * value; it stores whatever the item carries.
 */
using System;
using System.Data;
using System.Data.SQLite;

namespace Melleto.Data
{
    /// <summary>
    /// 类：FellowData
    /// </summary>
    public class FellowData
    {
        /// <summary>
        /// The connection string is copied once in the constructor, so an instance keeps using the
        /// value it saw when it was created.
        /// </summary>
        private string _Conn;

        /// <summary>
        /// 方法：连接数据库
        /// </summary>
        public FellowData()
        {
            _Conn = SiteSQL.Conn;
        }

        #region "============="" 查询 ""=============="
        /// <summary>
        /// 按序获取记录列表
        /// </summary>
        /// <returns></returns>
        public FellowList SelectFellow()
        {
            // The list keeps the order the query returns, which is ascending Sorting; rows with
            // equal Sorting come back in no fixed order.
            FellowList FellowList = new FellowList();
            FellowItem FellowItem;

            using (SQLiteConnection myConn = new SQLiteConnection(_Conn))
            {
                myConn.Open();
                using (SQLiteCommand myComm = myConn.CreateCommand())
                {
                    myComm.CommandText = "SELECT ID,Caption,Explain,Address FROM BT_Fellow ORDER BY Sorting ASC";
                    using (SQLiteDataReader Reader = myComm.ExecuteReader())
                    {
                        #region "== SqliteDataReader =="
                        while (Reader.Read())
                        {
                            FellowItem = new FellowItem();
                            // Only ID, Caption, Explain and Address are read, so each item's
                            // Publish stays DateTime.MinValue and its Sorting stays 0; GetString
                            // expects those text columns to be non-NULL.
                            FellowItem.ID = Reader.GetInt32(0);
                            FellowItem.Caption = Reader.GetString(1);
                            FellowItem.Explain = Reader.GetString(2);
                            FellowItem.Address = Reader.GetString(3);
                            FellowList.Add(FellowItem);
                        }
                        #endregion
                    }
                }
            }
            return FellowList;
        }

        #endregion


        #region "============="" 插入 ""=============="
        /// <summary>
        /// 添加一个友链
        /// </summary>
        /// <param name="oFellow"></param>
        /// <returns></returns>
        public int InsertFellow(FellowItem oFellow)
        {
            SQLiteParameter[] prams ={
									 new SQLiteParameter("@Caption",DbType.String,50),
									 new SQLiteParameter("@Explain",DbType.String,250),
									 new SQLiteParameter("@Address",DbType.String,250),
									 new SQLiteParameter("@Sorting",DbType.Int32,4),
                                     new SQLiteParameter("@Publish",DbType.String,4)
									};
            prams[0].Value = oFellow.Caption;
            prams[1].Value = oFellow.Explain;
            prams[2].Value = oFellow.Address;
            // The caller must supply the position; for a list with Sorting 1 to 4, a new last
            // entry needs Sorting 5 set before this call.
            prams[3].Value = oFellow.Sorting;
            // Publish is stored as text in local time with a 24-hour clock, for example
            // "2000-01-31 14:05:09".
            prams[4].Value = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            int nFeID = 0;
            using (SQLiteConnection myConn = new SQLiteConnection(_Conn))
            {
                myConn.Open();
                using (SQLiteCommand myComm = myConn.CreateCommand())
                {
                    // The parameters are added once and stay on the command; the follow-up SELECT
                    // simply ignores them.
                    myComm.Parameters.AddRange(prams);

                    myComm.CommandText = "INSERT INTO BT_Fellow(Caption,Explain,Address,Sorting,Publish) VALUES (@Caption,@Explain,@Address,@Sorting,@Publish)";
                    myComm.ExecuteNonQuery();

                    // The row this connection has just inserted.
                    myComm.CommandText = "SELECT last_insert_rowid()";
                    // last_insert_rowid returns a 64-bit value, and Convert.ToInt32 throws an
                    // OverflowException if the new rowid does not fit in an int.
                    nFeID = Convert.ToInt32(myComm.ExecuteScalar());
                }
            }
            return nFeID;
        }

        #endregion


        #region "============="" 修改 ""=============="
        /// <summary>
        /// 修改一个友链
        /// </summary>
        /// <param name="oFellow"></param>
        /// <returns></returns>
        public int UpdateFellow(FellowItem oFellow)
        {
            SQLiteParameter[] prams ={
                                    new SQLiteParameter("@ID",DbType.Int32,4),
									 new SQLiteParameter("@Caption",DbType.String,50),
									 new SQLiteParameter("@Explain",DbType.String,250),
									 new SQLiteParameter("@Address",DbType.String,250)
									};
            // ID selects the row; Sorting and Publish are left untouched by this update.
            prams[0].Value = oFellow.ID;
            prams[1].Value = oFellow.Caption;
            prams[2].Value = oFellow.Explain;
            prams[3].Value = oFellow.Address;

            using (SQLiteConnection myConn = new SQLiteConnection(_Conn))
            {
                myConn.Open();
                using (SQLiteCommand myComm = myConn.CreateCommand())
                {
                    myComm.Parameters.AddRange(prams);

                    myComm.CommandText = "UPDATE BT_Fellow SET Caption=@Caption,Explain=@Explain,Address=@Address WHERE ID=@ID";
                    myComm.ExecuteNonQuery();
                }
            }
            // The ID passed in is returned whether or not a row with that ID existed.
            return oFellow.ID;
        }

        #endregion


        #region "============="" 删除 ""=============="
        /// <summary>
        /// 删除一个友链
        /// </summary>
        /// <param name="intFelID"></param>
        public int DeleteFellow(int intFelID)
        {
            SQLiteParameter param = new SQLiteParameter("@ID", DbType.Int32, 4);
            param.Value = intFelID;

            // nSort stays 0 when no row has this ID, and 0 both skips the delete and is what the
            // caller gets back.
            int nSort = 0;

            using (SQLiteConnection myConn = new SQLiteConnection(_Conn))
            {
                myConn.Open();
                // The read, the delete and the renumbering run in one transaction, so the table
                // never shows a deleted row with the gap still open; if anything throws before
                // Commit, disposing the transaction rolls it back.
                using (SQLiteTransaction myTran = myConn.BeginTransaction())
                {
                    using (SQLiteCommand myComm = myConn.CreateCommand())
                    {
                        myComm.Parameters.Add(param);

                        myComm.CommandText = "SELECT Sorting FROM BT_Fellow WHERE ID=@ID";
                        using (SQLiteDataReader Reader = myComm.ExecuteReader())
                        {
                            if (Reader.Read()) nSort = Reader.GetInt32(0);
                        }

                        // A row whose Sorting is 0 is treated the same as a missing row and is not
                        // deleted.
                        if (nSort != 0)
                        {
                            myComm.CommandText = "DELETE FROM BT_Fellow WHERE ID=@ID";
                            myComm.ExecuteNonQuery();

                            SQLiteParameter param2 = new SQLiteParameter("@Sort", DbType.Int32, 4);
                            param2.Value = nSort;
                            myComm.Parameters.Add(param2);

                            // Every later row moves up one place to fill the gap: with Sorting 1
                            // to 5, deleting the row at 3 turns 4 and 5 into 3 and 4.
                            myComm.CommandText = "UPDATE BT_Fellow SET Sorting=Sorting-1 WHERE Sorting>@Sort";
                            myComm.ExecuteNonQuery();
                        }
                    }
                    myTran.Commit();
                }
            }
            // The returned value is the removed row's old position, or 0 when nothing was deleted.
            return nSort;
        }
        #endregion


        #region "============="" 排序 ""=============="
        /// <summary>
        /// 置顶一个友链
        /// </summary>
        /// <param name="intFelID"></param>
        public int PinnedFellow(int intFelID)
        {
            SQLiteParameter param = new SQLiteParameter("@nID", DbType.Int32, 4);
            param.Value = intFelID;

            // As in DeleteFellow, 0 here means no row has this ID.
            int nSort = 0;

            using (SQLiteConnection myConn = new SQLiteConnection(_Conn))
            {
                myConn.Open();
                using (SQLiteTransaction myTran = myConn.BeginTransaction())
                {
                    using (SQLiteCommand myComm = myConn.CreateCommand())
                    {
                        myComm.Parameters.Add(param);

                        myComm.CommandText = "SELECT Sorting FROM BT_Fellow WHERE ID=@nID";
                        using (SQLiteDataReader Reader = myComm.ExecuteReader())
                        {
                            if (Reader.Read()) nSort = Reader.GetInt32(0);
                        }

                        // A row already at position 1, or one that was not found, is left as it
                        // is.
                        if (nSort > 1)
                        {
                            int nID = 0;

                            SQLiteParameter param2 = new SQLiteParameter("@Sort", DbType.Int32, 4);
                            param2.Value = nSort;
                            myComm.Parameters.Add(param2);

                            // The neighbour is the row with the highest Sorting below this one,
                            // that is, the entry just before it in the list.
                            myComm.CommandText = "SELECT ID FROM BT_Fellow WHERE Sorting<@Sort ORDER BY Sorting DESC LIMIT 1";
                            using (SQLiteDataReader Reader = myComm.ExecuteReader())
                            {
                                if (Reader.Read()) nID = Reader.GetInt32(0);
                            }

                            if (nID != 0)
                            {
                                SQLiteParameter param3 = new SQLiteParameter("@sID", DbType.Int32, 4);
                                param3.Value = nID;
                                myComm.Parameters.Add(param3);

                                // The two rows swap their Sorting values, also across a gap: 5 and 2
                                // become 2 and 5.
                                myComm.CommandText = "UPDATE BT_Fellow SET Sorting = (SELECT Sorting FROM BT_Fellow WHERE ID =@sID) WHERE ID =@nID";
                                // This update must run first: its subquery reads the neighbour's
                                // value before the next statement overwrites it. Example: ID 7 at
                                // 3 and neighbour ID 4 at 2; ID 7 becomes 2, then ID 4 becomes 3.
                                myComm.ExecuteNonQuery();

                                myComm.CommandText = "UPDATE BT_Fellow SET Sorting = @Sort WHERE ID =@sID";
                                myComm.ExecuteNonQuery();
                            }
                        }
                    }
                    myTran.Commit();
                }
            }

            // The row's position before the move is returned: 0 if not found, 1 if it was already
            // first.
            return nSort;
        }
        #endregion
    }
}
