/*
 * Holds one HTML parse error: its code, the line, the position within that line, the offset in the
 * input stream, the source text involved and a reason. All values are fixed by the constructor and
 * exposed through read-only properties.
 */
namespace Melleto.Core.HtmParse
{
	internal class HtmlParseError
	{
		HtmlParseErrorCode _code;
		int _line;
		int _linePosition;
		int _streamPosition;
		string _sourceText;
		string _reason;

		internal HtmlParseError(HtmlParseErrorCode code, int line, int linePosition, int streamPosition, string sourceText, string reason)
		{
			this._code = code;
			this._line = line;
			this._linePosition = linePosition;
			this._streamPosition = streamPosition;
			this._sourceText = sourceText;
			this._reason = reason;
		}

		public HtmlParseErrorCode Code { get { return _code;}}
		public int Line{ get { return _line;}}
		public int LinePosition { get { return _linePosition; } }
		public int StreamPosition { get { return _streamPosition; } }
		public string SourceText { get { return _sourceText; } }
		public string Reason { get { return _reason; } }
	}
}
