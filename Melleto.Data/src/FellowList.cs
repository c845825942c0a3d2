/*
 * Wraps a CollectionBase as a list of FellowItem with typed indexing and appending, plus a lookup
 * by ID.
 */
using System.Collections;
using Melleto.Data;
namespace Melleto.Data
{
	public class FellowList:CollectionBase
	{
        #region ==== List ====
        public FellowItem this[int index]
        {
            get
            {
                return (FellowItem)List[index];
            }
            set
            {
                List[index] = value;
            }
        }

        public int Add(FellowItem value)
        {
            return List.Add(value);
        }
        #endregion

        #region ==== Method ====

        /// <summary>
        /// Scans in list order and returns the first item whose ID equals intFeID. With no match or
        /// an empty list it returns a new FellowItem with ID 0 instead of null, so callers check
        /// the returned ID.
        /// </summary>
        public FellowItem Select(int intFeID)
        {
            FellowItem f = new FellowItem();
            f.ID = 0;
            foreach (FellowItem o in this.List)
                if (o.ID == intFeID)
                {
                    f = o;
                    break;
                }
            return f;
        }
        #endregion
    }
}
