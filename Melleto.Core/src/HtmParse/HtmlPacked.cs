/*
 * Reparses HTML with tag repair enabled and serializes it again. Null or empty input comes back
 * unchanged.
 */
namespace Melleto.Core.HtmParse;

using System.IO;
using HtmlAgilityPack;
using System.Text.RegularExpressions;

public class HtmlPacked
{
    public string Parser(string strVal)
    {
        if (!string.IsNullOrEmpty(strVal))
        {
            var htmlDoc = new HtmlDocument();
            htmlDoc.OptionAutoCloseOnEnd = true;
            htmlDoc.OptionFixNestedTags = true;
            htmlDoc.LoadHtml(strVal);
            var sw = new StringWriter();
            htmlDoc.Save(sw);
            strVal = sw.ToString();
            // Collapses each run of line breaks into one newline, so "a\r\n\r\nb" becomes "a\nb".
            strVal = Regex.Replace(strVal, @"[\n\r]+", "\n");
            sw.Close();
        }

        return strVal;
    }
}
