using System.Runtime.Serialization;

namespace Sytemex.Converter.UI.Model
{
	/// <summary>
	/// A device or format as read from Devices\&lt;name&gt;.xml or Formats\&lt;name&gt;.xml. The
	/// data contract serializer reads the members in alphabetical order of their names. The folder
	/// and button image paths are not in the file; DeviceManager sets them after loading.
	/// </summary>
	[DataContract]
	public class DeviceInfo
	{
		[DataMember]
		public string DeviceName { get; set; }

		[DataMember]
		public string DeviceDescription { get; set; }

		[DataMember]
		public DeviceItemInfo[] Items { get; set; }

		[DataMember]
		public string BaseVideo { get; set; }

		[DataMember]
		public string BaseAudio { get; set; }

		[DataMember]
		public string BaseFileExt { get; set; }

		[DataMember]
		public string AudioExtension { get; set; }

		public string DeviceFolder { get; set; }
		public string PathButtonImage { get; set; }
		public string PathButtonImageNormal { get; set; }
		public string PathButtonImageOver { get; set; }
		public string PathButtonImagePressed { get; set; }
	}
}
