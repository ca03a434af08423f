/*
 * Models one selectable device as a bindable view model. It wraps a DeviceInfo, exposes its name,
 * description and base formats with fallbacks when no info is set, and holds the device's
 * convertible items. Those items come either from the info's own item entries or, when requested
 * at construction, from generated frame-size format items. The device tracks hover and pressed
 * state for its button and swaps among three lazily loaded images. On press it works with the
 * DeviceManager singleton and its assigned DeviceExpander, so that one device is current at a
 * time. Equality and hashing go by DeviceName.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using Sytemex.Converter.UI.Utils;
using System.Windows.Media.Imaging;
using Sytemex.Converter.UI.ViewModel;
using System.Windows;

namespace Sytemex.Converter.UI.Model
{
	// This currently resemble DeviceItem
	public class Device :  ViewModelBase
	{
		#region private fields

		/// <summary>
		/// Null after the parameterless constructor; the name, description and Base getters fall
		/// back to fixed text then, while DeviceFolder, AudioExtension and the button images read
		/// it directly and need it set.
		/// </summary>
		protected DeviceInfo _deviceInfo;
		private BitmapImage _buttonImageNormal;
		private BitmapImage _buttonImageOver;
		private BitmapImage _buttonImagePressed;
		/// <summary>
		/// Whichever of the three images is shown now; ButtonImage returns it and
		/// RefreshCurrentImage swaps it.
		/// </summary>
		private BitmapImage _buttonImageCurrent;

		private bool _isMouseOver;
		private bool _isPressed;
		/// <summary>
		/// Built once, either by SetItemsByFrameSize at construction or lazily by Items; once
		/// non-null, Items never rebuilds it.
		/// </summary>
		private List<DeviceItemBase> _lstItems;
		private int _index = 0;
		private DeviceExpander _expander;
		private DeviceItemBase _selectedDeviceItem = null;
		private int _selectedQuality;

		#endregion // private fields

		#region Constructors

		public Device(){} // for serialisation purposes

		public Device(DeviceInfo deviceInfo)
		{
			_deviceInfo = deviceInfo;
			// Every device built from a DeviceInfo starts at quality 3; the parameterless
			// constructor leaves it at 0.
			SelectedQuality = 3;
		}

		public Device(DeviceInfo deviceInfo, bool generateItemsByFrameSizeCollection)
			: this( deviceInfo)
		{
			// Generating here fills _lstItems before any read of Items, so the info's own item
			// entries are then ignored.
			if( generateItemsByFrameSizeCollection )
			{
				SetItemsByFrameSize();
			}
		}

		#endregion constructors

		#region device properties
		public string DeviceName
		{
			get
			{
				if( _deviceInfo == null )
				{
					return "Device Name not loaded";
				}
				return _deviceInfo.DeviceName;
			}
		}

		internal DeviceExpander Expander
		{
			get { return _expander;}
			set { _expander = value;}
		}

		public string DeviceDescription
		{
			get
			{
				if( _deviceInfo == null )
				{
					return "Device Description not loaded";
				}
				return _deviceInfo.DeviceDescription;
			}
		}
		// This is the only logical property. Returns the items for a device.
		public ReadOnlyCollection<DeviceItemBase> Items
		{
			get
			{
				// Only the first read builds the list; with no info or no item entries it stays
				// empty rather than null. Each call wraps the same list in a new read-only view.
				if(_lstItems == null)
				{
					_lstItems = new List<DeviceItemBase>();
					if( _deviceInfo != null )
					{
						if( _deviceInfo.Items != null )
						{
							foreach( DeviceItemInfo itemInfo in _deviceInfo.Items)
							{
								_lstItems.Add( new DeviceItemNormal( itemInfo, this) );
							}
						}
					}
				}
				return new ReadOnlyCollection<DeviceItemBase>( _lstItems );
			}
		}

		// Based on the device, the svailable frame sizes are added.
		private void SetItemsByFrameSize()
		{
			_lstItems = new List<DeviceItemBase>();
			// A name containing YOUTUBE in any case yields a single format item at the hd1080
			// size, named after the device, with no Custom or Original entries.
			if( DeviceName.ToUpperInvariant().IndexOf("YOUTUBE", StringComparison.OrdinalIgnoreCase) >= 0 )
			{
				DeviceItemInfo itemInfo = DeviceItemInfo.GetDeviceItemInfoByFrameSize( FrameSizes.GetFrameSize( "hd1080" ) );
				itemInfo.DeviceItemName = DeviceName;
				itemInfo.AddSetting( new DeviceSetting("Video", BaseVideo));
				itemInfo.AddSetting( new DeviceSetting("Audio", BaseAudio));
				itemInfo.AddSetting( new DeviceSetting("FileExtention", BaseFileExt));
				_lstItems.Add( new DeviceItemFormat( itemInfo, this ) );
			}
			else
			{
				IList<FrameSize> lstFrameSizes;
				// Only a name equal to 3GP, ignoring case, takes the 3GP size list; every other
				// name takes the base-format list.
				if( DeviceName.ToUpperInvariant() == "3GP")
				{
					lstFrameSizes = FrameSizes.FrameSizes3GP;
				}
				else
				{
					lstFrameSizes = FrameSizes.FrameSizesForBaseFormat;
				}
				foreach( FrameSize fs in lstFrameSizes)
				{
					CreateFormatDeviceItemByFrameSize( fs );
				}
				// Runs after the sized items are added, so its inserts at index 0 put the two user
				// entries ahead of them.
				CreateUserFormatDeviceItem();
			}
		}

		// Creates user specified frame size items (Custom, Original size, etc)
		private void CreateUserFormatDeviceItem()
		{
			DeviceItemInfo customFrameItemInfo = new DeviceItemInfo();
			customFrameItemInfo.DeviceItemName = Properties.Resources.FormatSettingsCustomFrame;
			// Both user entries carry only a Custom setting, with no Size, SizeWidth or SizeHeight
			// settings.
			customFrameItemInfo.AddSetting( new DeviceSetting("Custom", "Custom"));
			_lstItems.Insert( 0, new DeviceItemFormat( customFrameItemInfo, this ));
			DeviceItemInfo originalFrameItemInfo = new DeviceItemInfo();
			originalFrameItemInfo.DeviceItemName = Properties.Resources.FormatSettingsOriginalFrame;
			originalFrameItemInfo.AddSetting( new DeviceSetting("Custom", "Custom"));
			// Original is inserted at 0 after Custom, so with sizes A and B the list reads
			// Original, Custom, A, B, and Original becomes the default SelectedDeviceItem.
			_lstItems.Insert( 0, new DeviceItemFormat( originalFrameItemInfo, this ));
		}

		// Create a normal Frame size item based on the pixel size
		private void CreateFormatDeviceItemByFrameSize( FrameSize frameSize)
		{
			DeviceItemInfo itemInfo = DeviceItemInfo.GetDeviceItemInfoByFrameSize( frameSize );
			// The item is named by the frame size's text, the same text
			// GetDeviceItemInfoByFrameSize stored as its Size setting.
			itemInfo.DeviceItemName = frameSize.ToString() ;
			itemInfo.AddSetting( new DeviceSetting("Video", BaseVideo));
			itemInfo.AddSetting( new DeviceSetting("Audio", BaseAudio));
			itemInfo.AddSetting( new DeviceSetting("FileExtention", BaseFileExt));
			_lstItems.Add( new DeviceItemFormat( itemInfo, this ));
		}

		#endregion // device properties

		#region public properties

		/// <summary>
		/// Index of item in the panel
		/// </summary>
		internal int Index
		{
			get
			{
				return _index;
			}
			set
			{
				_index = value;
			}
		}

		public virtual Thickness MarginDevice
		{
			get
			{
				// Only the device at Index 6 drops the 10-unit right margin; every index keeps the
				// 4-unit bottom margin.
				if( Index == 6 )
				{
					return new Thickness( 0, 0, 0, 4 );
				}
				return new Thickness( 0, 0, 10, 4);
			}
		}

		/// <summary>
		/// Image of the mod
		/// </summary>
		public virtual BitmapImage ButtonImage
		{
			get
			{
				// All three images are loaded together on first read, and the current image starts
				// as the normal one until a state change swaps it.
				if( _buttonImageNormal == null )
				{
					SetButtonImage();
				}
				if( _buttonImageCurrent == null )
				{
					_buttonImageCurrent = _buttonImageNormal;
				}
				return _buttonImageCurrent;
			}
		}

		public bool IsMouseOver
		{
			get
			{
				return _isMouseOver;
			}
			set
			{
				if( _isMouseOver == value )
				{
					return;
				}
				_isMouseOver = value;
				RefreshCurrentImage();
			}
		}

		private void RefreshCurrentImage()
		{
			RefreshCurrentImage( false );
		}

		private void RefreshCurrentImage( bool isPress)
		{
			// Picks by priority: on a press change with the button pressed, the pressed image;
			// otherwise hover wins over pressed, and normal is the fallback. For example, a
			// hovered pressed button shows the over image after a mouse change but the pressed
			// image right after the press.
			BitmapImage itemImage = _buttonImageNormal;
			if( isPress && _isPressed)
			{
				itemImage = _buttonImagePressed;
			}
			else if( _isMouseOver )
			{
				itemImage = _buttonImageOver;
			}
			else if( _isPressed )
			{
				itemImage = _buttonImagePressed;
			}
			// ButtonImage is raised only when the chosen image differs, so repeated state sets
			// cause no extra notification.
			if( _buttonImageCurrent == itemImage )
			{
				return;
			}
			_buttonImageCurrent = itemImage;
			OnPropertyChanged( "ButtonImage" );
		}

		public bool IsPressedButton
		{
			get
			{
				return _isPressed;
			}
			set
			{
				if( _isPressed == value )
				{
					return;
				}
				_isPressed = value;
				// Expander must be assigned before this setter changes the value, as both the
				// pressed and released paths dereference it. On press, DeviceManager deactivates
				// the other devices before this one becomes the expander's current device.
				if( _isPressed )
				{
					DeviceManager.Instance.DeactiveAllDeviceButOne( this );
					Expander.CurrentDevice = this;
				}
				Expander.RefreshIsExpanded();
				RefreshCurrentImage( true );
				OnPropertyChanged( "IsPressedButton" );
				// Runs last, after this device's state, image and notification are already
				// updated.
				DeviceManager.Instance.RefreshIsSelectedDeviceItem();
			}
		}

		private void SetButtonImage()
		{
			// Each image is cropped to a 66 by 65 source rectangle; a configured path is parsed as
			// an absolute URI, and a null or empty path falls back to a relative bundled image.
			if( ! string.IsNullOrEmpty( _deviceInfo.PathButtonImageNormal ) )
			{
				_buttonImageNormal = new BitmapImage();
				_buttonImageNormal.BeginInit(); 
				_buttonImageNormal.SourceRect = new Int32Rect(0, 0, 66, 65);
				_buttonImageNormal.UriSource = new Uri(_deviceInfo.PathButtonImageNormal, UriKind.Absolute);
				_buttonImageNormal.EndInit();
			}
			else
			{
				// default for Apple
				_buttonImageNormal = new BitmapImage();
				_buttonImageNormal.BeginInit();
				_buttonImageNormal.SourceRect = new Int32Rect(0, 0, 66, 65);
				_buttonImageNormal.UriSource = new Uri("../Resources/Images/button_apple_n.png", UriKind.Relative);
				_buttonImageNormal.EndInit();
			}

			if( ! string.IsNullOrEmpty( _deviceInfo.PathButtonImageOver ) )
			{
				_buttonImageOver = new BitmapImage();
				_buttonImageOver.BeginInit();
				_buttonImageOver.SourceRect = new Int32Rect(0, 0, 66, 65);
				_buttonImageOver.UriSource = new Uri(_deviceInfo.PathButtonImageOver, UriKind.Absolute);
				_buttonImageOver.EndInit();
			}
			else
			{
				// default for Apple
				_buttonImageOver = new BitmapImage();
				_buttonImageOver.BeginInit();
				_buttonImageOver.SourceRect = new Int32Rect(0, 0, 66, 65);
				_buttonImageOver.UriSource = new Uri("../Resources/Images/button_apple_over.png", UriKind.RelativeOrAbsolute);
				_buttonImageOver.EndInit();
			}
			if( ! string.IsNullOrEmpty( _deviceInfo.PathButtonImagePressed ) )
			{
				_buttonImagePressed = new BitmapImage();
				_buttonImagePressed.BeginInit();
				_buttonImagePressed.SourceRect = new Int32Rect(0, 0, 66, 65);
				_buttonImagePressed.UriSource = new Uri(_deviceInfo.PathButtonImagePressed, UriKind.Absolute);
				_buttonImagePressed.EndInit();
			}
			else
			{
				// default for Apple
				_buttonImagePressed = new BitmapImage();
				_buttonImagePressed.BeginInit();
				_buttonImagePressed.SourceRect = new Int32Rect(0, 0, 66, 65);
				_buttonImagePressed.UriSource = new Uri("../Resources/Images/button_apple_press.png", UriKind.RelativeOrAbsolute);
				_buttonImagePressed.EndInit();
			}
		}

		/// <summary>
		/// The selected quality ( 1 - low, 2 - normal, 3 - high ) for converting to this device
		/// </summary>
		public int SelectedQuality
		{
			get { return _selectedQuality; }
			set	{ _selectedQuality = value;	}
		}

		public DeviceItemBase SelectedDeviceItem
		{
			get
			{
				// Defaults lazily to the first item, which with frame-size generation is the
				// Original entry; with no items it stays null.
				if( _selectedDeviceItem == null )
				{
					if(Items != null)
					{
						if(Items.Count > 0 )
						{
							_selectedDeviceItem = Items[0];
						}
					}
				}
				return _selectedDeviceItem;
			}
			set
			{
				// Null is ignored, so once an item is chosen the selection can be changed but not
				// cleared.
				if(value == null)
				{
					return;
				}
				_selectedDeviceItem = value;
			}
		}
		#endregion // public properties

		#region overrides

		public override bool  Equals(object obj)
		{
 			if( object.ReferenceEquals( this, obj) )
			{
				return true;
			}
			Device other = obj as Device;
			if( other == null )
			{
				return false;
			}
			// Devices are equal when their names match, and GetHashCode hashes the name too.
			return ( this.DeviceName == other.DeviceName );
		}
		public override int  GetHashCode()
		{
			return DeviceName == null ? 0 : DeviceName.GetHashCode();
		}

		public override string ToString()
		{
			return this.DeviceName;
		}

		#endregion // overrides

		#region public methods

		public string DeviceFolder
		{
			get
			{
				return _deviceInfo.DeviceFolder;
			}
		}
		
		/// <summary>
		/// The Base values feed the Video, Audio and FileExtention settings of each generated
		/// frame-size item; without info they fall back to MPEG4, .mpg and AAC.
		/// </summary>
		public string BaseVideo
		{
			get
			{
				if( _deviceInfo == null )
				{
					return "MPEG4";
				}
				return _deviceInfo.BaseVideo;
			}
		}

		public string BaseFileExt
		{
			get
			{
				if( _deviceInfo == null )
				{
					return ".mpg";
				}
				return _deviceInfo.BaseFileExt;
			}
		}
		public string BaseAudio
		{
			get
			{
				if( _deviceInfo == null )
				{
					return "AAC";
				}
				return _deviceInfo.BaseAudio;
			}
		}
		public string AudioExtension
		{
			get
			{
				return _deviceInfo.AudioExtension;
			}
		}
		#endregion // public methods
	}
}
