/*
 * Node kinds stored in a SkinTree: plain template text, and, under ExtSkinNode, the dynamic kinds
 * for variables, language keys, conditions and loops. Value holds the text, or the name or
 * expression read from the template.
 */
namespace Melleto.Core.TenParser
{
    public abstract class SkinNode {
        internal SkinNode(string value) {
            this.Value = value;
        }
        public readonly string Value;
    }
    public class TxtSkinNode : SkinNode {
        public TxtSkinNode(string text) : base(text) { }
    }
    public class ExtSkinNode : SkinNode {
        public ExtSkinNode(string name) : base(name) { }
    }
    public class VarSkinNode : ExtSkinNode {
        public VarSkinNode(string name) : base(name) { }
    }
    public class LanSkinNode : ExtSkinNode {
        public LanSkinNode(string name) : base(name) { }
    }
    public class ConSkinNode : ExtSkinNode {
        public ConSkinNode(string name) : base(name) { }
    }
    public class TblSkinNode : ExtSkinNode {
        public TblSkinNode(string name) : base(name) { }
        /// <summary>
        /// Each is set only by this two-argument form; the one-argument form leaves it null.
        /// </summary>
        public TblSkinNode(string name, string each) : base(name) {
            this._Each = each;
        }
        private readonly string _Each;
        public string Each { get { return this._Each; } }
    }
}
