using System;
using System.Text.RegularExpressions;

namespace Melleto.Core
{
    public sealed class FunUBB
    {
        /// <summary>
        /// Only static members are used, and the private constructor blocks outside instances.
        /// </summary>
        private FunUBB() { }
        private static readonly FunUBB Instance = new FunUBB();

        public static string Parse(string strVal) {
            if (string.IsNullOrEmpty(strVal))
                return string.Empty;
            // Turns "[12@name]" plus any following whitespace into a link to #CommentAnchor_12
            // showing "@name", followed by one &nbsp;. The name runs to the last "]" before the
            // next "[".
            return Regex.Replace(strVal, @"\[(\d+)@(.[^\[]*)\]\s*", @"<a rel=""nofollow"" class=""cite"" href=""#CommentAnchor_$1"">@$2</a>&nbsp;", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        }

        public static string Abate(string strVal) {
            if (string.IsNullOrEmpty(strVal))
                return string.Empty;
            // Same pattern, but keeps only "@name" without the link.
            return Regex.Replace(strVal, @"\[(\d+)@(.[^\[]*)\]\s*", @"@$2&nbsp;", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        }

        public static string Clear(string strVal) {
            if (string.IsNullOrEmpty(strVal))
                return string.Empty;
            // Same pattern, but removes the citation entirely.
            return Regex.Replace(strVal, @"\[(\d+)@(.[^\[]*)\]\s*", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        }
    }
}
