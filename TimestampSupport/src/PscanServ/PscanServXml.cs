/*
 * Reads and writes single values in the PscanServ settings XML. Panel values sit in control
 * elements and row values in col elements, each found by its id attribute among the node's direct
 * children. Readers take an XPathNavigator and fall back to the given default when the element is
 * missing. Writers take an XmlNode and create the element when needed. The bool overloads write
 * True/False via bool.ToString and read with bool.TryParse.
 */
using System.Xml;
using System.Xml.XPath;

namespace TimestampSupport.PscanServ
{
    /// <summary>
    /// PscanServ設定ファイル（XML）の値の読み書き
    /// </summary>
    /// <remarks>
    /// パネルの値は &lt;control id="..." type="value"&gt;、行の値は &lt;col id="..."&gt; に格納される。
    /// 真偽値は True/False で書く。
    /// </remarks>
    internal static class PscanServXml
    {
        public static string GetControlValue(XPathNavigator panel, string id, string defaultValue)
        {
            return panel.SelectSingleNode($"./control[@id='{id}']")?.Value ?? defaultValue;
        }

        public static bool GetControlValue(XPathNavigator panel, string id, bool defaultValue)
        {
            // A missing element yields an empty string, which TryParse rejects, so the default
            // comes back; TryParse ignores case, so "true" reads as true, while a value such as
            // "1" gives the default.
            return bool.TryParse(GetControlValue(panel, id, string.Empty), out bool value) ? value : defaultValue;
        }

        public static string GetColValue(XPathNavigator row, string name, string defaultValue)
        {
            return row.SelectSingleNode($"./col[@id='{name}']")?.Value ?? defaultValue;
        }

        /// <summary>
        /// パネルの値を設定する（要素がなければ作成する）
        /// </summary>
        public static void SetControlValue(XmlNode panel, string id, string value)
        {
            var control = (XmlElement)panel.SelectSingleNode($"./control[@id='{id}']");
            if (control == null)
            {
                // Elements are created through OwnerDocument because a node cannot create elements
                // itself; type="value" matches the form of existing panel values.
                control = panel.OwnerDocument.CreateElement("control");
                control.SetAttribute("id", id);
                control.SetAttribute("type", "value");
                panel.AppendChild(control);
            }
            // InnerText replaces any existing children and escapes markup characters in the value.
            control.InnerText = value;
        }

        public static void SetControlValue(XmlNode panel, string id, bool value)
        {
            SetControlValue(panel, id, value.ToString());
        }

        /// <summary>
        /// 行の値を設定する（要素がなければ作成する）
        /// </summary>
        public static void SetColValue(XmlNode row, string name, string value)
        {
            var col = (XmlElement)row.SelectSingleNode($"./col[@id='{name}']");
            if (col == null)
            {
                // Unlike controls, new col elements get only the id attribute.
                col = row.OwnerDocument.CreateElement("col");
                col.SetAttribute("id", name);
                row.AppendChild(col);
            }
            col.InnerText = value;
        }

        public static void SetColValue(XmlNode row, string name, bool value)
        {
            SetColValue(row, name, value.ToString());
        }
    }
}
