/*
 * Turns an XML response into common result fields, taken from child elements of the root: "r" as
 * Type, plus version, error code and error message. Text input is parsed into an XDocument and its
 * root is handed to the element overload. Subclasses override ParseOthers to read their own fields
 * after the common ones.
 */
using System;
using System.Xml.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

namespace TELRELOR
{
    public class XMLResult
    {
        protected XMLResult() {}

        public XMLResult(string ctext)
        {
            Parse(ctext);
        }

        /// <summary>
        /// Built this way, IsXMLValid stays false, because only the string overload of Parse sets
        /// it.
        /// </summary>
        public XMLResult(XElement xmlRoot)
        {
            Parse(xmlRoot);
        }

        public string Type { get; private set; }

        public bool IsXMLValid { get; private set; }

        public ObscuredString Version { get; private set; }

        public int Error { get; private set; }

        public string ErrorMessage { get; private set; }

        private void ParseCommon(XElement xel)
        {
            Type = xel.ChildStringValue("r");
            Version = xel.ChildStringValue("version");
            Error = xel.ChildIntValue("error");
            ErrorMessage = xel.ChildStringValue("errorMessage");
        }

        protected void Parse(string xtxt)
        {
            // Cleared first, so empty text or an exception during parsing leaves the result
            // invalid.
            IsXMLValid = false;
            try
            {
                if (string.IsNullOrEmpty(xtxt)) {
                    return;
                }
                var xdoc = XDocument.Parse(xtxt);
                var xel = xdoc.Root;
                Parse(xel);
                xdoc = null;
                xel  = null;                
                IsXMLValid = true;
            }
            catch (Exception)
            {
            }
        }
                        
        protected void Parse(XElement xmlRoot)
        {
            ParseCommon(xmlRoot);
            if(!ParseOthers(xmlRoot)) {
                return;
            }                
        }

        /// <summary>
        /// Runs after ParseCommon, so an override can already read Type, Version and Error.
        /// </summary>
        protected virtual bool ParseOthers(XElement xel)
        {
            return true;
        }
    }

}
