/*
 * Plain holder of a share name and a path, written to XML as SharedName and Path elements under a
 * SearchPermissionFolderValue root.
 */
using System.IO;
using System.Xml.Serialization;

namespace TalsaRia
{
    [XmlRootAttribute("SearchPermissionFolderValue")]
    public class clsSearchPermissionFolderValue
    {
        [XmlElementAttribute("SharedName")]
        public string sSharedName = "";
        [XmlElementAttribute("Path")]
        public string sPath = "";
    }
}
