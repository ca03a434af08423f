using System;
using System.IO;
using System.Linq;
using CAVEditLib;

namespace Sytemex.Converter.UI.Utils
{
	public static class OutputOptionsSaver
	{
		/// <summary>
		/// Writes every public property, sorted by name, one per line. The fixed file in the temp
		/// folder is overwritten on each call; null options write nothing.
		/// </summary>
		public static void Save(ICOutputOptions options)
		{
			if (options == null)
				return;

			using (var sw = new StreamWriter(Path.Combine(Path.GetTempPath(), "outputoptions2.txt")))
			{
				foreach (var member in options.GetType().GetProperties().OrderBy(x => x.Name))
					sw.WriteLine("Member {0}: {1}", member.Name, member.GetValue(options, null));
			}
		}
	}
}
