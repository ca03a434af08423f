/*
 * Base for skins that put ResourceDictionary objects into the application's merged dictionaries. A
 * subclass implements LoadResources by calling AddResourcesToCollection; Load merges what was
 * added, and Unload removes and clears it. The dictionary list is static and shared by every skin,
 * so another skin's Load does nothing until the loaded one is unloaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace Sytemex.Converter.UI.Skins
{
	public abstract class Skin
	{
		#region Constructors
		/// <summary>
		/// Used only by NullSkin, which is therefore named "Noname".
		/// </summary>
		private Skin() { _name = "Noname"; }
		protected Skin(string name) { _name = name; }
		#endregion Constructors

		#region Public Properties

		public static Skin Null
		{
			get { return _null; }
		}

		public string Name
		{
			get { return _name; }
		}
		#endregion Public Properties

		#region Protected Properties
		protected static ReadOnlyCollection<ResourceDictionary> ResourcesCollection
		{
			// The wrapper is read-only but reflects later changes to the shared list.
			get { return new ReadOnlyCollection<ResourceDictionary>(_resources); }
		}
		#endregion Protected Properties

		#region Public Methods
		public virtual void Load()
		{
			// If LoadResources adds nothing, the list stays empty and the next Load runs it again.
			if (ResourcesAlreadyLoaded)
				return;

			LoadResources();
			foreach (var res in Resources)
				Application.Current.Resources.MergedDictionaries.Add(res);
		}

		public virtual void Unload()
		{
			foreach (ResourceDictionary res in Resources)
				Application.Current.Resources.MergedDictionaries.Remove(res);
			Resources.Clear();
		}
		#endregion Public Methods

		#region Protected Methods
		protected static void AddResourcesToCollection(ResourceDictionary resource)
		{
			_resources.Add(resource);
		}
		#endregion Protected Methods

		#region Protected Abstract Methods
		protected abstract void LoadResources();
		#endregion Protected Abstract Methods

		private sealed class NullSkin : Skin
		{
			protected override void LoadResources()
			{ }
		}

		private static List<ResourceDictionary> Resources
		{
			get { return _resources; }
		}

		private static bool ResourcesAlreadyLoaded
		{
			get { return (Resources.Count > 0); }
		}

		private static readonly Skin _null = new NullSkin();

		private static List<ResourceDictionary> _resources = new List<ResourceDictionary>();

		private string _name;
	}
}
