/*
 * Reads and maintains a SQLite label table where each row holds a caption, a post count and a
 * comma-separated list of article IDs. SelectLabels loads every caption with its count.
 * RefersLabels compares an article's new and old label lists: it adds or removes the article ID on
 * each changed label, inserts labels that don't exist yet, and then deletes labels whose count is
 * zero. Each method opens its own connection from the string captured at construction.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SQLite;

namespace Melleto.Data
{
  public class TicketData
  {
    /// <summary>
    /// Copied once in the constructor, so reassigning SiteSQL.Conn later doesn't affect an existing
    /// instance.
    /// </summary>
    string _Conn;

    public TicketData()
    {
      _Conn = SiteSQL.Conn;
    }

    /// <summary>
    /// Returns one item per BT_Labels row in whatever order SQLite yields, since there is no ORDER
    /// BY; an empty table gives an empty list.
    /// </summary>
    public TicketList SelectLabels()
    {
      TicketList stcReturn = new TicketList();
      TicketItem stcItem;

      using (SQLiteConnection Conn = new SQLiteConnection(_Conn))
      {
        Conn.Open();
        using (SQLiteCommand Cmd = Conn.CreateCommand())
        {
          Cmd.CommandText = 	"SELECT Caption,NumPost FROM BT_Labels";
          using (SQLiteDataReader Dr = Cmd.ExecuteReader())
          {
            while (Dr.Read())
            { 
              stcItem = new TicketItem();
              stcItem.Caption = Dr.GetString(0);
              stcItem.NumPost = Dr.GetInt32(1);
              stcReturn.Add(stcItem);
            }
          }
        }
      }

      return stcReturn;
    }

    /// <summary>
    /// All writes share one transaction, so an article's label changes are kept together or not at
    /// all.
    /// </summary>
    public void RefersLabels(int intArtID, TicketList stcNewLab, TicketList stcOldLab)
    {
      using (SQLiteConnection Conn = new SQLiteConnection(_Conn))
      {
        Conn.Open();
        using (SQLiteTransaction Trans = Conn.BeginTransaction())
        {
          using (SQLiteCommand Cmd = Conn.CreateCommand())
          {
            int intLabels;
            string strArticle;
            
            // Labels in the new list but not the old one are added; Contains matches items by the
            // equality TicketItem provides.
            foreach(TicketItem item in stcNewLab)
            {
              if (!stcOldLab.Contains(item))
              {
                // The command is reused for every label, so parameters from the previous pass must
                // be cleared first.
                Cmd.Parameters.Clear();
                intLabels = 0;
                strArticle = String.Empty;

                SQLiteParameter pCap = new SQLiteParameter("@Caption", DbType.String, 32);
                pCap.Value = item.Caption;
                Cmd.Parameters.Add(pCap);
                Cmd.CommandText = "SELECT ID,Article FROM BT_Labels WHERE Caption=@Caption";
                using (SQLiteDataReader Dr = Cmd.ExecuteReader())
                {
                  if (Dr.Read())
                  {
                    intLabels = Dr.GetInt32(0);
                    strArticle = Dr.GetString(1);
                  }
                }
                // intLabels stays 0 when no row matched the caption, and that selects the insert
                // branch.
                if (intLabels > 0)
                {
                  // For example, Article "3,7" gets article 5 appended and becomes "3,7,5".
                  strArticle = strArticle + "," + intArtID.ToString();
                  SQLiteParameter[] prm = {new SQLiteParameter("@ArtNID", DbType.String),
                                           new SQLiteParameter("@LabNID", DbType.Int32) };
                  prm[0].Value = strArticle;
                  prm[1].Value = intLabels;
                  Cmd.Parameters.AddRange(prm);
                  Cmd.CommandText = "UPDATE BT_Labels SET Article=@ArtNID,NumPost=NumPost+1 WHERE ID = @LabNID";
                  Cmd.ExecuteNonQuery();
                }
                else
                {
                  // The @Caption parameter added above is still on the command and supplies the
                  // caption for the new row.
                  SQLiteParameter pText = new SQLiteParameter("@ArtID", DbType.String);
                  pText.Value = intArtID.ToString();
                  Cmd.Parameters.Add(pText);
                  Cmd.CommandText = "INSERT INTO BT_Labels(Caption,Article,NumPost) VALUES (@Caption,@ArtID,1)";
                  Cmd.ExecuteNonQuery();
                  // Each newly created label also raises the label total kept in BT_Setting.
                  Cmd.CommandText = "UPDATE BT_Setting SET NumLabs=NumLabs+1";
                  Cmd.ExecuteNonQuery();
                }
              }
            }
            // Labels in the old list but not the new one lose this article.
            foreach(TicketItem item in stcOldLab)
            {
              if (!stcNewLab.Contains(item))
              {
                Cmd.Parameters.Clear();
                intLabels = 0;
                strArticle = String.Empty;

                SQLiteParameter pCap = new SQLiteParameter("@Caption", DbType.String, 32);
                pCap.Value = item.Caption;
                Cmd.Parameters.Add(pCap);
                Cmd.CommandText = "SELECT ID,Article FROM BT_Labels WHERE Caption=@Caption";
                using (SQLiteDataReader Dr = Cmd.ExecuteReader())
                {
                  if (Dr.Read())
                  {
                    intLabels = Dr.GetInt32(0);
                    strArticle = Dr.GetString(1);
                  }
                }
                if (intLabels > 0)
                {
                  string strArtID = intArtID.ToString();
                  // Every entry equal to the article ID is removed, so "3,7,12" without article 7
                  // becomes "3,12".
                  List<string> lstArticle = new List<string>(strArticle.Split(','));
                  lstArticle.RemoveAll(s => s == strArtID);
                  strArticle = string.Join(",", lstArticle);
                  SQLiteParameter[] prm = {new SQLiteParameter("@ArtOID", DbType.String),
                                           new SQLiteParameter("@LabOID", DbType.Int32) };
                  prm[0].Value = strArticle;
                  prm[1].Value = intLabels;
                  Cmd.Parameters.AddRange(prm);
                  Cmd.CommandText = "UPDATE BT_Labels SET Article=@ArtOID,NumPost=NumPost-1 WHERE ID = @LabOID";
                  Cmd.ExecuteNonQuery();
                }
              }
            }
            // Runs once after both loops and removes any label left with no posts, including those
            // just decremented to zero.
            Cmd.CommandText = "DELETE FROM BT_Labels WHERE NumPost = 0";
            Cmd.ExecuteNonQuery();
          } 
          // Nothing is saved unless this line is reached; an exception earlier disposes the
          // transaction without committing it.
          Trans.Commit();
        }
      }
    }
  }
}
