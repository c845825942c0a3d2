using System;
using System.Text;

namespace Melleto.Core
{
    public sealed class FunMPG
    {
        /// <summary>
        /// Only static members are used, and the private constructor blocks outside instances.
        /// </summary>
        private FunMPG() { }

        /// <summary>
        /// Pager of every page number: each one links to strUrl with "{0}" filled by the number,
        /// and the current page is plain text. intTotal is the item count; an intCurrent of -1
        /// means the last page, as in RemarkData.ArticleComment. A pattern that is not
        /// "javascript:" is relative to SiteDat.Relurl. One page or none gives an empty string.
        /// </summary>
        public static string Make(int intTotal, int intSize, int intCurrent, string strUrl)
        {
            if (intSize <= 0)
                return string.Empty;
            // Ceiling division, e.g. 25 items at 10 per page give 3 pages.
            int intPages = (intTotal + intSize - 1) / intSize;
            if (intPages <= 1)
                return string.Empty;
            if (intCurrent == -1 || intCurrent > intPages)
                intCurrent = intPages;
            if (intCurrent < 1)
                intCurrent = 1;
            if (!strUrl.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase))
                strUrl = SiteDat.Relurl + strUrl;

            StringBuilder sb = new StringBuilder("<div class=\"pager\">");
            for (int i = 1; i <= intPages; i++)
            {
                if (i > 1)
                    sb.Append(' ');
                if (i == intCurrent)
                    sb.AppendFormat("<span>{0}</span>", i);
                else
                    sb.AppendFormat("<a href=\"{0}\">{1}</a>", SiteFun.HtmlEncode(string.Format(strUrl, i)), i);
            }
            sb.Append("</div>");
            return sb.ToString();
        }
    }
}
