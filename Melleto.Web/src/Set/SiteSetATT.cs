/*
 * Receives one uploaded attachment for the UBB editor and answers with a script that calls
 * window.parent.OnUploadCompleted(code, path). Code 0 with a URL means success, 101 means no admin
 * is logged in, 102 means no file or an empty file, 201 means over the size limit, and 202 means
 * the extension is not allowed. A stored file is also recorded through AttachData.
 */
using System;
using System.IO;
using System.Web;

using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web.Set
{
    /// <summary>
    /// 上传附件，FCK资源浏览器调用
    /// </summary>
    /// <remarks>仅UBB编辑，上传附件用到</remarks>
    public class SiteSetATT
    {
        /// <summary>
        /// 文件上传服务
        /// </summary>
        /// <param name="oFile"></param>
        public void OutWrite(HttpPostedFile oFile)
        {
            HttpResponse Response = HttpContext.Current.Response;
            // The reply is sent as HTML so the script runs in the responding frame and reaches its
            // parent, and SetNoStore keeps it out of caches.
            Response.Cache.SetNoStore();
            Response.ContentType = "text/html";
            string strRetCode = "0", strFilePath = string.Empty;
            AuthorItem atiItem = SiteLoad.GetAdmin();
            if (atiItem.ID == 0)
            {
                strRetCode = "101";
            }
            else if (oFile == null)
            {
                //上传文件不存在
                strRetCode = "102";
            }
            else
            {
                AttachItem riItem = new AttachItem();
                //截取名称，将磁盘路径弃除只获取文件名
                riItem.Filesize = oFile.ContentLength;
                riItem.Filename = oFile.FileName;
                riItem.Mimetype = oFile.ContentType;
                riItem.Author = atiItem;
                // Suffix is the lowercased extension passed through FilterFile, and it is later
                // checked against Scheme.ExtFile.
                riItem.Suffix = SiteFun.FilterFile(Path.GetExtension(riItem.Filename).ToLower());
                //上传目录文件不存在
                if (riItem.Filesize == 0)
                {
                    strRetCode = "102";
                }
                else if (riItem.Filesize > SiteLoad.Scheme.LimFile)
                {
                    //上传文件过大
                    strRetCode = "201";
                }
                else if (!SiteFun.CheckFile(riItem.Suffix, SiteLoad.Scheme.ExtFile))
                {
                    //无效文件类型
                    strRetCode = "202";
                }
                else
                {
                    string strMonth = "Attach/month_", strFolder = string.Empty, strFull = string.Empty;
                    // The yyMM format gives two year digits then two month digits, so files land
                    // in one folder per month under SiteDat.Router, and that folder is created on
                    // first use.
                    strFolder = strMonth + DateTime.Now.ToString("yyMM");
                    strFull = SiteDat.Router + strFolder;
                    if (!Directory.Exists(strFull))
                    {
                        Directory.CreateDirectory(strFull);
                    }
                    // A six-character random prefix makes it less likely that two uploads with the
                    // same name overwrite each other.
                    riItem.Prefix = SiteFun.RandomStr(6);
                    riItem.Filename = SiteFun.FilterFile(Path.GetFileNameWithoutExtension(riItem.Filename));
                    string strNames = riItem.Prefix + "_" + riItem.Filename + "." + riItem.Suffix;
                    oFile.SaveAs(Path.Combine(strFull, strNames));
                    riItem.ID = Guid.NewGuid().ToString();
                    riItem.Address = riItem.Author.Address;
                    AttachData opData = new AttachData();
                    opData.InsertAttach(riItem);
                    // The returned path joins Neturl with the same folder and file name that were
                    // saved under Router.
                    strFilePath = SiteDat.Neturl + strFolder + "/" + strNames;
                }
            }
            Response.Write("<script type=\"text/javascript\">window.parent.OnUploadCompleted(" + strRetCode + ",'" + strFilePath + "') ;</script>");
        }
    }
}
