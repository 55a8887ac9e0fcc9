/*
 * Gets a child element by name, creating and appending an empty one when it is missing.
 */
using System.Xml.Linq;

namespace Helper
{
    public static class XmlHelper
    {
        public static XElement aRef(this XContainer owner, XName tag)
        {
            var result = owner.Element(tag);

            if (null == result)
                owner.Add(result = new XElement(tag));

            return result;
        }
    }
}
