/*
 * Holds one device item's serialisable description: a name, an image name and an ordered array of
 * named settings, read back through case-insensitive lookup. It also builds items for a given
 * frame size by storing the size text, width and height as settings.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using Sytemex.Converter.UI.Utils;
using System.Collections.ObjectModel;
using System.Xml.XPath;
using System.Globalization;

namespace Sytemex.Converter.UI.Model
{
	[DataContract(Name="DeviceItem")]
	public class DeviceItemInfo
	{
		/// <summary>
		/// Private field serialised under the name Settings; it stays null until a setting is added
		/// or read in.
		/// </summary>
		[DataMember(Name = "Settings")]
		DeviceSetting[] _settings;

		[DataMember(Name = "ItemName")]
		public string DeviceItemName { get; set; }

		[DataMember(Name = "ImageName")]
		public string ImageName { get; set; }

		/// <summary>
		/// A list of settings required for this device item
		/// </summary>
		public ReadOnlyCollection<DeviceSetting> Settings
		{
			// Empty while no setting has been added or read.
			get
			{
				return new ReadOnlyCollection<DeviceSetting>( _settings ?? new DeviceSetting[0] );
			}
		}

		public void AddSetting( DeviceSetting setting )
		{
			// Copies the array into a list, appends and rebuilds the array, so each add costs time
			// in proportion to the settings already held; duplicate names are kept.
			List<DeviceSetting> lstSettings = new List<DeviceSetting>();
			if( _settings != null)
			{
				lstSettings.AddRange( _settings );
			}
			lstSettings.Add( setting );
			_settings = lstSettings.ToArray();
		}

		public DeviceSetting GetSetting( string settingName)
		{
			if( string.IsNullOrEmpty( settingName ) )
			{
				return null;
			}
			// The match ignores case, so Size and SIZE find the same setting; with duplicate names
			// the first added wins.
			string compareName = settingName.ToUpperInvariant();
			foreach( DeviceSetting setting in Settings )
			{
				if(setting.Name.ToUpperInvariant() == compareName)
				{
					return setting;
				}
			}
			return null;
		}
		/// <summary>
		/// Has no DataMember attribute, so data-contract serialisation leaves it out.
		/// </summary>
		public string PathItemImage{ get; set; }

		/// <summary>
		/// Create a format item based on the specified frame size
		/// </summary>		
		/// <param name="frameSize">The frame size</param>
		internal static DeviceItemInfo GetDeviceItemInfoByFrameSize( FrameSize frameSize )
		{
			DeviceItemInfo itemInfo = new DeviceItemInfo();
			itemInfo.AddSetting( new DeviceSetting("Size", frameSize.ToString()));
			// Width and height are written with the invariant culture, as plain digits.
			itemInfo.AddSetting( new DeviceSetting("SizeWidth", frameSize.Width.ToString(CultureInfo.InvariantCulture)));
			itemInfo.AddSetting( new DeviceSetting("SizeHeight", frameSize.Height.ToString(CultureInfo.InvariantCulture)));
			return itemInfo;
		}
	}
}
