/*
 * Template tree root, with no content or parent by default.
 */
namespace Melleto.Core.TenParser
{
    public class SkinTree<T> : SkinTreeNode<T> {
        public SkinTree() : base() { }
        public SkinTree(T root) : base(root, null){ }
    }
}
