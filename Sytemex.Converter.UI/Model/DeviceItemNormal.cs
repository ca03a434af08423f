/*
 * Turns one DeviceItemInfo into a concrete device item. On construction, and again on Initialize,
 * it reads the named settings and copies name, size, dimensions, formats, file extension and
 * bitrates into the DeviceItemBase properties, with fixed values for codecs, frame rate, sample
 * rate and channels. Missing or unparseable settings become 0, fallback text or the .ipod
 * extension instead of errors. Low, normal and high bitrates are read lazily and cached, and the
 * selected quality picks one. The button image comes from the item's image path when that file
 * exists, or from a bundled icon.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Sytemex.Converter.UI.Utils;
using Sytemex.Converter.UI.ViewModel;
using System.Globalization;

namespace Sytemex.Converter.UI.Model
{
	public class DeviceItemNormal : DeviceItemBase
	{
		#region fields
		/// <summary>
		/// Used when the item has no FileExtention setting or its value is empty.
		/// </summary>
		internal static readonly string FileExtDefault = ".ipod";
		/// <summary>
		/// Null means not yet read; each bitrate getter fills its field once and returns the cached
		/// value afterwards, even if settings change later.
		/// </summary>
		private int? _itemAudioBitrateHigh;
		private int? _itemAudioBitrateNormal;
		private int? _itemAudioBitrateLow;
		private int? _itemVideoBitrateHigh;
		private int? _itemVideoBitrateNormal;
		private int? _itemVideoBitrateLow;

		#endregion // fields

		#region Constructors

		public DeviceItemNormal()
		{
		}

		public DeviceItemNormal( DeviceItemInfo deviceItemInfo, Device parentDevice )
		{
			_deviceItemInfo = deviceItemInfo;
			_parentDevice = parentDevice;
			DeviceManager.LoadDeviceItemImagePath( this, deviceItemInfo );
			InitializeDeviceItemNormal();
		}

		#endregion // Constructors

		#region private methods

		private string GetName()
		{
			if( _deviceItemInfo == null )
			{
				return "Item name N/A";
			}
			return _deviceItemInfo.DeviceItemName;
		}

		private string GetSize()
		{
			return GetSettingItemOrNA("Size");
		}

		private int GetHeight()
		{
			// A missing, empty or non-numeric SizeHeight yields 0, as it does for the Custom and
			// Original items, which carry no size settings.
			string frameStr = GetSettingItem("SizeHeight");
			if( string.IsNullOrEmpty( frameStr ) )
			{
				return 0;
			}
			else
			{
				int size;
				if( int.TryParse( frameStr, out size ) )
				{
					return size;
				}
				return 0;
			}
		}

		private int GetWidth()
		{
			string frameStr = GetSettingItem("SizeWidth");
			if( string.IsNullOrEmpty( frameStr ) )
			{
				return 0;
			}
			else
			{
				int size;
				if( int.TryParse( frameStr, out size ) )
				{
					return size;
				}
				return 0;
			}
		}

		private string GetVideoFormat()
		{
			return GetSettingItemOrNA("Video");
		}

		private string GetFileExtension()
		{
			string extension = GetSettingItem("FileExtention");
			if( string.IsNullOrEmpty( extension ) )
			{
				return FileExtDefault;
			}
			return extension;
		}

		private string GetAudioFormat()
		{
			return GetSettingItemOrNA("Audio");
		}

		private int GetAudioBitrate()
		{
			// 1 selects low, 2 normal, and any other value, including 3 or 0, selects high.
			if( SelectedQuality == 1 )
			{
				return AudioBitrateLow;
			}
			else if( SelectedQuality == 2 )
			{
				return AudioBitrateNormal;
			}
			return AudioBitrateHigh;
		}

		private int GetVideoBitrate()
		{
			if( SelectedQuality == 1 )
			{
				return VideoBitrateLow;
			}
			else if( SelectedQuality == 2 )
			{
				return VideoBitrateNormal;
			}
			return VideoBitrateHigh;
		}

		public int AudioBitrateHigh
		{
			get
			{
				if( _itemAudioBitrateHigh == null )
				{
					_itemAudioBitrateHigh = GetFromSettingBitrate("AudioBitratesHigh");
				}
				return _itemAudioBitrateHigh.Value;
			}
		}

		public int AudioBitrateNormal
		{
			get
			{
				if( _itemAudioBitrateNormal == null )
				{
					_itemAudioBitrateNormal = GetFromSettingBitrate("AudioBitratesNormal");
				}
				return _itemAudioBitrateNormal.Value;
			}
		}

		public int AudioBitrateLow
		{
			get
			{
				if( _itemAudioBitrateLow == null )
				{
					_itemAudioBitrateLow = GetFromSettingBitrate("AudioBitratesLow");
				}
				return _itemAudioBitrateLow.Value;
			}
		}

		public int VideoBitrateHigh
		{
			get
			{
				if( _itemVideoBitrateHigh == null )
				{
					_itemVideoBitrateHigh = GetFromSettingBitrate("VideoBitratesHigh");
				}
				return _itemVideoBitrateHigh.Value;
			}
		}

		public int VideoBitrateNormal
		{
			get
			{
				if( _itemVideoBitrateNormal == null )
				{
					_itemVideoBitrateNormal = GetFromSettingBitrate("VideoBitratesNormal");
				}
				return _itemVideoBitrateNormal.Value;
			}
		}

		public int VideoBitrateLow
		{
			get
			{
				if( _itemVideoBitrateLow == null )
				{
					_itemVideoBitrateLow = GetFromSettingBitrate("VideoBitratesLow");
				}
				return _itemVideoBitrateLow.Value;
			}
		}

		private int GetFromSettingBitrate( string settingName)
		{
			// Example: a value of 128000 returns 128000; a null info, missing setting or empty
			// value returns 0 quietly, while text such as abc or a number beyond int range throws
			// inside Convert.ToInt32 and is logged before 0 is returned.
			if( _deviceItemInfo == null )
			{
				return 0;
			}
			DeviceSetting setting = _deviceItemInfo.GetSetting( settingName );
			if( setting == null )
			{
				return 0;
			}
			try
			{
				string resultStr = setting.Value;
				if( String.IsNullOrEmpty( resultStr ) )
				{
					return 0;
				}
				return Convert.ToInt32( resultStr, CultureInfo.InvariantCulture );
			}
			catch( Exception ex)
			{
				// Name is already set here when called from InitializeDeviceItemNormal, since
				// bitrates are computed after it.
				Logger.Instance.WriteError( "DeviceItem.GetFromSettingBitrate()", string.Format( CultureInfo.InvariantCulture, "Error retrieving parameter '{0}' for device '{1}'", settingName, Name) , ex );
				return 0;
			}
		}
		#endregion //private methods

		#region DeviceItemBase implementation
		public override string ToString()
		{
			// A name Phone with size 640x480 gives Phone (640x480).
			return Name + " (" + Size + ")";
		}

		public override void Initialize()
		{
			InitializeDeviceItemNormal();
		}
		private void InitializeDeviceItemNormal()
		{
			// AudioBitrate and VideoBitrate capture SelectedQuality as it is now, so a later
			// quality change shows only after Initialize runs again.
			Name = GetName();
			Size = GetSize();
			Width = GetWidth();
			Height = GetHeight();
			VideoFormat = GetVideoFormat();
			AudioFormat = GetAudioFormat();
			FileExtension = GetFileExtension();
			AudioBitrate = GetAudioBitrate();
			VideoBitrate = GetVideoBitrate();
			// Codecs, frame rate, sample rate and channel count are fixed here rather than read
			// from settings.
			VideoCodec = string.Empty;
			AudioCodec = string.Empty;
			FrameRate = -1;
			HasSound = true;
			SampleRate = -1d;
			AudioChannels = -1;
		}
		public override void GetImage()
		{
			SetButtonImage();
		}
		#endregion

		// Set the image for the button Maker (Apple, Nokia, etc)
		private void SetButtonImage()
		{
			if( _deviceItemInfo == null )
			{
				// With no info the item gets an empty, uninitialised BitmapImage rather than null.
				_itemImage = new BitmapImage();
				return;
			}
			Uri uri = null;
			if( ! string.IsNullOrEmpty( _deviceItemInfo.PathItemImage ) )
			{
				// The path is used only when the file exists on disk; otherwise, or with no path,
				// the relative bundled icon is loaded.
				if( File.Exists(_deviceItemInfo.PathItemImage) )
				{
					uri = new Uri( _deviceItemInfo.PathItemImage, UriKind.Absolute );
				}
			}
			if( uri == null )
			{
				// default for Apple
				uri = new Uri("../Resources/Images/ico_iphone4.png", UriKind.Relative);
			}
			_itemImage = new BitmapImage();
			_itemImage.BeginInit();
			_itemImage.UriSource = uri;
			_itemImage.EndInit();
		}
	}
}
