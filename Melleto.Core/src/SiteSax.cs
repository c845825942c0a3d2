/*
 * Loads an XML document from a stream and reads typed values from it by XPath. Each getter
 * converts the text of the first matching node through SiteFun, and a missing node is read as an
 * empty string.
 */
using System;
using System.IO;
using System.Xml;

namespace Melleto.Core
{
    public class SiteSax {
        private XmlDocument _Document;
        public SiteSax(Stream oStm) {
            _Document = new XmlDocument();
            // With no resolver, external entities and DTDs referenced by the input are not
            // fetched.
            _Document.XmlResolver = null;
            _Document.Load(oStm);
        }

        private string GetNodeValue(string sVal) {
            XmlNode oNode = _Document.SelectSingleNode(sVal);
            if (oNode != null)
                return oNode.InnerText;
            return string.Empty;
        }
        
        public int GetIntValue(string sVal) {
            return SiteFun.ParseInt(GetNodeValue(sVal));
        }

        public string GetStrValue(string sVal) {
            return SiteFun.ParseStr(GetNodeValue(sVal));
        }

        public bool GetBolValue(string sVal) {
            return SiteFun.ParseBol(GetNodeValue(sVal));
        }

        public DateTime GetDteValue(string sVal) {
            return SiteFun.ParseDte(GetNodeValue(sVal));
        }

        public Stream GetStmValue(string sVal) {
            // The node text must be valid Base64, or Convert throws FormatException.
            return new MemoryStream(Convert.FromBase64String(GetNodeValue(sVal)));
        }
    }
}
