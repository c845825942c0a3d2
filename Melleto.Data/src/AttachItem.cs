/*
 * Holds the details of one attached file: its author, MIME type, name, size, prefix and suffix
 * strings, publish time and address. Each value sits in a private field behind a plain getter and
 * setter with no checks, so whatever the caller assigns is kept as given.
 */
using System;

namespace Melleto.Data
{
    /// <summary>
    /// 类：AttachItem
    /// </summary>
    public class AttachItem
    {
        private string _ID;
        private AuthorItem _Author;
        private string _Mimetype;
        private string _Filename;
        /// <summary>
        /// Filesize is an int, so it cannot hold a value above Int32.MaxValue, and a negative value
        /// is accepted without complaint.
        /// </summary>
        private int _Filesize;
        private string _Prefix;
        private string _Suffix;
        private DateTime _Publish;
        private string _Address;


        public string ID { get { return _ID; } set { _ID = value; } }

        public AuthorItem Author { get { return _Author; } set { _Author = value; } }

        public string Mimetype { get { return _Mimetype; } set { _Mimetype = value; } }

        public string Filename { get { return _Filename; } set { _Filename = value; } }

        public int Filesize { get { return _Filesize; } set { _Filesize = value; } }

        public string Prefix { get { return _Prefix; } set { _Prefix = value; } }

        public string Suffix { get { return _Suffix; } set { _Suffix = value; } }

        public DateTime Publish { get { return _Publish; } set { _Publish = value; } }

        public string Address { get { return _Address; } set { _Address = value; } }


    }
}
