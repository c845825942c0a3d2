/*
 * Holds one author's record as plain get/set properties over private fields, with no checks or
 * derived values, so whatever a caller assigns is returned unchanged.
 */
using System;

namespace Melleto.Data
{
	public class AuthorItem
	{
		private int _ID;
		public int ID
		{
			get { return _ID; }
			set { _ID = value; }
		}
		/// <summary>
		/// A byte holds only 0 to 255, so an int must be cast to fit, and in an unchecked context
		/// 256 wraps to 0.
		/// </summary>
		private byte _Grade;

		public byte Grade
		{
			get { return _Grade; }
			set { _Grade = value; }
		}

	    private string _UserName;

		public string UserName
		{
			get { return _UserName; }
			set { _UserName = value; }
		}

	    private string _PassWord;

		public string PassWord
		{
			get { return _PassWord; }
			set { _PassWord = value; }
		}

	    private string _UserMail;

		public string UserMail
		{
			get { return _UserMail; }
			set { _UserMail = value; }
		}

		private string _ValiDate;
		public string ValiDate
		{
			get { return _ValiDate; }
			set { _ValiDate = value; }
		}

	    private bool _Conserve;

		public bool Conserve
		{
			get { return _Conserve; }
			set { _Conserve = value; }
		}

		private int _NumPost;

		public int NumPost
		{
			get { return _NumPost; }
			set { _NumPost = value; }
		}

		private int _NumComm;

		public int NumComm
		{
			get { return _NumComm; }
			set { _NumComm = value; }
		}

		/// <summary>
		/// DateTime is a value type, so an unset Publish reads as DateTime.MinValue, never null.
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
	}

}
