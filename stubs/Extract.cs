// Stand-in for the CabLib cabinet library: ExtractFile hands the extraction on to Debian's cabextract.
using System.Diagnostics;
using System.IO;

namespace CabLib
{
	public class Extract
	{
		/// <summary>
		/// Extracts every file of cabFile into folder, keeping the cabinet's subfolders. The
		/// caller's Windows backslashes are turned into '/'; a failed extraction throws.
		/// </summary>
		public void ExtractFile(string cabFile, string folder)
		{
			ProcessStartInfo psi = new ProcessStartInfo("cabextract", "-q -d \"" + folder.Replace('\\', '/') + "\" \"" + cabFile.Replace('\\', '/') + "\"");
			psi.UseShellExecute = false;
			Process proc = Process.Start(psi);
			proc.WaitForExit();
			if (proc.ExitCode != 0)
				throw new IOException("cabextract could not extract " + cabFile + " into " + folder + " (exit code " + proc.ExitCode + ")");
		}
	}
}
