using System.IO;
using SylaTo;

namespace NineWitches
{
	/// <summary>
	/// Keeps the user's settings and save files in one folder: the one named by the environment variable
	/// NINEWITCHES_DATA_DIR if set, else "NineWitches" in the user's data folder ($XDG_DATA_HOME or ~/.local/share).
	/// </summary>
	public sealed class PlatformIOBridge : IOBridge
	{
		public const string DataFolderVariable = "NINEWITCHES_DATA_DIR";

		public PlatformIOBridge()
			: this(GetDefaultFolder())
		{
		}

		public PlatformIOBridge(string folder)
		{
			Folder = folder;
		}

		public override bool EncryptSaveFiles => true;

		public string Folder { get; private set; }

		private static string GetDefaultFolder()
		{
			var folder = System.Environment.GetEnvironmentVariable(DataFolderVariable);
			if (!string.IsNullOrWhiteSpace(folder))
			{
				return folder;
			}

			return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "NineWitches");
		}

		public override bool FileExists(string fileName) => File.Exists(Path.Combine(Folder, fileName));

		public override Stream ReadFile(string fileName)
		{
			var path = Path.Combine(Folder, fileName);
			return File.Exists(path) ? new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read) : null;
		}

		public override void WriteFile(string fileName, Stream content)
		{
			// The folder is created on the first write, so nothing is left behind by a run that saves nothing.
			Directory.CreateDirectory(Folder);
			using (var output = new FileStream(Path.Combine(Folder, fileName), FileMode.Create, FileAccess.Write))
			{
				content.CopyTo(output);
			}
		}
	}
}
