/*
 * Holds one entry's text fields and publish time, and links it to a whole AuthorItem object rather
 * than an author ID.
 */
using System;


namespace Melleto.Data
{
	public class ResumeItem
	{
		private int _ID;

		public int ID
		{
			get { return _ID; }
			set { _ID = value; }
		}

	    /// <summary>
	    /// This is a reference that stays null until assigned, and edits made through Author change
	    /// the shared AuthorItem.
	    /// </summary>
	    private AuthorItem _Author;

	    public AuthorItem Author
		{
			get { return _Author; }
			set { _Author = value; }
		}

	    private string _Content;

		public string Content
		{
			get { return _Content; }
			set { _Content = value; }
		}

		private string _Grabble;

		public string Grabble
		{
			get { return _Grabble; }
			set { _Grabble = value; }
		}

		private DateTime _Publish;

		public DateTime Publish
		{
			get { return _Publish; }
			set { _Publish = value; }
		}
	}

}
