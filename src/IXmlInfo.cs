/*
 * Declares loading an object's data from a LINQ to XML element node.
 */
using System.Xml.Linq;
using UnityEngine;

namespace TELRELOR
{
    public interface IXmlInfo
    {
        void Load(XElement node);
    }
}
