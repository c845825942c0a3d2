/*
 * Wraps CollectionBase so authors are stored and read back as AuthorItem through a typed indexer
 * and an Add that returns the new index.
 */
using System.Collections;

namespace Melleto.Data
{
    public class AuthorList : System.Collections.CollectionBase
    {
        public AuthorItem this [int index]
        {
            get { return (AuthorItem)List[index]; }
            set { List[index] = value; }
        }

        public int Add(AuthorItem value)
        {
            return this.List.Add(value);
        }
    }
}
