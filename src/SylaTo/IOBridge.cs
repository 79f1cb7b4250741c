using System;
using System.IO;
using System.Xml;
using TinyEngine;

namespace SylaTo
{
	/// <summary>
	/// Gives the game access to the user's storage (settings and save files) on the platform used to run it.
	/// </summary>
	public abstract class IOBridge
	{
		/// <summary>
		/// Gets a value indicating whether save files are written XOR-obscured. Reading accepts both forms.
		/// </summary>
		public abstract bool EncryptSaveFiles { get; }

		/// <summary>
		/// Gets or sets a value indicating whether a batch of accesses is running (for example, every save slot
		/// being read), so a platform can keep its storage open in between.
		/// </summary>
		public bool MassAccess { get; set; }

		public abstract bool FileExists(string fileName);

		/// <summary>
		/// Opens a file for reading; the caller disposes the stream.
		/// </summary>
		/// <returns>A seekable stream, or null when the file does not exist.</returns>
		public abstract Stream ReadFile(string fileName);

		/// <summary>
		/// Creates or replaces a file with the content of a stream, read from its current position.
		/// </summary>
		public abstract void WriteFile(string fileName, Stream content);

		/// <summary>
		/// Reads the header of a save file (the attributes of its root element).
		/// </summary>
		/// <returns>The header, or null when the file is missing or unnamed (a restart with no save) or has no readable version.</returns>
		public SaveFileInfo GetSaveFileInfo(string fileName)
		{
			var input = fileName is null ? null : ReadFile(fileName);
			if (input == null)
			{
				return null;
			}

			try
			{
				using (input)
				using (var stream = XOREncryptor.IsXmlContent(input) ? input : XOREncryptor.AsStream(input, GameSession.XORKey))
				{
					if (stream == null)
					{
						return null;
					}

					using (var reader = XmlReader.Create(stream))
					{
						reader.MoveToContent();
						var version = reader.GetAttribute(GameSessionAttributeName.Version.ToString());
						if (string.IsNullOrWhiteSpace(version))
						{
							return null;
						}

						var lastSaved = reader.GetAttribute(GameSessionAttributeName.LastSaved.ToString());
						var chapter = reader.GetAttribute(GameSessionAttributeName.Chapter.ToString());
						var playTime = reader.GetAttribute(GameSessionAttributeName.PlayTime.ToString());
						return new SaveFileInfo(
							new Version(version),
							lastSaved == null ? DateTime.MinValue : XmlConvert.ToDateTime(lastSaved, XmlDateTimeSerializationMode.Local),
							chapter == null ? 0 : XmlConvert.ToInt32(chapter),
							playTime == null ? TimeSpan.Zero : XmlConvert.ToTimeSpan(playTime));
					}
				}
			}
			catch (Exception e) when (e is XmlException || e is FormatException || e is ArgumentException || e is OverflowException)
			{
				Console.WriteLine("[IOBridge] GetSaveFileInfo - Unreadable save file '" + fileName + "' [" + e.Message + "].");
				return null;
			}
		}
	}
}
