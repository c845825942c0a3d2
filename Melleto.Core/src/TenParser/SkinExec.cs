/*
 * Turns a theme template file into a SkinTree. The public Parse reads the file, falling back to
 * the Default theme, and replaces each INCLUDE comment with the named file's text. The private
 * Parse then tokenizes the result and builds the tree. Text runs, variables and language
 * references become leaves, and IF, ELSEIF, ELSE and LOOP blocks become parents of their content.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Melleto.Core.TenParser {
    public class SkinExec {
        private string _SkinName;
        private readonly string IncPat = @"(<!--\s*INCLUDE\s+(?<INCLUDE>.*?)\s*-->)";
        private readonly string[] RexPat = { 
                @"(<!--\s*(?<RUN>ELSEIF|ELSE|ENDIF|END|IF|LOOP)\s*(?<EXE>.*?)\s*-->)", 
                @"({SiteLan\[\""(?<LAN>[a-zA-Z0-9]+)\""\]\})",
                @"({(?<VAL>[a-zA-Z0-9_.]+)\})" 
            };

        private SkinTree<SkinNode> Parse(string strSkinText) {
            SkinTree<SkinNode> tree = new SkinTree<SkinNode>();
            Regex regex = new Regex(string.Join("|", RexPat), RegexOptions.Singleline | RegexOptions.IgnoreCase);
            MatchCollection tokens = regex.Matches(strSkinText);
            SkinTreeNode<SkinNode> curr = tree;
            string val, run, exe, lan;
            int index;
            int lastpos = 0;
            // For example, "<p><!-- IF x -->{name}<!-- ELSE -->none<!-- ENDIF --></p>" gives these
            // root children: Txt "<p>", Con "x" holding Var "name", Con "!x" holding Txt "none",
            // and Txt "</p>".
            foreach (Match token in tokens) {
                val = token.Groups["VAL"].Value;
                run = token.Groups["RUN"].Value.ToUpper();
                exe = token.Groups["EXE"].Value;
                lan = token.Groups["LAN"].Value;
                index = token.Index;
                if (index > lastpos) {
                    curr.AddChild(new TxtSkinNode(strSkinText.Substring(lastpos, index - lastpos)));
                }
                if (run.Length > 0) {
                    if (run == "IF") {
                        curr = curr.AddChild(new ConSkinNode(exe));
                    } else if (run == "ELSEIF") {
                        curr = curr.AddChild(new ConSkinNode(exe));
                    } else if (run == "LOOP") {
                        curr = curr.AddChild(new TblSkinNode(exe));
                    } else if (run == "END") {
                        // Each END or ENDIF must close an open block; an extra one at the root
                        // sets curr to null, and the next add throws.
                        curr = curr.Parent;
                    } else if (run == "ENDIF") {
                        curr = curr.Parent;
                    } else if (run == "ELSE") {
                        if (!(curr.Content is ConSkinNode))
                            throw new Exception("无效的 ELSE 模块");
                        // ELSE closes the current condition and opens a sibling whose expression
                        // is the previous one with "!" in front, so x becomes !x.
                        string negated = String.Format("!{0}", curr.Content.Value);
                        curr = curr.Parent;
                        curr = curr.AddChild(new ConSkinNode(negated));
                    }
                }
                if (lan.Length > 0) {
                    curr.AddChild(new LanSkinNode(lan));
                }
                if (val.Length > 0) {
                    curr.AddChild(new VarSkinNode(val));
                }
                lastpos = token.Index + token.Length;
            }
            if (lastpos < strSkinText.Length) {
                curr.AddChild(new TxtSkinNode(strSkinText.Substring(lastpos)));
            }
            return tree;
        }

        public SkinTree<SkinNode> Parse(string strSkinname, string strFilename) {
            // The skin name must be stored before any file is read, because GetSkinText and the
            // INCLUDE handler build their paths from it.
            _SkinName = strSkinname;
            string strSkinText = GetSkinText(strFilename);
            // Regex.Replace does not rescan inserted text, so an INCLUDE inside an included file
            // is not expanded and stays as plain text.
            strSkinText = Regex.Replace(strSkinText,IncPat, RunParseHandler,RegexOptions.IgnoreCase);
            return Parse(strSkinText);
        }

        private string GetSkinText(string strFileName) {
            string baseDir = Path.Combine(SiteDat.Router, "Themes");
            string skinDir = Path.Combine(baseDir, _SkinName);
            string skinFile = Path.Combine(skinDir, strFileName);
            if (!File.Exists(skinFile)) {
                skinDir = Path.Combine(baseDir, "Default");
                skinFile = Path.Combine(skinDir, strFileName);
            }
            return File.ReadAllText(skinFile, Encoding.UTF8);
        }

        private string RunParseHandler(Match token) {
            string include = token.Groups["INCLUDE"].Value;
            if (!String.IsNullOrEmpty(include)) {
                return GetSkinText(include);
            } else {
                return string.Empty;
            }
        }
    }
}
