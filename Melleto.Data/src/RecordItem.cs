/*
 * Holds one record as plain get/set properties, each reading and writing its own backing field
 * with no validation or side effects. Related data is held as objects rather than keys: Author is
 * an AuthorItem, Parent is a FolderItem and Ticket is a TicketList, so these need a null check
 * before use. The class does no database access itself.
 */
using System;

namespace Melleto.Data
{
    public class RecordItem
    {
        private int _ID;
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        private AuthorItem _Author;
        public AuthorItem Author
        {
            get { return _Author; }
            set { _Author = value; }
        }

        /// <summary>
        /// Explicitly set to null, the same as the default, so Parent stays null until it is
        /// assigned and reading Parent.ID before then throws a NullReferenceException.
        /// </summary>
        private FolderItem _Parent = null;
        public FolderItem Parent
        {
            get { return _Parent; }
            set { _Parent = value; }
        }

        private string _Locale;
        public string Locale
        {
            get { return _Locale; }
            set { _Locale = value; }
        }

        private TicketList _Ticket;
        public TicketList Ticket
        {
            get { return _Ticket; }
            set { _Ticket = value; }
        }


        /// <summary>
        /// The four flags Secret, Pinned, Closed and Market are false when a record is built
        /// without setting them.
        /// </summary>
        private bool _Secret;
        public bool Secret
        {
            get { return _Secret; }
            set { _Secret = value; }
        }

        private bool _Pinned;
        public bool Pinned
        {
            get { return _Pinned; }
            set { _Pinned = value; }
        }

        private bool _Closed;
        public bool Closed
        {
            get { return _Closed; }
            set { _Closed = value; }
        }

        private bool _Market;
        public bool Market
        {
            get { return _Market; }
            set { _Market = value; }
        }

        private string _Problem;
        public string Problem
        {
            get { return _Problem; }
            set { _Problem = value; }
        }

        private string _Details;
        public string Details
        {
            get { return _Details; }
            set { _Details = value; }
        }

        private string _Grabble;
        public string Grabble
        {
            get { return _Grabble; }
            set { _Grabble = value; }
        }

        private string _Extract;
        public string Extract
        {
            get { return _Extract; }
            set { _Extract = value; }
        }

        /// <summary>
        /// Publish is DateTime.MinValue until it is assigned.
        /// </summary>
        private DateTime _Publish;
        public DateTime Publish
        {
            get { return _Publish; }
            set { _Publish = value; }
        }


        private string _Address;
        public string Address
        {
            get { return _Address; }
            set { _Address = value; }
        }

        private string _Correct;
        public string Correct
        {
            get { return _Correct; }
            set { _Correct = value; }
        }

        private string _Tacback;
        public string Tacback
        {
            get { return _Tacback; }
            set { _Tacback = value; }
        }

        /// <summary>
        /// NumView and NumComm start at 0 and hold whatever value they are given; nothing here
        /// recounts them.
        /// </summary>
        private int _NumView;
        public int NumView
        {
            get { return _NumView; }
            set { _NumView = value; }
        }

        private int _NumComm;
        public int NumComm
        {
            get { return _NumComm; }
            set { _NumComm = value; }
        }

        private string _AccCode;
        public string AccCode
        {
            get { return _AccCode; }
            set { _AccCode = value; }
        }
    }
}
