/*
 * Wraps CollectionBase's untyped List in CounterItem-typed members that box each item on insert
 * and unbox it on read.
 */
using System;
using System.Collections;

namespace Melleto.Data
{
	/// <summary>
	/// Because this is a struct, an item read from the list is a copy, so edits must be written
	/// back through the indexer.
	/// </summary>
	public struct CounterItem
	{
		public string   Name;		//字段名称
		public int		Nums;		//字段数量
	}


	public class CounterList : System.Collections.CollectionBase
	{
		public CounterItem this[int index]
		{
			get { return (CounterItem)List[index];}
			set { List[index]=value; }
		}

		public int Add(CounterItem value)
		{
			return( List.Add(value));
		}

		public int IndexOf(CounterItem value)
		{
			return( List.IndexOf(value));
		}

		public void Insert(int index, CounterItem value)
		{
			List.Insert(index,value);
		}

		public void Remove(CounterItem value)
		{
			List.Remove(value);
		}

		public bool Contains(CounterItem value)
		{
			return(List.Contains(value));
		}
	}
}
