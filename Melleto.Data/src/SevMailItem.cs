/*
 * Holds the SMTP settings for sending mail and converts them to and from one semicolon-separated
 * string in which the password is DES-encrypted and Base64-encoded. SetStr writes host, port, SSL
 * flag, user, encoded password and mailbox in that order. GetStr reads the same six parts back and
 * runs the fifth through Decode. ChkSev reports whether the fields needed to send are filled, so
 * it means something only after the properties or GetStr have set them.
 */
namespace Melleto.Data
{
	/// <summary>
	/// SMTP 发送参数类
	/// </summary>
	public class SevMailItem
	{
		/// <summary>
		/// Used as the DES initialisation vector by both Encode and Decode; both must use the same
		/// one or decryption fails.
		/// </summary>
		private static byte[] tBteK = {0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00};
		/// <summary>
		/// Encode and Decode take the eight characters starting at index 11 as the DES key, so this
		/// string must be at least 19 characters long, and changing those characters makes
		/// passwords saved earlier undecodable.
		/// </summary>
		private static string tStrK = "PLACEHOLDER_SECRET_KEY_STRING_REPLACE_ME";
		private string _SMTPHost;
		private int _SMTPPort;
		private bool _SMTPSafe;
		private string _SMTPUser;
		private string _SMTPPass;
		private string _SMTPMail;
		 
		/// <summary>
		/// Not set by the constructor and not part of the SetStr/GetStr string, so it stays null
		/// unless assigned directly.
		/// </summary>
		private string _SMTPFrom;

		public SevMailItem()
		{
			_SMTPHost = string.Empty;
			_SMTPPort = 0;
			_SMTPSafe = false;
			_SMTPUser = string.Empty;
			_SMTPPass = string.Empty;
			_SMTPMail = string.Empty;
		}

		/// <summary>
		/// 检查发送参数是否完整
		/// </summary>
		/// <returns></returns>
		public bool ChkSev()
		{
			// SMTPSafe and SMTPFrom are not checked; a port of 0, including one left by a failed
			// parse in GetStr, makes the result false.
			return (!string.IsNullOrEmpty(_SMTPHost) && _SMTPPort != 0 && !string.IsNullOrEmpty(_SMTPUser) && !string.IsNullOrEmpty(_SMTPPass) && !string.IsNullOrEmpty(_SMTPMail));
		}

		/// <summary>
		/// 从字符串加载
		/// </summary>
		/// <param name="strVal"></param>
		public void GetStr(string strVal)
		{
			if (!string.IsNullOrEmpty(strVal))
			{
				string[] tArr = strVal.Split(';');
				//参数没问题
				if (tArr.Length == 6)
				{
					_SMTPHost = tArr[0];
					// If the port text does not parse, TryParse stores 0.
					int.TryParse(tArr[1], out _SMTPPort);
					// SetStr writes the bool as "True" or "False", so a value starting with t in
					// any case reads as true; e.g. "h;465;True;u;X;m" gives port 465 with SSL on.
					_SMTPSafe = tArr[2].StartsWith("t", System.StringComparison.InvariantCultureIgnoreCase);
					_SMTPUser = tArr[3];
					// Decode throws if this part is not valid Base64 or does not decrypt, by which
					// point host, port, SSL flag and user have already been replaced.
					_SMTPPass = this.Decode(tArr[4]);
					_SMTPMail = tArr[5];
				}
			}
		}

		/// <summary>
		/// 转换为字符串
		/// </summary>
		/// <returns></returns>
		public string SetStr()
		{
			// An empty password is written as an empty fifth part, which Decode turns back into an
			// empty string.
			return string.Format("{0};{1};{2};{3};{4};{5}", _SMTPHost, _SMTPPort, _SMTPSafe, _SMTPUser, this.Encode(_SMTPPass), _SMTPMail);
		}

		/// <summary>
		/// SMTP 主机
		/// </summary>
		public string SMTPHost
		{
			get { return _SMTPHost; }
			set { _SMTPHost = value; }
		}
		
		/// <summary>
		/// SMTP 端口
		/// </summary>
		public int SMTPPort
		{
			get { return _SMTPPort; }
			set { _SMTPPort = value; }
		}
		
		/// <summary>
		/// SSL 认证
		/// </summary>
		public bool SMTPSafe
        {
			get { return _SMTPSafe; }
			set { _SMTPSafe = value; }
		}
		
		/// <summary>
		/// SMTP 用户
		/// </summary>
		public string SMTPUser
        {
			get { return _SMTPUser; }
			set { _SMTPUser = value; }
		}

		/// <summary>
		/// SMTP 密码
		/// </summary>
		public string SMTPPass
		{
			get { return _SMTPPass; }
			set { _SMTPPass = value; }
		}

		/// <summary>
		/// SMTP 邮箱
		/// </summary>
		public string SMTPMail
		{
			get { return _SMTPMail; }
			set { _SMTPMail = value; }
		}

		/// <summary>
		/// SMTP 发件人
		/// </summary>
		public string SMTPFrom
		{
			get { return _SMTPFrom; }
			set { _SMTPFrom = value; }
		}
		 
		
		#region 加密/解密
		/// <summary>
		/// 加密函数
		/// </summary>
		/// <param name="strVal"></param>
		/// <returns></returns>
		private string Encode(string strVal)
		{
			string retVal = string.Empty;

			if (!string.IsNullOrEmpty(strVal))
			{
				using (System.Security.Cryptography.DESCryptoServiceProvider des = new System.Security.Cryptography.DESCryptoServiceProvider())
				{
					byte[] inByteArray = System.Text.Encoding.UTF8.GetBytes(strVal);
					// ASCII turns the eight characters into the eight-byte key DES requires.
					des.Key = System.Text.Encoding.ASCII.GetBytes(tStrK.Substring(11, 8));
					des.IV = tBteK;
					System.IO.MemoryStream ms = new System.IO.MemoryStream();
					using (System.Security.Cryptography.CryptoStream cs = new System.Security.Cryptography.CryptoStream(ms, des.CreateEncryptor(), System.Security.Cryptography.CryptoStreamMode.Write))
					{
						cs.Write(inByteArray, 0, inByteArray.Length);
						// Writes the final padded block into ms before its bytes are read below.
						cs.FlushFinalBlock();
						cs.Close();
					}

					// Base64 output never contains ';', so the encrypted password cannot break the
					// six-part split in GetStr.
					retVal = System.Convert.ToBase64String(ms.ToArray());
					ms.Close();
				}
			}

			return retVal;
		}

		/// <summary>
		/// 解密函数
		/// </summary>
		/// <param name="strVal"></param>
		/// <returns></returns>
		private string Decode(string strVal)
		{
			string retVal = string.Empty;

			if (!string.IsNullOrEmpty(strVal))
			{
				using (System.Security.Cryptography.DESCryptoServiceProvider des = new System.Security.Cryptography.DESCryptoServiceProvider())
				{
					// Reverses the Base64 step of Encode; the key and IV below must match the ones
					// used there.
					byte[] inByteArray = System.Convert.FromBase64String(strVal);
					des.Key = System.Text.Encoding.ASCII.GetBytes(tStrK.Substring(11, 8));
					des.IV = tBteK;
					System.IO.MemoryStream ms = new System.IO.MemoryStream();
					using (System.Security.Cryptography.CryptoStream cs = new System.Security.Cryptography.CryptoStream(ms, des.CreateDecryptor(), System.Security.Cryptography.CryptoStreamMode.Write))
					{
						cs.Write(inByteArray, 0, inByteArray.Length);
						cs.FlushFinalBlock();
						cs.Close();
					}

					// UTF-8 mirrors the encoding Encode applied before encrypting.
					retVal = System.Text.Encoding.UTF8.GetString(ms.ToArray());
					ms.Close();
				}
			}

			return retVal;
		}
		#endregion
	}
}
