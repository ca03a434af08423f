// Tests of the device and format profiles that the UI ships, read as DeviceManager reads them.
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using Sytemex.Converter.UI.Model;
using Xunit;

namespace SytemexConverter.Tests
{
    public class DeviceDataTests
    {
        /// <summary>
        /// For Devices and Formats alike, the names in Devices.xml or Formats.xml must match the
        /// other .xml files in that folder, ignoring order. Each of those files must deserialize to
        /// a DeviceInfo whose DeviceName equals the file's name and whose description is not empty.
        /// </summary>
        [Fact]
        public void EveryListedProfileHasItsFileAndEveryFileReads()
        {
            foreach (string folderName in new[] { "Devices", "Formats" })
            {
                // The profiles are read from beside the test assembly, so they must be copied to
                // the build output.
                string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folderName);
                string[] names = (string[])Read(typeof(string[]), Path.Combine(folder, folderName + ".xml"));
                string[] files = Directory.GetFiles(folder, "*.xml").Select(Path.GetFileNameWithoutExtension).Where(x => x != folderName).ToArray();

                Assert.NotEmpty(names);
                Assert.Equal(names.OrderBy(x => x), files.OrderBy(x => x));
                foreach (string name in names)
                {
                    var info = (DeviceInfo)Read(typeof(DeviceInfo), Path.Combine(folder, name + ".xml"));
                    Assert.Equal(name, info.DeviceName);
                    Assert.False(string.IsNullOrEmpty(info.DeviceDescription), name);
                    // A format's items take its base extension; a device's items carry their own.
                    if (folderName == "Formats")
                        Assert.StartsWith(".", info.BaseFileExt);
                    else
                        Assert.All(info.Items, item => Assert.StartsWith(".", item.GetSetting("FileExtention").Value));
                }
            }
        }

        [Fact]
        public void ItemWithoutSettingsFindsNoSetting()
        {
            // A new DeviceItemInfo has no settings, and GetSetting then returns null rather than
            // throwing.
            Assert.Null(new DeviceItemInfo().GetSetting("FileExtention"));
        }

        private static object Read(Type type, string path)
        {
            using (XmlReader reader = XmlReader.Create(path))
                return new DataContractSerializer(type).ReadObject(reader);
        }
    }
}
