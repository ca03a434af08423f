/*
 * Keeps one shared manager that loads the device and format lists from XML files beside the
 * application and tracks which device item is selected. Each list comes from a name list in
 * <folder>\<folder>.xml; each name is deserialized from <folder>\<name>.xml into a DeviceInfo, its
 * subfolder is probed for button images, and the result is wrapped in a Device or DeviceExt. The
 * lists are cached, and pressed-button state lives on the cached Device objects, so the
 * pressed-button methods see only lists already loaded.
 */
using Sytemex.Converter.UI.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Globalization;
using System.Runtime.Serialization;
using Sytemex.Converter.UI.ViewModel;

namespace Sytemex.Converter.UI.Model
{
	/// <summary>
	/// creates list of device from xml file
	/// </summary>
	public class DeviceManager : ViewModelBase
	{
		#region Public proeprties

		private DeviceItemBase _selectedDeviceItem = null;
		private bool _isSelectDeviceYouTube = false;

		/// <summary>
		/// Created on first access and reused afterwards; the private constructor keeps other code
		/// from making a second instance.
		/// </summary>
		public static DeviceManager Instance
		{
			get { if (_manager == null) _manager = new DeviceManager(); return _manager; }
		}

		#region SelectedDeviceItem

		public DeviceItemBase SelectedDeviceItem
		{
			get { return _selectedDeviceItem; }
			set
			{
				if (_selectedDeviceItem == value)
					return;

				_selectedDeviceItem = value;
				bool isYoutube = false;
				// The match is case-insensitive and anywhere in the name, so "My YouTube HD" sets
				// the flag; a null item clears it.
				if (_selectedDeviceItem != null && _selectedDeviceItem.Name.ToUpperInvariant().IndexOf("YOUTUBE", StringComparison.OrdinalIgnoreCase) > -1)
					isYoutube = true;

				IsSelectedDeviceYoutube = isYoutube;

				if (value != null)
					Logger.Instance.WriteInfo("SelectedDeviceItem {0}", value.ToString());

				OnPropertyChanged("SelectedDeviceItem");
				// Raised here because IsSelectedDeviceItem has no setter of its own and is
				// computed from _selectedDeviceItem.
				OnPropertyChanged("IsSelectedDeviceItem");
			}
		}

		public bool IsSelectedDeviceYoutube
		{
			get { return _isSelectDeviceYouTube; }
			set
			{
				if (_isSelectDeviceYouTube == value)
					return;
				_isSelectDeviceYouTube = value;
				OnPropertyChanged("IsSelectedDeviceYoutube");
			}
		}

		public bool IsSelectedDeviceItem
		{
			get { return _selectedDeviceItem != null; }
		}

		#endregion SelectedDeviceItem

		#endregion Public proeprties

		#region Private Fields

		private static DeviceManager _manager;
		private List<Device> _lstDevices;
		private List<Device> _lstFormats;

		private DeviceManager()
		{ }

		#endregion Private Fields

		#region Private static Methods

		/// <summary>
		/// Clears the pressed state of each device in lst other than the given one; a null list,
		/// one not yet loaded, is skipped.
		/// </summary>
		private static void DeactiveAllDeviceButOne(Device device, List<Device> lst)
		{
			if (lst == null)
				return;
			foreach (Device dev in lst)
				if (dev.IsPressedButton && !(dev == device))
					dev.IsPressedButton = false;
		}

		/// <summary>
		/// Adds the pressed devices in lstDevices to countPressedButton, passed by ref so it
		/// accumulates across calls: one pressed device and one pressed format give 2.
		/// </summary>
		private static bool ContainsPressedButton(ref int countPressedButton, List<Device> lstDevices)
		{
			if (lstDevices == null)
				return false;
			bool hasPressedButton = false;
			foreach (Device dev in lstDevices)
				if (dev.IsPressedButton)
				{
					hasPressedButton = true;
					countPressedButton = countPressedButton + 1;
				}
			return hasPressedButton;
		}

		#endregion Private static Methods

		#region Public Methods

		public Device[] GetAllDevices()
		{
			try
			{
				if (_lstDevices != null)
					return _lstDevices.ToArray();

				string strDevices = "Devices";
				string[] deviceNames = LoadDeviceNames(strDevices);
				// A missing or unreadable Devices.xml yields null, cached as an empty list so
				// later calls do not retry; if building throws instead, nothing is cached and the
				// next call tries again.
				if (deviceNames == null)
					_lstDevices = new List<Device>();
				else
					_lstDevices = GetDevices(deviceNames, strDevices, false);

				return _lstDevices.ToArray();
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteError("DeviceManager.GetAllDevices", "Error forming devices collection", ex);
				return new Device[] { };
			}
		}

		public Device[] GetAllFormats()
		{
			try
			{
				// Same caching as GetAllDevices, but read from the Formats folder and with
				// isFormats set, which passes true as the extra constructor argument.
				if (_lstFormats != null)
					return _lstFormats.ToArray();

				string strFormats = "Formats";
				string[] deviceNames = LoadDeviceNames(strFormats);

				if (deviceNames == null)
					_lstFormats = new List<Device>();
				else
					_lstFormats = GetDevices(deviceNames, strFormats, true);

				return _lstFormats.ToArray();
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteError("DeviceManager.GetAllFormats", "Error forming formats collection", ex);
				return new Device[] { };
			}
		}

		/// <summary>
		/// Runs over both lists so that at most one button stays pressed among devices and formats
		/// together.
		/// </summary>
		public void DeactiveAllDeviceButOne(Device device)
		{
			DeactiveAllDeviceButOne(device, _lstDevices);
			DeactiveAllDeviceButOne(device, _lstFormats);
		}
		#endregion Public Methods

		#region Private Methods


		#region for xml files
		private static DeviceInfo LoadDeviceInfo(string deviceName, string folderName)
		{
			// An empty name throws; the exception leaves GetDevices and is caught in GetAllDevices
			// or GetAllFormats, which then return an empty array.
			if (String.IsNullOrEmpty(deviceName))
				throw new ArgumentNullException("deviceName", "Argument deviceName not nullable");

			// For name X in the Devices folder this is BaseDirectory followed by Devices\X.xml.
			string path = AppDomain.CurrentDomain.BaseDirectory + folderName + "\\" + deviceName + ".xml";

			DeviceInfo devInfo = null;
			var xmlFormatter = new DataContractSerializer(typeof(DeviceInfo));
			// A missing file is only a warning and a parse failure is logged; both return null,
			// and GetDevices then skips that name.
			if (File.Exists(path) == false)
			{
				Logger.Instance.WriteWarning("LoadDeviceInfo", "Couldn't file file " + deviceName + ".xml Full name: " + path);
				return null;
			}

			XmlReader reader = null;
			try
			{
				reader = XmlReader.Create(path);
				devInfo = (DeviceInfo)xmlFormatter.ReadObject(reader);
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteError("DeviceManager.LoadDeviceInfo", "Error loading device data from '" + path + "'", ex);
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}

			return devInfo;
		}

		private static void LoadDeviceInfoPathToImage(DeviceInfo deviceInfo, string folderName)
		{
			if (deviceInfo == null)
				return;
			try
			{
				// Each path below is stored only if it exists, so a device without a subfolder
				// named after DeviceName keeps DeviceFolder and image paths as deserialized;
				// PathButtonImage later decides between Device and DeviceExt.
				string path = AppDomain.CurrentDomain.BaseDirectory + folderName + "\\" + deviceInfo.DeviceName;
				if (Directory.Exists(path))
					deviceInfo.DeviceFolder = path;

				string pathIcon;
				pathIcon = AppDomain.CurrentDomain.BaseDirectory + folderName + "\\" + deviceInfo.DeviceName + "\\button_device_normal.png";
				if (File.Exists(pathIcon))
					deviceInfo.PathButtonImageNormal = pathIcon;


				pathIcon = AppDomain.CurrentDomain.BaseDirectory + folderName + "\\" + deviceInfo.DeviceName + "\\button_device_over.png";
				if (File.Exists(pathIcon))
					deviceInfo.PathButtonImageOver = pathIcon;

				pathIcon = AppDomain.CurrentDomain.BaseDirectory + folderName + "\\" + deviceInfo.DeviceName + "\\button_device_pressed.png";
				if (File.Exists(pathIcon))
					deviceInfo.PathButtonImagePressed = pathIcon;

				pathIcon = AppDomain.CurrentDomain.BaseDirectory + folderName + "\\" + deviceInfo.DeviceName + "\\button_device.png";
				if (File.Exists(pathIcon))
					deviceInfo.PathButtonImage = pathIcon;
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteError("DeviceManager.LoadDeviceInfoPathToImage()", "Error loading icons by paths", ex);
			}
		}

		private static string[] LoadDeviceNames(string folderName)
		{
			// The name list sits in a file named after its folder, e.g. Formats\Formats.xml, read
			// as a string array; a missing file returns null without logging.
			string path = AppDomain.CurrentDomain.BaseDirectory + folderName + "\\" + folderName + ".xml";
			string[] deviceNames = null;
			var xmlFormatter = new DataContractSerializer(typeof(string[]));

			if (File.Exists(path) == false)
				return null;

			XmlReader reader = null;
			try
			{
				reader = XmlReader.Create(path);

				deviceNames = (string[])xmlFormatter.ReadObject(reader);
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteError("DeviceManager.LoadDeviceNames",
										   "Error loading devices from '" + path + "'", ex);
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}

			return deviceNames;
		}

		#endregion for xml file

		#region device items images pathes
		/// <summary>sets path for images of device item (column count, column width)</summary>
		internal static void LoadDeviceItemImagePath(DeviceItemNormal deviceItem, DeviceItemInfo deviceItemInfo)
		{
			if (deviceItem == null)
				return;
			if (deviceItemInfo == null)
				return;

			try
			{
				// DeviceFolder comes from LoadDeviceInfoPathToImage or the device XML; if it is
				// null or the folder is absent, the method returns before building a path.
				string folderDevice = deviceItem.ParentDevice.DeviceFolder;
				if (!Directory.Exists(folderDevice))
					return;

				string strPathIcon = folderDevice + "\\" + deviceItemInfo.ImageName + ".png";

				if (File.Exists(strPathIcon))
					deviceItemInfo.PathItemImage = strPathIcon;
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteError("DeviceManager.LoadDeviseItemImagePath()", "Error loading icon paths", ex);
			}
		}
		#endregion device items images pathes

		#region Other private methods

		internal void RefreshIsSelectedDeviceItem()
		{
			// Counts pressed buttons across both lists; more than one is logged as an error but
			// left as it is.
			var countPressedButton = 0;

			bool hasPressedDevice = ContainsPressedButton(ref countPressedButton, _lstDevices);
			bool hasPressedFormat = ContainsPressedButton(ref countPressedButton, _lstFormats);

			if (countPressedButton > 1)
				Logger.Instance.WriteError("DeviceManager", "countPressedButton = " + countPressedButton.ToString(CultureInfo.InvariantCulture));

			if (!hasPressedDevice && !hasPressedFormat)
			{
				// Sets the field directly rather than through SelectedDeviceItem, so only
				// IsSelectedDeviceItem is notified and IsSelectedDeviceYoutube keeps its last
				// value.
				_selectedDeviceItem = null;
				OnPropertyChanged("IsSelectedDeviceItem");
			}
		}

		/// <summary>
		/// Builds devices in name-list order, dropping names whose XML is missing or unreadable;
		/// image paths are probed before the type is chosen.
		/// </summary>
		private static List<Device> GetDevices(string[] deviceNames, string folderName, bool isFormats)
		{
			if (deviceNames == null)
				return null;
			var devices = new List<Device>();
			foreach (var deviceName in deviceNames)
			{
				var deviceInfo = LoadDeviceInfo(deviceName, folderName);
				if (deviceInfo != null)
				{
					LoadDeviceInfoPathToImage(deviceInfo, folderName);
					if (String.IsNullOrEmpty(deviceInfo.PathButtonImage))
						devices.Add(isFormats ? new Device(deviceInfo, true) : new Device(deviceInfo));
					else
						devices.Add(isFormats ? new DeviceExt(deviceInfo, true) : new DeviceExt(deviceInfo));
				}
			}

			return devices;
		}

		#endregion Other private methods

		#endregion Private Methods
	}
}
