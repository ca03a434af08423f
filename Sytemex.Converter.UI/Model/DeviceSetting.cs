/*
 * A name and value pair of strings that DataContractSerializer can read and write.
 */
using System.Runtime.Serialization;

namespace Sytemex.Converter.UI.Model
{
	[DataContract]
	public class DeviceSetting
	{
		public DeviceSetting()
		{ }

		public DeviceSetting(string name, string value)
		{
			Name = name;
			Value = value;
		}

		[DataMember]
		public string Name
		{
			get;
			set;
		}

		[DataMember]
		public string Value
		{
			get;
			set;
		}
	}
}
