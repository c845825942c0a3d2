/*
 * Generic tree node that keeps a parent link, fixed at construction, and an ordered list of
 * children. AddChild creates each child with this node as its parent and appends it, keeping both
 * links in step.
 */
using System.Collections.Generic;

namespace Melleto.Core.TenParser
{
    public class SkinTreeNode<T>
    {
        private readonly SkinTreeNode<T> _Parent;
        private readonly List<SkinTreeNode<T>> _Childs = new List<SkinTreeNode<T>>();
        public T _Data = default(T);
        public SkinTreeNode() {
        }

        public SkinTreeNode(T data, SkinTreeNode<T> parent) {
            _Data = data;
            _Parent = parent;
        }

        public SkinTreeNode<T> Parent { 
            get { 
                return _Parent; 
            } 
        }

        public List<SkinTreeNode<T>> Childs { 
            get { 
                return _Childs; 
            } 
        }

        public bool HasChilds() {
            return _Childs.Count != 0;
        }

        public SkinTreeNode<T> Root {
            get {
                SkinTreeNode<T> node = this;
                // Walks up the parent links until it reaches a node that has none.
                while (node.Parent != null)
                    node = node.Parent;
                return node;
            }
        }

        public SkinTreeNode<T> AddChild(T data) {
            SkinTreeNode<T> child = new SkinTreeNode<T>(data, this);
            this._Childs.Add(child);
            // Returning the child lets a builder descend into it, as SkinExec does for block
            // directives.
            return child;
        }

        public T Content {
            get { return _Data; }
            set { _Data = value; }
        }
    }
}
