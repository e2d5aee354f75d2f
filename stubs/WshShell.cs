// Stand-in for the Windows shell's shortcut objects (IWshRuntimeLibrary): Save() writes the shortcut
// as a plain text file holding its target, description and icon.
using System.Collections.Generic;
using System.IO;

namespace IWshRuntimeLibrary
{
	public interface IWshShortcut
	{
		string TargetPath { get; set; }
		string Description { get; set; }
		string IconLocation { get; set; }
		void Save();
	}

	public class WshShellClass
	{
		public IWshShortcut CreateShortcut(string pathLink)
		{
			return new WshShortcut(pathLink);
		}

		private class WshShortcut : IWshShortcut
		{
			private string pathLink;

			public WshShortcut(string pathLink)
			{
				this.pathLink = pathLink;
			}

			public string TargetPath { get; set; }
			public string Description { get; set; }
			public string IconLocation { get; set; }

			public void Save()
			{
				List<string> lines = new List<string>();
				lines.Add("Target=" + TargetPath);
				lines.Add("Description=" + Description);
				if (IconLocation != null)
					lines.Add("Icon=" + IconLocation);
				File.WriteAllLines(pathLink, lines.ToArray());
			}
		}
	}
}
