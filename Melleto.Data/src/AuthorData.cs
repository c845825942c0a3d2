/*
 * Reads and writes member accounts in the BT_Member table of the SQLite database named by
 * SiteSQL.Conn. That string must be set before an AuthorData is constructed, because the
 * constructor copies it once. Every method opens its own connection, runs parameterized commands
 * and disposes everything before returning, so an instance holds no open state between calls.
 * Login has three steps: the four-argument SelectAuthor checks name and password and stores a
 * session token, the three-argument SelectAuthor later accepts that token and may replace it, and
 * ExitIn clears it. Single-member lookups that find nothing return an AuthorItem whose ID is 0
 * rather than null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Text;

namespace Melleto.Data
{
    public class AuthorData
    {
        #region 账户数据操作
        /// <summary>
        /// Connection string copied from SiteSQL.Conn in the constructor; assigning SiteSQL.Conn
        /// later does not change the value an existing instance uses.
        /// </summary>
        private string _Conn;
        public AuthorData()
        {
            _Conn = SiteSQL.Conn;
        }
        /// <summary>
        /// 检测管理员权限账户
        /// </summary>
        public string GetAdmAuthor()
        {
            // Fallback name returned when no member has a Grade above 0.
            string aName = "MelletoAdm";
            using (SQLiteConnection conn = new SQLiteConnection(_Conn))
            {
                conn.Open();
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    // Among members with a positive Grade, picks the one with the most posts. When
                    // several share the highest NumPost, which one comes first is left to SQLite.
                    cmd.CommandText = "SELECT UserName FROM BT_Member WHERE Grade > 0 ORDER BY NumPost DESC LIMIT 1";
                    using (SQLiteDataReader read = cmd.ExecuteReader())
                    {
                        if (read.Read())
                        {
                            aName = read.GetString(0);
                        }
                    }
                }
            }
            return aName;
        }

        /// <summary>
        /// 读取账户列表
        /// </summary>
        public AuthorList SelectAuthor()
        {
            // Returns an empty list, not null, when BT_Member has no rows.
            AuthorList listItem = new AuthorList();
            AuthorItem oAuthorItem;
            using (SQLiteConnection conn = new SQLiteConnection(_Conn))
            {
                conn.Open();
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    // The column order here fixes the ordinals read below. PassWord, NumComm and
                    // the session columns are not selected, so those members of each AuthorItem
                    // are left unset.
                    cmd.CommandText = "SELECT ID,Grade,UserName,UserMail,Publish,NumPost FROM BT_Member";
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            oAuthorItem = new AuthorItem();
                            oAuthorItem.ID = reader.GetInt32(0);
                            oAuthorItem.Grade = reader.GetByte(1);
                            oAuthorItem.UserName = reader.GetString(2);
                            oAuthorItem.UserMail = reader.GetString(3);
                            // The stored Publish value must be one the provider parses as a date;
                            // InsertAuthor writes it as yyyy-MM-dd HH:mm:ss text.
                            oAuthorItem.Publish = reader.GetDateTime(4);
                            oAuthorItem.NumPost = reader.GetInt32(5);
                            listItem.Add(oAuthorItem);
                        }
                    }
                }
            }
            return listItem;
        }

        /// <summary>
        /// 判断昵称是否存在
        /// </summary>
        /// <param name="strUsername">昵称</param>
        public bool ExistUsername(string strUsername)
        {
            int intCount = 0;
            // Registration check: any row already holding this exact UserName makes the result
            // true, including when duplicates already exist, because the count is only compared
            // with zero.
            SQLiteParameter p0 = new SQLiteParameter("@UserName", DbType.String, 32) { Value = strUsername };
            using (SQLiteConnection conn = new SQLiteConnection(_Conn))
            {
                conn.Open();
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.Parameters.Add(p0);
                    cmd.CommandText = "SELECT COUNT(ID) FROM BT_Member WHERE UserName=@UserName";
                    // COUNT without GROUP BY always yields one row, so ExecuteScalar returns a
                    // number even when nothing matches.
                    intCount = Convert.ToInt32(cmd.ExecuteScalar());
                }
            }
            return intCount != 0;
        }
        /// <summary>
        /// Edit-time variant that leaves out the member's own row, so keeping one's current name is
        /// not reported as taken. Example: member 7 saving its own name gives false; member 8
        /// choosing member 7's name gives true.
        /// </summary>
        public bool ExistUsername(string strUsername,int intUserID)
        {
            int intCount = 0;
            SQLiteParameter[] p0 = { 
                new SQLiteParameter("@UserName", DbType.String, 32) { Value = strUsername }, 
                new SQLiteParameter("@UserID", DbType.Int32) { Value = intUserID } 
            };
            using (SQLiteConnection conn = new SQLiteConnection(_Conn))
            {
                conn.Open();
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.Parameters.AddRange(p0);
                    cmd.CommandText = "SELECT COUNT(ID) FROM BT_Member WHERE UserName=@UserName AND ID != @UserID";
                    intCount = Convert.ToInt32(cmd.ExecuteScalar());
                }
            }
            return intCount != 0;
        }

        /// <summary>
        /// 判断邮箱是否存在
        /// </summary>
        /// <param name="strUsermail">邮箱</param>
        public bool ExistUsermail(string strUsermail)
        {
            // Same check as ExistUsername but on UserMail. The value is compared as given, with no
            // trimming or case folding in this code, so the result follows SQLite's equality for
            // that column.
            int intCount = 0;
            SQLiteParameter p0 = new SQLiteParameter("@UserMail", DbType.String, 32) { Value = strUsermail };
            using (SQLiteConnection conn = new SQLiteConnection(_Conn))
            {
                conn.Open();
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.Parameters.Add(p0);
                    cmd.CommandText = "SELECT COUNT(ID) FROM BT_Member WHERE UserMail=@UserMail";
                    intCount = Convert.ToInt32(cmd.ExecuteScalar());
                }
            }
            return intCount != 0;
        }
        /// <summary>
        /// Edit-time variant: the row whose ID is intUserID is ignored, so a member's own address
        /// does not count as taken.
        /// </summary>
        public bool ExistUsermail(string strUsermail,int intUserID)
        {
            int intCount = 0;
            SQLiteParameter[] p0 = { 
                new SQLiteParameter("@UserMail", DbType.String, 32) { Value = strUsermail }, 
                new SQLiteParameter("@UserID", DbType.Int32) { Value = intUserID } 
            };
            using (SQLiteConnection conn = new SQLiteConnection(_Conn))
            {
                conn.Open();
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.Parameters.AddRange(p0);
                    cmd.CommandText = "SELECT COUNT(ID) FROM BT_Member WHERE UserMail=@UserMail AND ID != @UserID";
                    intCount = Convert.ToInt32(cmd.ExecuteScalar());
                }
            }
            return intCount != 0;
        }
        /// <summary>
        /// 读取录用账户
        /// </summary>
        /// <param name="strUsername">用户名</param>
        /// <param name="strPassword">登陆密码</param>
        public AuthorItem SelectAuthor(string strUsername, string strPassword)
        {
            // Checks credentials only. Unlike the four-argument overload, it reads no UserMail and
            // stores no session token.
            AuthorItem oAuthorItem = new AuthorItem();
            // Stays 0 when no row matches both name and password, and callers test ID to detect a
            // failed login.
            oAuthorItem.ID = 0;
            SQLiteParameter[] p = { 
                new SQLiteParameter("@Username", DbType.String, 32) { Value = strUsername },
                new SQLiteParameter("@Password", DbType.String, 64) { Value = strPassword }
            };
            using (SQLiteConnection conn = new SQLiteConnection(_Conn))
            {
                conn.Open();
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.Parameters.AddRange(p);
                    // The password is compared directly with the stored Password column, so it
                    // must be passed in the same form that InsertAuthor or UpdateAuthor wrote.
                    cmd.CommandText = "SELECT ID,Grade,Username,NumPost,NumComm FROM BT_Member WHERE Username=@Username AND Password=@Password";
                    using (SQLiteDataReader loginReader = cmd.ExecuteReader())
                    {
                        if (loginReader.Read())
                        {
                            oAuthorItem.ID = loginReader.GetInt32(0);
                            oAuthorItem.Grade = loginReader.GetByte(1);
                            oAuthorItem.UserName = loginReader.GetString(2);
                            oAuthorItem.NumPost = loginReader.GetInt32(3);
                            oAuthorItem.NumComm = loginReader.GetInt32(4);
                        }
                    }
                }
            }
            return oAuthorItem;
        }
        /// <summary>
        /// 读取录用账户
        /// </summary>
        /// <param name="strUsername">用户名</param>
        /// <param name="strPassword">登陆密码</param>
        /// <param name="strValidate">验证编码</param>
        /// <param name="bolConserve">是否保持登陆</param>
        public AuthorItem SelectAuthor(string strUsername, string strPassword, string strValidate, bool bolConserve)
        {
            AuthorItem oAuthorItem = new AuthorItem();
            // ID 0 marks a failed login; on that path the token is neither returned nor stored.
            oAuthorItem.ID = 0;
            SQLiteParameter[] p = { 
                new SQLiteParameter("@Username", DbType.String, 32) { Value = strUsername },
                new SQLiteParameter("@Password", DbType.String, 64) { Value = strPassword },
                new SQLiteParameter("@Validate", DbType.String, 64){ Value = strValidate },
                new SQLiteParameter("@Conserve", DbType.Boolean){ Value = bolConserve }
            };
            using (SQLiteConnection conn = new SQLiteConnection(_Conn))
            {
                conn.Open();
                // The credential check and the token write share one transaction and are committed
                // together.
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        // @Validate and @Conserve are bound now for the UPDATE that later reuses
                        // this command; the SELECT does not reference them.
                        cmd.Parameters.AddRange(p);
                        // The GetXxx ordinals below follow this column list, so the two must
                        // change together.
                        cmd.CommandText = "SELECT ID,Grade,UserName,UserMail,NumPost,NumComm FROM BT_Member WHERE Username=@Username AND Password=@Password";
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                oAuthorItem.ID = reader.GetInt32(0);
                                oAuthorItem.Grade = reader.GetByte(1);
                                oAuthorItem.UserName = reader.GetString(2);
                                oAuthorItem.UserMail = reader.GetString(3);
                                oAuthorItem.NumPost = reader.GetInt32(4);
                                oAuthorItem.NumComm = reader.GetInt32(5);
                                // The result carries the caller's token and keep-logged-in flag,
                                // the same values the UPDATE below stores.
                                oAuthorItem.ValiDate = strValidate;
                                oAuthorItem.Conserve = bolConserve;
                            }
                        }
                        // Only a matched login writes the token; a failed one changes no row.
                        if (oAuthorItem.ID != 0)
                        {
                            // Parameters bound for the SELECT stay on the command, so adding @ID
                            // is enough for the UPDATE to use @Validate and @Conserve.
                            SQLiteParameter p2 = new SQLiteParameter("@ID", DbType.Int32, 4) { Value = oAuthorItem.ID };
                            cmd.Parameters.Add(p2);
                            // Overwrites any earlier token, so a new login ends the session of an
                            // older token for the same member. Example: login A stores t1, then
                            // login B stores t2; a later check with t1 then fails the
                            // Validate=@OldValidate test.
                            cmd.CommandText = "UPDATE BT_Member SET ValiDate=@Validate,Conserve=@Conserve WHERE ID=@ID";
                            cmd.ExecuteNonQuery();
                        }
                    }
                    // Reached only if no command threw. If one throws, the transaction is disposed
                    // without a commit and the UPDATE is rolled back.
                    transaction.Commit();
                }
            }
            return oAuthorItem;
        }
        /// <summary>
        /// 退出登陆
        /// </summary>
        /// <param name="intUserID">账户ID</param>
        public void ExitIn(int intUserID)
        {
            // Only the ID is needed, so the session is cleared whichever token was in use.
            SQLiteParameter p0 = new SQLiteParameter("@ID", DbType.Int32) { Value = intUserID };
            using (SQLiteConnection conn = new SQLiteConnection(_Conn))
            {
                conn.Open();
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.Parameters.Add(p0);
                    // SelectAuthor(id, token, newToken) never matches the cleared, empty token. An
                    // unknown ID updates no rows and does not throw.
                    cmd.CommandText = "UPDATE BT_Member SET Validate='',Conserve=0 WHERE ID=@ID";
                    cmd.ExecuteNonQuery();
                }
            }
        }
        /// <summary>
        /// 验证账户
        /// </summary>
        /// <param name="intUserID">用户ID</param>
        /// <param name="strOldValidate">验证码</param>
        /// <param name="strNewValidate">新验证码</param>
        public AuthorItem SelectAuthor(int intUserID, string strOldValidate, string strNewValidate)
        {
            AuthorItem oAuthorItem = new AuthorItem();
            // Stays 0 when the ID and token do not match, and then the stored token is left
            // untouched.
            oAuthorItem.ID = 0;
            SQLiteParameter[] p = { 
                new SQLiteParameter("@ID", DbType.Int32, 4){ Value = intUserID },
                new SQLiteParameter("@OldValidate", DbType.String, 64){ Value = strOldValidate },
                new SQLiteParameter("@NewValidate", DbType.String, 64){ Value = strNewValidate }
            };
            using (SQLiteConnection conn = new SQLiteConnection(_Conn))
            {
                conn.Open();
                // The token check and the token replacement are committed together.
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        cmd.Parameters.AddRange(p);
                        // A session is accepted only when the stored Validate equals the token the
                        // caller presents and is not the empty one of a member logged out or never
                        // logged in. The token, not the ID alone, identifies the session.
                        cmd.CommandText = "SELECT ID,Grade,UserName,UserMail,NumPost,NumComm,Conserve FROM BT_Member WHERE ID=@ID AND Validate=@OldValidate AND Validate<>''";
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                oAuthorItem.ID = reader.GetInt32(0);
                                oAuthorItem.Grade = reader.GetByte(1);
                                oAuthorItem.UserName = reader.GetString(2);
                                oAuthorItem.UserMail = reader.GetString(3);
                                oAuthorItem.NumPost = reader.GetInt32(4);
                                oAuthorItem.NumComm = reader.GetInt32(5);
                                // Conserve is read from the row, not taken from the caller, so the
                                // keep-logged-in choice made at login carries over each time the
                                // token is replaced.
                                oAuthorItem.Conserve = reader.GetBoolean(6);
                            }
                        }
                        // A null or empty new token means verify only: the stored token stays
                        // valid and ValiDate on the result stays unset. A non-empty one replaces
                        // the stored token. Example: with t1 stored, a call with (id, t1, t2)
                        // stores t2, and a second call with t1 then returns ID 0.
                        if (oAuthorItem.ID != 0 && !String.IsNullOrEmpty(strNewValidate))
                        {
                            oAuthorItem.ValiDate = strNewValidate;
                            // Reuses @NewValidate and @ID already bound for the SELECT;
                            // @OldValidate stays bound but is not referenced.
                            cmd.CommandText = "UPDATE BT_Member SET Validate=@NewValidate WHERE ID=@ID";
                            cmd.ExecuteNonQuery();
                        }
                    }
                    transaction.Commit();
                }
            }
            return oAuthorItem;
        }

        #endregion
        #region 账户管理操作
        /// <summary>
        /// 添加新用户
        /// </summary>
        /// <param name="oAuthor">存在用户项</param>
        public int InsertAuthor(AuthorItem oAuthor)
        {
            int intAutID = 0;
            // Publish is sent as yyyy-MM-dd HH:mm:ss text, the form SelectAuthor() reads back with
            // GetDateTime. NumPost, NumComm and the session columns are not written here.
            SQLiteParameter[] p1 = { 
                new SQLiteParameter("@UserName",DbType.String,32){ Value = oAuthor.UserName },
                new SQLiteParameter("@PassWord",DbType.String,64){ Value = oAuthor.PassWord },
                new SQLiteParameter("@UserMail",DbType.String, 50){ Value = oAuthor.UserMail },
                new SQLiteParameter("@Publish",DbType.String){ Value = oAuthor.Publish.ToString("yyyy-MM-dd HH:mm:ss") },
                new SQLiteParameter("@Address",DbType.String,20){ Value = oAuthor.Address },
                new SQLiteParameter("@Grade",DbType.Byte){ Value = oAuthor.Grade }
            };
            using (SQLiteConnection conn = new SQLiteConnection(_Conn))
            {
                conn.Open();
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.Parameters.AddRange(p1);
                    cmd.CommandText = "INSERT INTO BT_Member(UserName,PassWord,UserMail,Publish,Address,Grade) VALUES (@UserName,@PassWord,@UserMail,@Publish,@Address,@Grade)";
                    cmd.ExecuteNonQuery();
                    // The row this connection has just inserted.
                    cmd.CommandText = "SELECT last_insert_rowid()";
                    // The rowid is a 64-bit value in SQLite, and Convert.ToInt32 throws
                    // OverflowException if it exceeds Int32.MaxValue.
                    intAutID = Convert.ToInt32(cmd.ExecuteScalar());
                }
            }
            return intAutID;
        }
        /// <summary>
        /// 编辑用户项
        /// </summary>
        /// <param name="oAuthor">用户连接项</param>
        public void UpdateAuthor(AuthorItem oAuthor)
        {
            // Every listed column is overwritten, PassWord included, so all of these fields must
            // be filled. SelectAuthor(int) loads exactly these five fields, so an item read there
            // and then edited can be passed back directly.
            SQLiteParameter[] p1 = { 
                new SQLiteParameter("@UserName",DbType.String,32){ Value = oAuthor.UserName },
                new SQLiteParameter("@PassWord",DbType.String,64){ Value = oAuthor.PassWord },
                new SQLiteParameter("@UserMail",DbType.String, 50){ Value = oAuthor.UserMail },
                new SQLiteParameter("@Grade",DbType.Byte,1){ Value = oAuthor.Grade },
                new SQLiteParameter("@ID",DbType.Int32,4){ Value = oAuthor.ID }
            };
            using (SQLiteConnection conn = new SQLiteConnection(_Conn))
            {
                conn.Open();
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.Parameters.AddRange(p1);
                    cmd.CommandText = "UPDATE BT_Member SET UserName=@UserName,PassWord=@PassWord,UserMail=@UserMail,Grade=@Grade WHERE ID=@ID";
                    cmd.ExecuteNonQuery();
                    // Runs after the member update and copies the new name and mail onto all of
                    // that member's comments. It reuses the same parameters; @PassWord and @Grade
                    // stay bound but are not referenced.
                    cmd.CommandText = "UPDATE BT_Comment SET UserName=@UserName,UserMail=@UserMail WHERE Author=@ID";
                    cmd.ExecuteNonQuery();
                }
            }
        }
        /// <summary>
        /// 删除用户
        /// </summary>
        /// <param name="intAutID">用户ID</param>
        public int DeleteAuthor(int intAutID)
        {
            SQLiteParameter p1 = new SQLiteParameter("@aID", DbType.Int32, 4) { Value = intAutID };
            using (SQLiteConnection conn = new SQLiteConnection(_Conn))
            {
                conn.Open();
                // Counting, the three deletes and the counter update commit together; if any
                // statement throws, none of them take effect.
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        cmd.Parameters.Add(p1);
                        // The counts are taken before the deletes, because once the rows are gone
                        // both counts would be 0.
                        cmd.CommandText = "SELECT COUNT(ID) FROM BT_Article WHERE Author=@aID";
                        int intArtNum = Convert.ToInt32(cmd.ExecuteScalar());
                        cmd.CommandText = "SELECT COUNT(ID) FROM BT_Comment WHERE Author=@aID";
                        int intRemNum = Convert.ToInt32(cmd.ExecuteScalar());
                        // Example: a member with 3 articles and 5 comments lowers NumPost by 3 and
                        // NumComm by 5.
                        SQLiteParameter[] p2 = { 
                            new SQLiteParameter("@ArtNum", DbType.Int32, 4){ Value = intArtNum }, 
                            new SQLiteParameter("@RemNum", DbType.Int32, 4){ Value = intRemNum } 
                        };
                        cmd.Parameters.AddRange(p2);
                        cmd.CommandText = "DELETE FROM BT_Article WHERE Author=@aID";
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "DELETE FROM BT_Comment WHERE Author=@aID";
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "DELETE FROM BT_Member WHERE ID=@aID";
                        cmd.ExecuteNonQuery();
                        // Has no WHERE clause, so every row in BT_Setting is adjusted.
                        cmd.CommandText = "UPDATE BT_Setting SET NumPost=NumPost-@ArtNum,NumComm=NumComm-@RemNum";
                        cmd.ExecuteNonQuery();
                    }
                    transaction.Commit();
                }
            }
            // Returns the requested ID whether or not a member with it existed.
            return intAutID;
        }
        /// <summary>
        /// 读取账户信息
        /// </summary>
        /// <param name="intUserID">账户ID</param>
        public AuthorItem SelectAuthor(int intUserID)
        {
            AuthorItem oAuthorItem = new AuthorItem();
            // Stays 0 when no row has this ID. The item also carries PassWord, matching the
            // columns UpdateAuthor writes.
            oAuthorItem.ID = 0;
            SQLiteParameter p1 = new SQLiteParameter("@ID", DbType.Int32, 4) { Value = intUserID };
            using (SQLiteConnection conn = new SQLiteConnection(_Conn))
            {
                conn.Open();
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.Parameters.Add(p1);
                    cmd.CommandText = "SELECT ID,UserName,PassWord,UserMail,Grade FROM BT_Member WHERE ID=@ID";
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            oAuthorItem.ID = reader.GetInt32(0);
                            oAuthorItem.UserName = reader.GetString(1);
                            oAuthorItem.PassWord = reader.GetString(2);
                            oAuthorItem.UserMail = reader.GetString(3);
                            oAuthorItem.Grade = reader.GetByte(4);
                        }
                    }
                }
            }
            return oAuthorItem;
        }
        /// <summary>
        /// 确认用户权限
        /// </summary>
        /// <param name="intUserID">用户ID</param>
        public int SelectAuthorGrade(int intUserID)
        {
            // Stays 0 for an unknown ID, so a missing member reads the same as one with Grade 0,
            // which GetAdmAuthor does not treat as an administrator.
            int intGrade = 0;
            SQLiteParameter p1 = new SQLiteParameter("@ID", DbType.Int32, 4) { Value = intUserID };
            using (SQLiteConnection conn = new SQLiteConnection(_Conn))
            {
                conn.Open();
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.Parameters.Add(p1);
                    cmd.CommandText = "SELECT Grade FROM BT_Member WHERE ID=@ID";
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            intGrade = reader.GetByte(0);
                        }
                    }
                }
            }
            return intGrade;
        }
        #endregion
    }
}
