using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using TaldaLia.Device;

namespace TaldaLia.Predefines
{
    /// <summary>
    /// The predefined limit sets of the function test, read from the predefines file. The file
    /// format is not given by the code; it is plain XML:
    /// &lt;Predefines Version="..."&gt;&lt;LimitSet Model="PrilanoS" HwVersion="12" SwVersion="3.40"&gt;
    /// &lt;CurrentValueMax&gt;120&lt;/CurrentValueMax&gt;...&lt;/LimitSet&gt;&lt;/Predefines&gt;,
    /// each child element naming a LimitSet property.
    /// </summary>
    class LimitSetList : List<LimitSet>
    {
        public string FileVersion { get; private set; } = "";

        /// <summary>
        /// A missing file gives an empty list, so no limits are found.
        /// </summary>
        public static LimitSetList Load(string path)
        {
            LimitSetList list = new LimitSetList();
            if (!File.Exists(path))
                return list;

            XmlDocument document = new XmlDocument();
            using (FileStream stream = File.OpenRead(path))
            {
                document.Load(stream);
            }
            list.FileVersion = document.DocumentElement.GetAttribute("Version");
            foreach (XmlElement element in document.DocumentElement.GetElementsByTagName("LimitSet"))
            {
                LimitSet limitSet = new LimitSet();
                limitSet.Model = (DeviceModel)Enum.Parse(typeof(DeviceModel), element.GetAttribute("Model"));
                limitSet.HwVersion = new BeaconHwVersion(int.Parse(element.GetAttribute("HwVersion"), CultureInfo.InvariantCulture));
                string[] swParts = element.GetAttribute("SwVersion").Split('.');
                limitSet.SwVersion = new SwVersion(int.Parse(swParts[0], CultureInfo.InvariantCulture), int.Parse(swParts[1], CultureInfo.InvariantCulture));
                foreach (XmlNode child in element.ChildNodes)
                {
                    if (child.NodeType != XmlNodeType.Element)
                        continue;
                    PropertyInfo property = typeof(LimitSet).GetProperty(child.Name);
                    property.SetValue(limitSet, Convert.ChangeType(child.InnerText, property.PropertyType, CultureInfo.InvariantCulture));
                }
                list.Add(limitSet);
            }
            return list;
        }

        /// <summary>
        /// The set of the model and hardware version with the highest software version not above
        /// the device's; null when there is none.
        /// </summary>
        public LimitSet Find(DeviceModel model, int hwIndex, int swMajor, int swMinor)
        {
            LimitSet found = null;
            foreach (LimitSet limitSet in this)
            {
                if (limitSet.Model != model || limitSet.HwVersion.HwIndex != hwIndex)
                    continue;
                if (!new SwVersion(swMajor, swMinor).Check(limitSet.SwVersion.Major, limitSet.SwVersion.Minor))
                    continue;
                if (found == null || limitSet.SwVersion.Check(found.SwVersion.Major, found.SwVersion.Minor))
                    found = limitSet;
            }
            return found;
        }
    }
}
