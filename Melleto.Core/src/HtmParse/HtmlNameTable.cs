/*
 * Wraps a System.Xml NameTable so HTML parsing can share atomized strings, where equal names
 * resolve to one stored instance; every override forwards to the inner table.
 */
using System.Xml;

namespace Melleto.Core.HtmParse
{
	internal class HtmlNameTable : XmlNameTable
	{
        private NameTable _nametable = new NameTable();
		internal HtmlNameTable()
		{
		}

		/// <summary>
		/// Returns the stored instance if the name is already present; otherwise it adds the name
		/// and returns the new instance.
		/// </summary>
		internal string GetOrAdd(string array)
		{
            string s = Get(array);
            if (s == null)
                return Add(array);
            return s;
		}

        public override string Add(string array) {
            return _nametable.Add(array);
        }

        public override string Get(string array) {
            return _nametable.Get(array);
        }

        public override string Get(char[] array, int offset, int length) {
            return _nametable.Get(array, offset, length);
        }

        public override string Add(char[] array, int offset, int length) {
            return _nametable.Add(array, offset, length);
        }
	}
}
