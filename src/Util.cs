/*
 * Writes one key/value pair into the appSettings section of the executable's .config file on disk.
 * It updates the value of an existing add element with that key or appends a new one, then saves
 * the file.
 */
using System.Xml;
using System.Windows.Forms;

namespace logisticUpdate
{
public class Util
{
    public static void SetValue(string key, string value)
    {
        XmlDocument doc = new XmlDocument();
        doc.Load(System.Windows.Forms.Application.ExecutablePath + ".config");
        XmlNode xNode;
        XmlElement xElem1;
        XmlElement xElem2;
        xNode = doc.SelectSingleNode("//appSettings");
        // The "//add" path searches the whole document from its root, not only the children of
        // xNode.
        xElem1 = (XmlElement)xNode.SelectSingleNode(string.Format("//add[@key='{0}']", key));
        if (xElem1 != null)
        { 
            xElem1.SetAttribute("value", value); 
        }
        else
        {
            xElem2 = doc.CreateElement("add");
            xElem2.SetAttribute("key", key); 
            xElem2.SetAttribute("value", value);
            xNode.AppendChild(xElem2);
        }
        doc.Save(System.Windows.Forms.Application.ExecutablePath + ".config");
    }
}
}
