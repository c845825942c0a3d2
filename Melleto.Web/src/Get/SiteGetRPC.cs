/*
 * Answers blog-editor XML-RPC calls: it reads a posted methodCall, picks a branch by method name,
 * and writes exactly one params or fault body between a fixed XML declaration with an opening
 * methodResponse tag and a closing tag. Every branch except the unknown-method one checks the user
 * name and password with UserValid before doing any work. Some branches first read and check a
 * numeric argument, while others check credentials first. Private helpers build each reply by
 * string formatting. Helpers that create, edit or delete content then null out shared SiteLoad
 * entries.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web.Get
{
    /// <summary>
    /// One instance handles one request through OutWrite; the helpers take their inputs as
    /// arguments and share only the SiteSet field and the static SiteLoad and SiteDat members.
    /// </summary>
    public class SiteGetRPC
    {
        /// <summary>
        /// Holds the object SiteLoad.Scheme refers to when this instance is built, so setting
        /// SiteLoad.Scheme to null later in the same request does not change what SiteSet points
        /// to.
        /// </summary>
        private SchemeItem SiteSet = SiteLoad.Scheme;

        /// <summary>
        /// Reads the request body from oStm and writes the whole reply straight to the current
        /// HttpResponse, so it must run inside an HTTP request.
        /// </summary>
        public void OutWrite(Stream oStm)
        {
            HttpResponse objResponse = HttpContext.Current.Response;
            // The reply depends on the caller's credentials and on live data, so clients are told
            // not to store it.
            objResponse.Cache.SetNoStore();
            objResponse.ContentType = "application/xml";
            objResponse.Write("<?xml version=\"1.0\" encoding=\"UTF-8\"?><methodResponse>");
            // An empty body gets a code 1 fault and no parsing is attempted.
            if (oStm.Length == 0L)
            {
                objResponse.Write(ShowError(1, SiteDat.GetLan("BrowserPostNull")));
            }
            else
            {
                SiteSax objSax = new SiteSax(oStm);
                AuthorItem objUser = new AuthorItem();
                // The method name alone picks the branch; a name that matches none of the branches
                // falls through to the code 1 fault at the end.
                string strMethod = objSax.GetStrValue("/methodCall/methodName");

                if (strMethod == "blogger.getUsersBlogs" || strMethod == "metaWeblog.getUsersBlogs")
                {
                    // In these calls param[1] is a blog id that is never read; the user name and
                    // password are taken from param[2] and param[3].
                    objUser.UserName = objSax.GetStrValue("/methodCall/params/param[2]/value/string");
                    objUser.PassWord = objSax.GetStrValue("/methodCall/params/param[3]/value/string");
                    objUser = UserValid(objUser);
                    // UserValid returns an author with ID 0 when no account matches, and every
                    // branch reports that with fault code 7.
                    if (objUser.ID == 0)
                    {
                        objResponse.Write(ShowError(7, SiteDat.GetLan("Error_102")));
                    }
                    else
                    {
                        objResponse.Write(GetSetup());
                    }
                }
                else if (strMethod == "mt.getCategoryList" || strMethod == "metaWeblog.getCategories")
                {
                    objUser.UserName = objSax.GetStrValue("/methodCall/params/param[2]/value/string");
                    objUser.PassWord = objSax.GetStrValue("/methodCall/params/param[3]/value/string");
                    objUser = UserValid(objUser);
                    if (objUser.ID == 0)
                    {
                        objResponse.Write(ShowError(7, SiteDat.GetLan("Error_102")));
                    }
                    else
                    {
                        objResponse.Write(GetFolder());
                    }
                }
                else if (strMethod == "metaWeblog.getRecentPosts")
                {
                    // The post count is checked before the credentials, so a missing or zero count
                    // gives fault 1 even when the login is wrong.
                    var intGetNums = objSax.GetIntValue("/methodCall/params/param[4]/value/int");
                    if (intGetNums == 0)
                    {
                        objResponse.Write(ShowError(1, SiteDat.GetLan("TbErrorPara")));
                    }
                    else
                    {
                        objUser.UserName = objSax.GetStrValue("/methodCall/params/param[2]/value/string");
                        objUser.PassWord = objSax.GetStrValue("/methodCall/params/param[3]/value/string");
                        objUser = UserValid(objUser);
                        if (objUser.ID == 0)
                        {
                            objResponse.Write(ShowError(7, SiteDat.GetLan("Error_102")));
                        }
                        else
                        {
                            objResponse.Write(GetRecentArticle(intGetNums, objUser.ID));
                        }
                    }
                }
                else if (strMethod == "mt.setPostCategories")
                {
                    // The post id is read first as a string value; if that gives 0, the PostID
                    // member of a struct is tried next, and only a second 0 counts as missing.
                    var intArticle = objSax.GetIntValue("/methodCall/params/param[1]/value/string");
                    if (intArticle == 0)
                    {
                        intArticle = objSax.GetIntValue("/methodCall/params/param[1]/value/struct/member[name=\"PostID\"]/value");
                    }

                    if (intArticle == 0)
                    {
                        objResponse.Write(ShowError(1, SiteDat.GetLan("TbErrorPara")));
                    }
                    else
                    {
                        objUser.UserName = objSax.GetStrValue("/methodCall/params/param[2]/value/string");
                        objUser.PassWord = objSax.GetStrValue("/methodCall/params/param[3]/value/string");
                        objUser = UserValid(objUser);
                        if (objUser.ID == 0)
                        {
                            objResponse.Write(ShowError(7, SiteDat.GetLan("Error_102")));
                        }
                        else
                        {
                            // Only the categoryId of the first element in the category array is
                            // used; any further categories in the call are ignored.
                            var intCategory = objSax.GetIntValue("/methodCall/params/param[4]/value/array/data/value[1]/struct/member[name=\"categoryId\"]/value");
                            objResponse.Write(SetCategory(intArticle, intCategory, objUser.ID));
                        }
                    }
                }
                else if (strMethod == "metaWeblog.newMediaObject")
                {
                    objUser.UserName = objSax.GetStrValue("/methodCall/params/param[2]/value/string");
                    objUser.PassWord = objSax.GetStrValue("/methodCall/params/param[3]/value/string");
                    objUser = UserValid(objUser);
                    if (objUser.ID == 0)
                    {
                        objResponse.Write(ShowError(7, SiteDat.GetLan("Error_102")));
                    }
                    else
                    {
                        var objAttach = new AttachItem();
                        objAttach.Author = objUser;
                        // The file name, MIME type and base64 bits all come from members of the
                        // struct in param[4].
                        objAttach.Filename = objSax.GetStrValue("/methodCall/params/param[4]/value/struct/member[name=\"name\"]/value/string");
                        objAttach.Mimetype = objSax.GetStrValue("/methodCall/params/param[4]/value/struct/member[name=\"type\"]/value/string");
                        var stmAttach = objSax.GetStmValue("/methodCall/params/param[4]/value/struct/member[name=\"bits\"]/value/base64");
                        // The stream length becomes Filesize, which PostAttach compares with the
                        // site limit; the cast to int assumes the upload is smaller than
                        // int.MaxValue bytes.
                        objAttach.Filesize = (int)stmAttach.Length;
                        objResponse.Write(PostAttach(objAttach, stmAttach));
                    }
                }
                else if (strMethod == "metaWeblog.newPost")
                {
                    objUser.UserName = objSax.GetStrValue("/methodCall/params/param[2]/value/string");
                    objUser.PassWord = objSax.GetStrValue("/methodCall/params/param[3]/value/string");
                    objUser = UserValid(objUser);
                    if (objUser.ID == 0)
                    {
                        objResponse.Write(ShowError(7, SiteDat.GetLan("Error_102")));
                    }
                    else
                    {
                        var objArticle = new RecordItem();
                        objArticle.Author = objUser;
                        objArticle.Parent = new FolderItem();
                        // The category is found by its title, taken only from the first entry of
                        // the categories array, and mapped to a folder ID; a title that matches no
                        // folder gives 0 and fault 12.
                        objArticle.Parent.ID = GetFolderID(objSax.GetStrValue("/methodCall/params/param[4]/value/struct/member[name=\"categories\"]/value/array/data/value[1]/string"));
                        if (objArticle.Parent.ID == 0)
                        {
                            objResponse.Write(ShowError(12, SiteDat.GetLan("Error_303")));
                        }
                        else
                        {
                            // Title goes to Problem and description goes to Details; the helpers
                            // below read these same properties when they build replies.
                            objArticle.Problem = objSax.GetStrValue("/methodCall/params/param[4]/value/struct/member[name=\"title\"]/value/string");
                            objArticle.Details = objSax.GetStrValue("/methodCall/params/param[4]/value/struct/member[name=\"description\"]/value/string");
                            objArticle.Publish = objSax.GetDteValue("/methodCall/params/param[4]/value/struct/member[name=\"dateCreated\"]/value/dateTime.iso8601");
                            // The param[5] publish flag is inverted, so publish true stores Secret
                            // false and publish false stores Secret true.
                            objArticle.Secret = !objSax.GetBolValue("/methodCall/params/param[5]/value/boolean");
                            objResponse.Write(PostArticle(objArticle));
                        }
                    }
                }
                else if (strMethod == "metaWeblog.editPost")
                {
                    var intArticle = objSax.GetIntValue("/methodCall/params/param[1]/value/string");
                    if (intArticle == 0)
                    {
                        intArticle = objSax.GetIntValue("/methodCall/params/param[1]/value/struct/member[name=\"PostID\"]/value");
                    }

                    if (intArticle == 0)
                    {
                        objResponse.Write(ShowError(1, SiteDat.GetLan("TbErrorPara")));
                    }
                    else
                    {
                        objUser.UserName = objSax.GetStrValue("/methodCall/params/param[2]/value/string");
                        objUser.PassWord = objSax.GetStrValue("/methodCall/params/param[3]/value/string");
                        objUser = UserValid(objUser);
                        if (objUser.ID == 0)
                        {
                            objResponse.Write(ShowError(7, SiteDat.GetLan("Error_102")));
                        }
                        else
                        {
                            var objArticle = new RecordItem();
                            // The ID is set before EditArticle runs, because EditArticle looks the
                            // stored record up by this ID and by the author.
                            objArticle.ID = intArticle;
                            objArticle.Author = objUser;
                            objArticle.Parent = new FolderItem();
                            objArticle.Parent.ID = GetFolderID(objSax.GetStrValue("/methodCall/params/param[4]/value/struct/member[name=\"categories\"]/value/array/data/value[1]/string"));
                            if (objArticle.Parent.ID == 0)
                            {
                                objResponse.Write(ShowError(12, SiteDat.GetLan("Error_303")));
                            }
                            else
                            {
                                objArticle.Problem = objSax.GetStrValue("/methodCall/params/param[4]/value/struct/member[name=\"title\"]/value/string");
                                objArticle.Details = objSax.GetStrValue("/methodCall/params/param[4]/value/struct/member[name=\"description\"]/value/string");
                                // The dateCreated read here is later replaced in EditArticle by
                                // the stored Publish value, so a client cannot change the date
                                // through an edit.
                                objArticle.Publish = objSax.GetDteValue("/methodCall/params/param[4]/value/struct/member[name=\"dateCreated\"]/value/dateTime.iso8601");
                                objArticle.Secret = !objSax.GetBolValue("/methodCall/params/param[5]/value/boolean");
                                objResponse.Write(EditArticle(objArticle));
                            }
                        }
                    }
                }
                else if (strMethod == "metaWeblog.getPost")
                {
                    var intArticle = objSax.GetIntValue("/methodCall/params/param[1]/value/string");
                    if (intArticle == 0)
                    {
                        intArticle = objSax.GetIntValue("/methodCall/params/param[1]/value/struct/member[name=\"PostID\"]/value");
                    }

                    if (intArticle == 0)
                    {
                        objResponse.Write(ShowError(1, SiteDat.GetLan("TbErrorPara")));
                    }
                    else
                    {
                        objUser.UserName = objSax.GetStrValue("/methodCall/params/param[2]/value/string");
                        objUser.PassWord = objSax.GetStrValue("/methodCall/params/param[3]/value/string");
                        objUser = UserValid(objUser);
                        if (objUser.ID == 0)
                        {
                            objResponse.Write(ShowError(7, SiteDat.GetLan("Error_102")));
                        }
                        else
                        {
                            objResponse.Write(GetArticle(intArticle, objUser.ID));
                        }
                    }
                }
                else if (strMethod == "blogger.deletePost" || strMethod == "metaWeblog.deletePost")
                {
                    // Delete calls carry one extra leading parameter, so the post id is at
                    // param[2] and the credentials are at param[3] and param[4], one place later
                    // than in the other calls.
                    var intArticle = objSax.GetIntValue("/methodCall/params/param[2]/value/string");
                    if (intArticle == 0)
                    {
                        intArticle = objSax.GetIntValue("/methodCall/params/param[2]/value/struct/member[name=\"PostID\"]/value");
                    }

                    if (intArticle == 0)
                    {
                        objResponse.Write(ShowError(1, SiteDat.GetLan("TbErrorPara")));
                    }
                    else
                    {
                        objUser.UserName = objSax.GetStrValue("/methodCall/params/param[3]/value/string");
                        objUser.PassWord = objSax.GetStrValue("/methodCall/params/param[4]/value/string");
                        objUser = UserValid(objUser);
                        if (objUser.ID == 0)
                        {
                            objResponse.Write(ShowError(7, SiteDat.GetLan("Error_102")));
                        }
                        else
                        {
                            objResponse.Write(DelArticle(intArticle, objUser.ID));
                        }
                    }
                }
                else
                {
                    // Unknown method names reuse the bad-parameter fault, code 1.
                    objResponse.Write(ShowError(1, SiteDat.GetLan("TbErrorPara")));
                }
            }

            // This tag is written on every path, including the empty-body path, so the reply is
            // always a complete methodResponse document.
            objResponse.Write("</methodResponse>");
        }

        /// <summary>
        /// Hashes the plain password with SiteFun.SHAEncode, replacing it on the object passed in,
        /// then looks the author up by name and hash. The caller replaces its own object with the
        /// returned one and reads its ID.
        /// </summary>
        private AuthorItem UserValid(AuthorItem objUser)
        {
            objUser.PassWord = SiteFun.SHAEncode(objUser.PassWord);
            return new AuthorData().SelectAuthor(objUser.UserName, objUser.PassWord);
        }

        private string GetSetup()
        {
            // blogid and blogName both carry the site Caption, and url is SiteDat.Neturl followed
            // by /Default.aspx, which sits outside the CDATA section but inside the string
            // element.
            return string.Format(
                "<params><param><value><array><data><value><struct><member><name>url</name><value><string><![CDATA[{0}]]>/Default.aspx</string></value></member><member><name>blogid</name><value><string><![CDATA[{1}]]></string></value></member><member><name>blogName</name><value><string><![CDATA[{1}]]></string></value></member></struct></value></data></array></value></param></params>",
                SiteDat.Neturl,
                SiteSet.Caption);
        }

        /// <summary>
        /// Scans SiteLoad.Folder in order and returns the ID of the first folder whose Caption
        /// equals the title by an ordinal, case-sensitive match. It returns 0 when nothing matches
        /// or the title is null.
        /// </summary>
        private int GetFolderID(string strCatTitle)
        {
            var intFolder = 0;
            foreach (FolderItem objFolder in SiteLoad.Folder)
            {
                if (objFolder.Caption.Equals(strCatTitle))
                {
                    intFolder = objFolder.ID;
                    break;
                }
            }

            return intFolder;
        }

        /// <summary>
        /// Writes one struct per folder in SiteLoad.Folder, with the same Caption used as both
        /// description and title and the numeric ID used as categoryid.
        /// </summary>
        private string GetFolder()
        {
            var objFolder = SiteLoad.Folder;
            var sbdXML = new StringBuilder("<params><param><value><array><data>");
            foreach (FolderItem objItem in objFolder)
            {
                string strFolder;
                // The URL segment is the folder Locale when one is set, otherwise the ID; for
                // example ID 5 with an empty Locale gives Folder/5/Index.aspx and
                // Folder/5/Feeds.ashx after Neturl.
                if (!string.IsNullOrEmpty(objItem.Locale))
                {
                    strFolder = objItem.Locale;
                }
                else
                {
                    strFolder = objItem.ID.ToString();
                }

                sbdXML.AppendFormat(
                    "<value><struct><member><name>description</name><value><string><![CDATA[{0}]]></string></value></member><member><name>httpUrl</name><value><string><![CDATA[{1}Folder/{3}/Index.aspx]]></string></value></member><member><name>rssUrl</name><value><string><![CDATA[{1}Folder/{3}/Feeds.ashx]]></string></value></member><member><name>title</name><value><string><![CDATA[{0}]]></string></value></member><member><name>categoryid</name><value><string><![CDATA[{2}]]></string></value></member></struct></value>",
                    objItem.Caption,
                    SiteDat.Neturl,
                    objItem.ID,
                    strFolder);
            }

            sbdXML.Append("</data></array></value></param></params>");
            return sbdXML.ToString();
        }

        /// <summary>
        /// Lists up to intGetNums posts as returned by RecordData for this user; the order and
        /// filtering are those of XMLRPCArticle.
        /// </summary>
        private string GetRecentArticle(int intGetNums, int intUserID)
        {
            var sbdXML = new StringBuilder("<params><param><value><array><data>");
            var objArticle = new RecordData().XMLRPCArticle(intGetNums, intUserID);
            foreach (RecordItem objItem in objArticle)
            {
                string strRecord;
                // As with folders, the link uses the Locale when it is set and the numeric ID
                // otherwise, while postid is always the numeric ID.
                if (!string.IsNullOrEmpty(objItem.Locale))
                {
                    strRecord = objItem.Locale;
                }
                else
                {
                    strRecord = objItem.ID.ToString();
                }

                // Title and description are wrapped in CDATA; the category caption and user name
                // are inserted as they are.
                sbdXML.AppendFormat(
                    "<value><struct><member><name>title</name><value><string><![CDATA[{0}]]></string></value></member><member><name>description</name><value><string><![CDATA[{1}]]></string></value></member><member><name>dateCreated</name><value><dateTime.iso8601>{2}</dateTime.iso8601></value></member><member><name>categories</name><value><array><data><value><string>{3}</string></value></data></array></value></member><member><name>postid</name><value><string>{4}</string></value></member><member><name>userid</name><value><string>{5}</string></value></member><member><name>link</name><value><string>{6}Article/{7}.aspx</string></value></member></struct></value>",
                    objItem.Problem,
                    objItem.Details,
                    DateISO8601(objItem.Publish),
                    objItem.Parent.Caption,
                    objItem.ID,
                    objItem.Author.UserName,
                    SiteDat.Neturl,
                    strRecord);
            }

            sbdXML.Append("</data></array></value></param></params>");
            return sbdXML.ToString();
        }

        /// <summary>
        /// Passes the article, category and user to RecordData.RemoveArticle and turns its boolean
        /// result into an XML-RPC boolean of 1 or 0.
        /// </summary>
        private string SetCategory(int intArtID, int intCatID, int intUserID)
        {
            var blnCat = new RecordData().RemoveArticle(intArtID, intCatID, intUserID);
            if (blnCat)
            {
                // After a successful change the shared folder list is set to null.
                SiteLoad.Folder = null;
            }

            return string.Format("<params><param><value><boolean>{0}</boolean></value></param></params>", blnCat ? 1 : 0);
        }

        /// <summary>
        /// Saves an upload and answers with its public URL. If the upload fails the checks below,
        /// it still answers with a struct whose url is empty, not with a fault.
        /// </summary>
        private string PostAttach(AttachItem objAttach, Stream stmAttach)
        {
            var strLocal = string.Empty;
            // The author must be known, the file must not be empty and a file name must be
            // present.
            if (objAttach.Author.ID != 0 && objAttach.Filesize != 0 && !string.IsNullOrEmpty(objAttach.Filename))
            {
                // The extension is taken without its dot, lower-cased and filtered before the type
                // check, so for example photo.JPG is checked as jpg.
                objAttach.Suffix = SiteFun.FilterFile(Path.GetExtension(objAttach.Filename).ToLower());
                // The size must be strictly below SiteSet.LimFile, and the suffix must pass
                // SiteFun.CheckFile against the allowed list in SiteSet.ExtFile.
                if (objAttach.Filesize < SiteSet.LimFile && SiteFun.CheckFile(objAttach.Suffix, SiteSet.ExtFile))
                {
                    // Files are grouped in one folder per month, named month_ followed by the
                    // two-digit year and the month, under the Attach path.
                    var strOrgPath = "Attach/month_" + DateTime.Now.ToString("yyMM");
                    var strConPath = SiteDat.Relurl + strOrgPath;
                    // The disk path comes from mapping Relurl plus the folder, while the returned
                    // URL is built from Neturl plus the same folder.
                    var strMapPath = HttpContext.Current.Server.MapPath(strConPath);
                    if (!Directory.Exists(strMapPath))
                    {
                        Directory.CreateDirectory(strMapPath);
                    }

                    // A random six-character prefix is added before the filtered base name, so two
                    // uploads with the same name usually get different file names.
                    objAttach.Prefix = SiteFun.RandomStr(6);
                    objAttach.Filename = SiteFun.FilterFile(Path.GetFileNameWithoutExtension(objAttach.Filename));
                    var strAttFile = objAttach.Prefix + "_" + objAttach.Filename + "." + objAttach.Suffix;
                    // FileMode.Create overwrites any file that already has the same name.
                    var fteAttach = new FileStream(Path.Combine(strMapPath, strAttFile), FileMode.Create, FileAccess.Write);
                    new FunATT().Save(stmAttach, fteAttach);
                    objAttach.ID = Guid.NewGuid().ToString();
                    // The visitor address and a new GUID string are stored with the attachment
                    // record after the file is written.
                    objAttach.Address = SiteLoad.GetVisit();
                    new AttachData().InsertAttach(objAttach);
                    strLocal = SiteDat.Neturl + strOrgPath + "/" + strAttFile;
                }
            }

            // The URL is concatenated without escaping, so it relies on the names produced by
            // FilterFile and RandomStr being valid XML text.
            return "<params><param><value><struct><member><name>url</name><value><string>" + strLocal + "</string></value></member></struct></value></param></params>";
        }

        /// <summary>
        /// Fills every field a new article needs, transforms the body, inserts the row and returns
        /// the new ID as a string.
        /// </summary>
        private string PostArticle(RecordItem objArticle)
        {
            // A new post starts with an empty ticket list, no pinned, market or closed flags, and
            // an empty Locale and AccCode.
            objArticle.Ticket = new TicketList();
            objArticle.Pinned = false;
            objArticle.Market = false;
            objArticle.Closed = false;
            objArticle.Locale = string.Empty;
            objArticle.AccCode = string.Empty;
            objArticle.Address = SiteLoad.GetVisit();

            // 解开html(含javascript)
            objArticle.Details = SiteFun.FilterXss(objArticle.Details);

            // 开启灵活标签
            objArticle.Details = SiteFun.SwitchSum(objArticle.Details);

            // 网格模糊串
            objArticle.Grabble = SiteFun.FilterHtm(objArticle.Details);

            // 提取摘要段
            objArticle.Extract = SiteFun.FilterSum(objArticle.Details);
            // The ID returned by InsertArticle goes into the reply.
            objArticle.ID = new RecordData().InsertArticle(objArticle);
            // These four shared SiteLoad entries are set to null after every insert.
            SiteLoad.RecentArticle = null;
            SiteLoad.Calendar = null;
            SiteLoad.Folder = null;
            SiteLoad.Scheme = null;
            return string.Format("<params><param><value><string>{0}</string></value></param></params>", objArticle.ID);
        }

        /// <summary>
        /// Edits only when the post exists and SelectArticle also finds it for this author.
        /// Otherwise nothing is written and the requested ID is still returned.
        /// </summary>
        private string EditArticle(RecordItem objArticle)
        {
            var objRecord = new RecordData().XmlOldArticle(objArticle.ID);
            if (objRecord.ID > 0 && new RecordData().SelectArticle(objArticle.ID, objArticle.Author.ID).ID > 0)
            {
                // Ticket, the flags, Locale, Publish and AccCode are copied from the stored
                // record, so only the title, body and category come from the client.
                objArticle.Ticket = objRecord.Ticket;
                objArticle.Pinned = objRecord.Pinned;
                objArticle.Market = objRecord.Market;
                objArticle.Closed = objRecord.Closed;
                objArticle.Locale = objRecord.Locale;
                objArticle.Publish = objRecord.Publish;
                objArticle.AccCode = objRecord.AccCode;
                objArticle.Address = SiteLoad.GetVisit();

                // 开启灵活标签
                objArticle.Details = SiteFun.FilterXss(objArticle.Details);
                objArticle.Details = SiteFun.SwitchSum(objArticle.Details);

                // 网格模糊串
                objArticle.Grabble = SiteFun.FilterHtm(objArticle.Details);

                // 提取摘要段
                objArticle.Extract = SiteFun.FilterSum(objArticle.Details);

                // 附上经手人和时间
                objArticle.Correct = objArticle.Author.UserName + "," + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                // The reply carries whatever ID UpdateArticle returns.
                objArticle.ID = new RecordData().UpdateArticle(objArticle);
                SiteLoad.RecentArticle = null;
                SiteLoad.Calendar = null;
                SiteLoad.Folder = null;
                SiteLoad.Scheme = null;
            }

            return string.Format("<params><param><value><string>{0}</string></value></param></params>", objArticle.ID);
        }

        /// <summary>
        /// Fetches one post for this user and answers with its fields, or with fault 1 when
        /// SelectArticle returns ID 0, which also covers posts owned by someone else.
        /// </summary>
        private string GetArticle(int intArtID, int intUserID)
        {
            var sbdXML = new StringBuilder();
            var objArticle = new RecordData().SelectArticle(intArtID, intUserID);
            if (objArticle.ID == 0) return ShowError(1, SiteDat.GetLan("TbErrorPara"));
            // Unlike GetRecentArticle, the link here always uses the numeric ID, because {4} is
            // used again in the link.
            sbdXML.AppendFormat(
                "<params><param><value><struct><member><name>title</name><value><string><![CDATA[{0}]]></string></value></member><member><name>description</name><value><string><![CDATA[{1}]]></string></value></member><member><name>dateCreated</name><value><dateTime.iso8601>{2}</dateTime.iso8601></value></member><member><name>categories</name><value><array><data><value><string>{3}</string></value></data></array></value></member><member><name>postid</name><value><string>{4}</string></value></member><member><name>userid</name><value><string>{5}</string></value></member><member><name>link</name><value><string>{6}Article/{4}.aspx</string></value></member></struct></value></param></params>",
                objArticle.Problem,
                objArticle.Details,
                DateISO8601(objArticle.Publish),
                objArticle.Parent.Caption,
                objArticle.ID,
                objArticle.Author.UserName,
                SiteDat.Neturl);
            return sbdXML.ToString();
        }

        /// <summary>
        /// Deletes the post only when RecordData matches both the article and the user, and answers
        /// 1 or 0.
        /// </summary>
        private string DelArticle(int intArtID, int intUserID)
        {
            var blnDel = new RecordData().DeleteArticle(intArtID, intUserID);
            if (blnDel)
            {
                // A delete also sets RecommArticle to null, which PostArticle and EditArticle
                // leave alone.
                SiteLoad.Scheme = null;
                SiteLoad.Folder = null;
                SiteLoad.Calendar = null;
                SiteLoad.RecentArticle = null;
                SiteLoad.RecommArticle = null;
            }

            return string.Format("<params><param><value><boolean>{0}</boolean></value></param></params>", blnDel ? 1 : 0);
        }

        /// <summary>
        /// Formats a date in compact XML-RPC form with no time zone. For example, month 5, day 7,
        /// hour 9, minute 3 and second 4 give the year digits followed by 0507T09:03:04.
        /// </summary>
        private string DateISO8601(DateTime dteVal)
        {
            return dteVal.Year + dteVal.Month.ToString().PadLeft(2, '0') + dteVal.Day.ToString().PadLeft(2, '0') + "T" + dteVal.Hour.ToString().PadLeft(2, '0') + ":" + dteVal.Minute.ToString().PadLeft(2, '0') + ":" + dteVal.Second.ToString().PadLeft(2, '0');
        }

        /// <summary>
        /// Builds an XML-RPC fault body from a numeric code and a message; this file uses code 1
        /// for bad or missing parameters, 7 for failed logins and 12 for unknown categories.
        /// </summary>
        private string ShowError(int intErr, string strErr)
        {
            return string.Format(
                "<fault><value><struct><member><name>faultCode</name><value><int>{0}</int></value></member><member><name>faultString</name><value><string>{1}</string></value></member></struct></value></fault>",
                intErr,
                strErr);
        }
    }
}
