/*
 * Typed list of AttachItem objects built on CollectionBase, with a separate Number value kept
 * beside the items. The indexer casts each stored element back to AttachItem.
 */
using System.Collections.Generic;

namespace Melleto.Data
{
    public class AttachList : System.Collections.CollectionBase
    {
        private int _Number;
        public int Number
        {
            get { return _Number; }
            set { _Number = value; }
        }
        public AttachItem this[int index]
        {
            get { return (AttachItem)this.List[index]; }
            set { this.List[index] = value; }
        }
        public int Add(AttachItem value)
        {
            return this.List.Add(value);
        }
    }
}
