/*
 * Finds image URLs in a piece of content and downloads those hosted on other sites into a monthly
 * folder under Attach. It rewrites the content to point at the local copies and then records the
 * saved files as attachments. All the work runs in the constructor, and OutResult exposes the
 * rewritten text. Empty or null input leaves OutResult empty and touches neither disk nor
 * database.
 */
using System;
using System.Collections;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;
using Melleto.Core;
using Melleto.Data;

namespace Melleto.Web.Get
{
    /// <summary>
    /// Get 得到附件引用，即下载对象
    /// </summary>
    public class SiteGetIMG
    {
        /// <summary>
        /// 远程图片替换为本地地址后的内容
        /// </summary>
        public string OutResult
        {
            get { return _OutResult; }
        }
        /// <summary>
        /// Starts as the input copy and then receives one Replace per image saved successfully.
        /// </summary>
        private string _OutResult = String.Empty;

        /// <summary>
        /// 下载内容中的远程图片并保存为附件
        /// </summary>
        public SiteGetIMG(string strVal)
        {
            if (!String.IsNullOrEmpty(strVal))
            {
                _OutResult = strVal;
                SchemeItem ssite = SiteLoad.Scheme;

                // Group 1 captures the whole URL: an http, https or ftp scheme, a host ending in a
                // listed TLD or a 1–3 digit label, a path, and a file name ending in gif, jpg,
                // jpeg, png or bmp.
                Regex reg = new Regex(@"((http|https|ftp):(//|\\\\){1}(([A-Za-z0-9_-])+[.]){1,}(net|com|cn|org|cc|tv|de|us|[0-9]{1,3})(\S*/)((\S)+[.]{1}(gif|jpg|jpeg|png|bmp)))",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline);
                MatchCollection matches = reg.Matches(strVal);
                // The folder name is "month_" followed by the two-digit year and month, so all
                // downloads in one calendar month share a folder.
                string currMonthDir = "Attach/month_" + DateTime.Now.ToString("yyMM");
                string savePath = SiteDat.Relurl + currMonthDir;
                // The folder is created before the loop, even when no URL matches.
                string rootPath = HttpContext.Current.Server.MapPath(savePath);
                if (!System.IO.Directory.Exists(rootPath))
                    System.IO.Directory.CreateDirectory(rootPath);

                string filename = string.Empty;
                AttachItem itemAttach;
                HttpWebRequest _httpWebRequest;
                HttpWebResponse _httpWebResponse;
                System.IO.Stream _httpStream;
                System.IO.FileStream _fs;
                int idx = 1;
                Uri itemUri;
                AttachList atts = new AttachList();
                // Tracks absolute URIs so that an image appearing several times is downloaded only
                // once. The later Replace covers every occurrence of it.
                ArrayList seenUrls = new ArrayList();
                foreach (Match match in matches)
                {
                    itemUri = new Uri(match.Groups[1].Value);

                    if (!seenUrls.Contains(itemUri.AbsoluteUri))
                    {
                        seenUrls.Add(itemUri.AbsoluteUri);
                        itemAttach = new AttachItem();
                        // Attachments are credited to the admin returned by SiteLoad.GetAdmin,
                        // with that admin's Address.
                        itemAttach.Author = SiteLoad.GetAdmin();
                        itemAttach.Address = itemAttach.Author.Address;
                        //判断不是当前站点的附件

                        if (itemUri.Host != new Uri(SiteDat.Neturl).Host)
                        {
                            // Only hosts other than the site's own get here. The file name is
                            // prefix_HHmmss_idx.suffix, and the suffix is the text after the last
                            // dot of the URI. For example, prefix "ab12cd" at 15:30:45 with idx 2
                            // and suffix png gives "ab12cd_153045_2.png".
                            itemAttach.Prefix = SiteFun.RandomStr(6);
                            itemAttach.Suffix = (itemUri.AbsoluteUri.Substring(itemUri.AbsoluteUri.LastIndexOf('.') + 1));
                            itemAttach.Publish = DateTime.Now;
                            itemAttach.Filename = itemAttach.Publish.ToString("HHmmss") + "_" + idx;
                            filename = itemAttach.Prefix + "_" + itemAttach.Filename + "." + itemAttach.Suffix;

                            // Any exception from the request, the size check or the copy is
                            // swallowed. That image then keeps its remote URL and is not recorded.
                            try
                            {
                                itemAttach.ID = Guid.NewGuid().ToString();
                                _httpWebRequest = (HttpWebRequest)WebRequest.Create(itemUri);
                                _httpWebResponse = (HttpWebResponse)_httpWebRequest.GetResponse();
                                _httpStream = _httpWebResponse.GetResponseStream();
                                // The size check compares this value to the scheme's LimFile, and
                                // a file is kept only when it is larger than 0 and no larger than
                                // that limit.
                                itemAttach.Filesize = (int)_httpWebResponse.ContentLength;
                                //判断附件大小: an unknown length (-1) is not under the limit
                                if (itemAttach.Filesize > 0 && itemAttach.Filesize <= ssite.LimFile)
                                {
                                    itemAttach.Mimetype = _httpWebResponse.ContentType;

                                    // FileMode.Create overwrites any existing file with the same
                                    // name.
                                    _fs = new System.IO.FileStream(System.IO.Path.Combine(rootPath, filename), System.IO.FileMode.Create, System.IO.FileAccess.Write);
                                    new FunATT().Save(_httpStream, _fs);
                                    atts.Add(itemAttach);
                                    // Every occurrence of the absolute URI is swapped for the site
                                    // URL plus folder plus file name.
                                    _OutResult = _OutResult.Replace(itemUri.AbsoluteUri, SiteDat.Neturl + currMonthDir + "/" + filename);
                                }
                                _httpStream.Close();
                            }
                            catch
                            {
                            }
                            // The counter advances for each external URL attempted, including
                            // failed ones. This keeps names distinct for files saved within the
                            // same second.
                            idx++;
                        }
                    }
                }

                //进入数据库
                AttachData oAttachData = new AttachData();
                // All collected attachments are inserted in one call after the loop; the list may
                // be empty.
                oAttachData.InsertAttach(atts);
            }
        }

    }
}
