namespace Melleto.Core.HtmParse
{
    #region Enumerations

    /// <summary>
    /// Element flags to define element behavior.
    /// </summary>
    internal enum HtmlElementFlag
    {
        /// <summary>
        /// defines CDATA elements.
        /// </summary>
        CData = 1,

        /// <summary>
        /// defines EMPTY elements.
        /// </summary>
        Empty = 2,

        /// <summary>
        /// defines CLOSED elements, elements that need an opening tag.
        /// </summary>
        Closed = 4,

        /// <summary>
        /// defines elements that can be overlapped, means, elements that
        /// can contain another element of the same kind.
        /// </summary>
        CanOverlap = 8
    }

    internal enum HtmlNodeType
    {
        /// <summary>
        /// Node is a Document.
        /// </summary>
        Document,

        /// <summary>
        /// Node is an Element.
        /// </summary>
        Element,

        /// <summary>
        /// Node is a Comment.
        /// </summary>
        Comment,

        /// <summary>
        /// Node is a text.
        /// </summary>
        Text
    }

    /// <summary>
    /// Enumeration of parsing error codes.
    /// </summary>
    internal enum HtmlParseErrorCode
    {
        /// <summary>
        /// Codes a parser uses to report problems found in the markup.
        /// </summary>
        TagNotClosed,
        TagNotOpened,
        CharsetMismatch,
        EndTagNotRequired,
        EndTagInvalidHere
    }

    /// <summary>
    /// Kinds of fragment in a mixed document: embedded code or plain text.
    /// </summary>
    internal enum MixedCodeDocumentFragmentType
    {
        Code,
        Text
    }

    #endregion
}
