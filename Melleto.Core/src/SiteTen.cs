using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using Melleto.Core.TenParser;

namespace Melleto.Core
{
    /// <summary>
    /// Renders a theme file with the labels, elects and blocks set on this instance and writes it
    /// to the current response. Parsed trees are cached in SiteDat and shared by every request, so
    /// they are only read; the loop position is kept in the instance.
    /// </summary>
    public class SiteTen {
        private static readonly object _TenLock = new object();
        private readonly string _Themes;
        private readonly Dictionary<string, string> _Label = new Dictionary<string, string>();
        private readonly Dictionary<string, bool> _Elect = new Dictionary<string, bool>();
        private readonly Dictionary<string, int> _Block = new Dictionary<string, int>();
        // The innermost open LOOP, or null outside any loop.
        private SkinData _Data;

        public SiteTen(string strThemes) {
            this._Themes = strThemes;
        }

        /// <summary>
        /// Labels, elects and blocks are kept apart, so one name can be used in each. Setting a
        /// name again overwrites it. Values are written as given; callers encode them.
        /// </summary>
        public void SetLabel(string strName, string strValue) {
            this._Label[strName] = strValue;
        }

        public void SetElect(string strName, bool blnValue) {
            this._Elect[strName] = blnValue;
        }

        public void SetBlock(string strName, int intCount) {
            this._Block[strName] = intCount;
        }

        public void RunParse(string strFile) {
            RunNodes(GetTree(strFile), HttpContext.Current.Response.Output);
        }

        /// <summary>
        /// Renders one comment with unsuffixed names: the body of the first CommentList loop of
        /// Article.htm, once, so the article page and the comment services share one markup.
        /// </summary>
        public void ParsePostSkin() {
            SkinTreeNode<SkinNode> oNode = FindTable(GetTree("Article.htm"), "CommentList");
            if (oNode != null)
                RunNodes(oNode, HttpContext.Current.Response.Output);
        }

        /// <summary>
        /// The cache key holds the theme, so two themes never share a tree.
        /// </summary>
        private SkinTree<SkinNode> GetTree(string strFile) {
            string strKey = String.Format("{0}/{1}", this._Themes, strFile);
            lock (_TenLock) {
                SkinTree<SkinNode> oTree = SiteDat.GetTen(strKey);
                if (oTree == null) {
                    oTree = new SkinExec().Parse(this._Themes, strFile);
                    SiteDat.SetTen(strKey, oTree);
                }
                return oTree;
            }
        }

        private static SkinTreeNode<SkinNode> FindTable(SkinTreeNode<SkinNode> oNode, string strName) {
            foreach (SkinTreeNode<SkinNode> oChild in oNode.Childs) {
                if (oChild.Content is TblSkinNode && oChild.Content.Value == strName)
                    return oChild;
                SkinTreeNode<SkinNode> oFound = FindTable(oChild, strName);
                if (oFound != null)
                    return oFound;
            }
            return null;
        }

        private void RunNodes(SkinTreeNode<SkinNode> oNode, TextWriter oWriter) {
            foreach (SkinTreeNode<SkinNode> oChild in oNode.Childs) {
                SkinNode oSkin = oChild.Content;
                if (oSkin is TxtSkinNode) {
                    oWriter.Write(oSkin.Value);
                } else if (oSkin is VarSkinNode) {
                    string strValue;
                    if (this._Label.TryGetValue(GetName(oSkin.Value), out strValue))
                        oWriter.Write(strValue);
                } else if (oSkin is LanSkinNode) {
                    oWriter.Write(SiteDat.GetLan(oSkin.Value));
                } else if (oSkin is ConSkinNode) {
                    // ELSE is a sibling with one more "!", so each "!" turns the result over once.
                    string strName = oSkin.Value.TrimStart('!');
                    bool blnValue;
                    this._Elect.TryGetValue(GetName(strName), out blnValue);
                    if ((oSkin.Value.Length - strName.Length) % 2 == 1)
                        blnValue = !blnValue;
                    if (blnValue)
                        RunNodes(oChild, oWriter);
                } else if (oSkin is TblSkinNode) {
                    int intCount;
                    this._Block.TryGetValue(oSkin.Value, out intCount);
                    SkinData oOuter = this._Data;
                    this._Data = new SkinData(oSkin.Value, intCount, 0);
                    for (; this._Data.Index < this._Data.Count; this._Data.Index++)
                        RunNodes(oChild, oWriter);
                    this._Data = oOuter;
                }
            }
        }

        /// <summary>
        /// Inside LOOP X, a name that starts with "X." gets the suffix "_" plus the row index;
        /// every other name is looked up as written.
        /// </summary>
        private string GetName(string strName) {
            if (this._Data != null && strName.StartsWith(this._Data.Table + ".", StringComparison.Ordinal))
                return String.Format("{0}_{1}", strName, this._Data.Index);
            return strName;
        }
    }
}
