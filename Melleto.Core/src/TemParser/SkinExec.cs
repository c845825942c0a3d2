/*
 * Loads a theme template and parses it into a tree of nodes. The file is read from the chosen
 * theme's folder under SiteDat.Router, or from Themes\Default when that file is missing. INCLUDE
 * comments are replaced by the named files' text, and then a single combined regex splits the
 * result into literal text, control comments, SiteLan language keys and {name} variables. IF,
 * ELSEIF and LOOP open a child node and descend into it, while END and ENDIF climb back to the
 * parent.
 */
using System;
using System.IO;
using System.Web;
using System.Text;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Melleto.Core.TemParser
{
	/// <summary>
	/// Holds a table name, a count and an index; only Index can change after construction.
	/// </summary>
	internal class SkinData {
		public readonly	int		Count;
		public readonly	string	Table;
		public			int		Index;
		public SkinData(string table, int count, int index) {
			Table		= table;
			Count		= count;
			Index		= index;
		}
	}

	/// <summary>
	/// 皮肤节点基类
	/// </summary>
	public abstract class SkinNode {
		public readonly string Value;
		internal SkinNode(string value) {
			Value	=value;
		}
	}

	/// <summary>
	/// 包含文本的皮肤节点
	/// </summary>
	public class TxtSkinNode : SkinNode {
		public TxtSkinNode(string text) : base(text){ }
	}

	/// <summary>
	/// 包含控制的皮肤节点
	/// </summary>
	public class ExtSkinNode : SkinNode {
		public ExtSkinNode(string name) : base(name) { }
	}

	/// <summary>
	/// 包含变量的皮肤节点
	/// </summary>
	public class VarSkinNode : ExtSkinNode {
		public VarSkinNode(string name) : base(name) { }
	}

	/// <summary>
	/// 包含语言的皮肤节点
	/// </summary>
	public class LanSkinNode : ExtSkinNode {
		public LanSkinNode(string name) : base(name) { }
	}

	/// <summary>
	/// 包含条件的皮肤节点
	/// </summary>
	public class ConSkinNode : ExtSkinNode {
		public ConSkinNode(string name) : base(name) { }
	}

	public class TblSkinNode : ExtSkinNode {
		private readonly string _Each;
		public TblSkinNode(string name) : base(name) { }
		public TblSkinNode(string name, string each) : base(name)
		{
			_Each = each;
		}
		public string Each {
			get {return _Each; }
		}
	}

	/// <summary>
	/// Each node owns its child list, and its parent is fixed when it is created. The parameterless
	/// constructor leaves Parent null, which makes the node a root.
	/// </summary>
	public class SkinTreeNode<T>
	{
		private readonly SkinTreeNode<T> _Parent;
		private readonly List<SkinTreeNode<T>> _Childs;
		public T _Data;
		public SkinTreeNode()
		{
			_Childs	= new List<SkinTreeNode<T>>();
			_Data	= default(T);
		}
		public SkinTreeNode(T data, SkinTreeNode<T> parent)
		{
			_Childs	= new List<SkinTreeNode<T>>();
			_Data	= data;
			_Parent	= parent;
		}
		public SkinTreeNode<T> Parent
		{
			get { return _Parent; }
		}

		public List<SkinTreeNode<T>> Childs
		{
			get { return _Childs; }
		}

		public bool HasChilds()
		{
			return _Childs.Count != 0;
		}

		/// <summary>
		/// Follows Parent links until one is null, so the cost grows with the node's depth.
		/// </summary>
		public SkinTreeNode<T> Root
		{
			get
			{
				SkinTreeNode<T> node = this;
				while (node.Parent != null) node = node.Parent;
				return node;
			}
		}

		public SkinTreeNode<T> AddChild(T data)
		{
			SkinTreeNode<T> node = new SkinTreeNode<T>(data, this);
			_Childs.Add(node);
			return node;
		}

		public T Content {
			get { return _Data; }
			set { _Data = value; }
		}
	}


	/// <summary>
	/// The tree is its own root node, so Parse can start from it as the current node.
	/// </summary>
	public class SkinTree<T> : SkinTreeNode<T>
	{
		public SkinTree() { }
		public SkinTree(T root) : base(root, null) { }
	}

	/// <summary>
	/// 皮肤解析类
	/// </summary>
	public class SkinExec
	{
		private readonly string IncPat = "(<!--\\s*INCLUDE\\s+(?<INCLUDE>.*?)\\s*-->)";
		/// <summary>
		/// In RUN, ELSEIF is listed before ELSE and ENDIF before END, so the longer keyword wins.
		/// Otherwise "&lt;!-- ENDIF --&gt;" would match END with "IF" as its EXE text. The VAL
		/// pattern cannot match a SiteLan token, because it does not allow '[' or '"'.
		/// </summary>
		private readonly string[] RexPat = {
			"(<!--\\s*(?<RUN>ELSEIF|ELSE|ENDIF|END|IF|LOOP)\\s*(?<EXE>.*?)\\s*-->)",
			"({SiteLan\\[\\\"(?<LAN>[a-zA-Z0-9]+)\\\"\\]\\})",
			"({(?<VAL>[a-zA-Z0-9_.]+)\\})"
		};
		private string _SkinName;
		/// <summary>
		/// 皮肤解析
		/// </summary>
		/// <param name="strSkinText">模版文本</param>
		/// <returns></returns>
		private SkinTree<SkinNode> Parse(string strSkinText)
		{
			SkinTree<SkinNode> skinTree = new SkinTree<SkinNode>();

			// Singleline lets EXE text and gaps span newlines. IgnoreCase accepts keywords in any
			// case, which is why RUN is upper-cased below.
			Regex exec = new Regex(string.Join("|", RexPat), RegexOptions.Singleline | RegexOptions.IgnoreCase);
			SkinTreeNode<SkinNode> treeNode = skinTree;

			int lastIndex = 0;
			foreach (Match match in exec.Matches(strSkinText)) {
				string value = match.Groups["VAL"].Value;
				string code = match.Groups["RUN"].Value.ToUpper();
				string exestr = match.Groups["EXE"].Value;
				string lanstr = match.Groups["LAN"].Value;
				int index = match.Index;

				// For "a{b}c", the match is at index 1, so "a" is emitted here, then variable b is
				// added. lastIndex becomes 4, and "c" is added after the loop.
				if (index > lastIndex) {
					treeNode.AddChild(new TxtSkinNode(strSkinText.Substring(lastIndex, index - lastIndex)));
				}
				if (code.Length > 0)
				{
					if(code=="IF")
					{
						treeNode=treeNode.AddChild(new ConSkinNode(exestr));
					}else if(code=="ELSEIF"){
						treeNode=treeNode.AddChild(new ConSkinNode(exestr));
					}else if(code=="LOOP"){
						treeNode=treeNode.AddChild(new TblSkinNode(exestr));
					}else if(code=="END"){
						treeNode=treeNode.Parent;
					}else if(code=="ENDIF"){
						treeNode=treeNode.Parent;
					}else if(code=="ELSE"){
						// ELSE must sit directly inside a condition node; at the root, Content is
						// null and this throws.
						if(!(treeNode.Content is ConSkinNode))
						{
							throw new Exception("无效的 ELSE 模块");
						}
						// With "IF x", the current node is ConSkinNode("x"). ELSE climbs to its
						// parent, then adds and enters a sibling ConSkinNode("!x").
						string elseIfExeStr=string.Format("!{0}",treeNode.Content.Value);
						treeNode=treeNode.Parent;
						treeNode=treeNode.AddChild(new ConSkinNode(elseIfExeStr));
					}
				}
			
				if (!string.IsNullOrEmpty(lanstr))
				{
					treeNode.AddChild(new LanSkinNode(lanstr));
				}
				if (value.Length > 0)
				{
					treeNode.AddChild(new VarSkinNode(value));
				}
				// Moving past the whole match keeps the tag text itself out of the text nodes.
				lastIndex = match.Index + match.Length;
			}
			if (lastIndex < strSkinText.Length)
			{
				treeNode.AddChild(new TxtSkinNode(strSkinText.Substring(lastIndex)));
			}
			return skinTree;
		}

		/// <summary>
		/// 解码Skin
		/// </summary>
		/// <param name="strSkinname"> 皮肤名称 </param>
		/// <param name="strFilename">文件名</param>
		/// <returns> Skin节点树 </returns>
		public SkinTree<SkinNode> Parse(string strSkinname, string strFilename)
		{
			// Stored so that GetSkinText, including calls from the include callback, reads from
			// the same theme; it must be set before the Replace.
			_SkinName = strSkinname;
			string skinText = GetSkinText(strFilename);
			
			// Runs in one pass, so INCLUDE tags inside included files are not expanded and remain
			// as plain text.
			skinText = Regex.Replace(skinText, IncPat, RunParseHandler, RegexOptions.IgnoreCase);
		
			return Parse(skinText);
		}

		/// <summary>
		/// 获取Skin文件
		/// </summary>
		/// <param name="strFileName">文件名</param>
		/// <returns>Skin字符</returns>
		private string GetSkinText(string strFileName)
		{
			string sROT = SiteDat.Router;
			// If the file is also absent from Themes\Default, ReadAllText throws
			// FileNotFoundException.
			string sDIR = Path.Combine(sROT, string.Format("Themes\\{0}", _SkinName));
			string sSFN = Path.Combine(sDIR, strFileName);
			//防止皮肤不完整
			if (!File.Exists(sSFN))
			{
				sDIR =  Path.Combine(sROT, "Themes\\Default");
				sSFN = Path.Combine(sDIR, strFileName);
			}
			return File.ReadAllText(sSFN, Encoding.UTF8);
		}

		/// <summary>
		/// Replaces an INCLUDE tag with the named file's text from the current theme, or with
		/// nothing when the name is empty.
		/// </summary>
		private string RunParseHandler(Match token)
		{
			string include = token.Groups["INCLUDE"].Value;
			if (!string.IsNullOrEmpty(include))
			{
				return GetSkinText(include);
			}

			return string.Empty;
		}
	}
}
