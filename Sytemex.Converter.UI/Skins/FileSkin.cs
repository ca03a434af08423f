using System;
using System.IO;
using System.Reflection;
using System.Windows;
using Sytemex.Converter.UI.Model;

namespace Sytemex.Converter.UI.Skins
{
	/// <summary>
	/// A skin kept as an assembly file in Config.SkinsFolder; its resources are the BAML resource
	/// dictionaries that the assembly holds.
	/// </summary>
	public class FileSkin : Skin
	{
		#region Constructors
		public FileSkin(string fileName)
			: base(Path.GetFileNameWithoutExtension(fileName))
		{
			_fileName = fileName;
		}
		#endregion Constructors

		#region Protected Methods
		/// <summary>
		/// Throws when the file is missing or is no assembly, or when a BAML resource is not a
		/// ResourceDictionary.
		/// </summary>
		protected override void LoadResources()
		{
			AssemblyName assemblyName = AssemblyName.GetAssemblyName(Path.Combine(Config.SkinsFolder, _fileName));
			foreach (Stream stream in SkinBamlResolver.GetSkinBamlStreams(assemblyName, null))
				AddResourcesToCollection(BamlHelper.LoadBaml<ResourceDictionary>(stream));
		}
		#endregion Protected Methods

		private readonly string _fileName;
	}
}
