/*
 * Applies a repeating-key XOR to text, with stream overloads that read text in and return the
 * result as a UTF-8 MemoryStream. Every path ends in AsString(string, string), and running it
 * twice with the same key gives back the input. IsXmlContent peeks at the start of a stream
 * without moving its position.
 */
using System.IO;
using System.Text;

namespace TinyEngine
{
	/// <summary>
	/// Crypts and uncrypts data to prevent game modifications from players.
	/// </summary>
	public static class XOREncryptor
	{
		static void AssertInputString(string input)
		{
			if (string.IsNullOrWhiteSpace(input))
				throw new System.ArgumentException("Value cannot be null empty or contain only whitespace.", nameof(input));
		}

		static void AssertKey(string key)
		{
			if (string.IsNullOrWhiteSpace(key))
				throw new System.ArgumentException("Value cannot be null empty or contain only whitespace.", nameof(key));
		}

		static Stream TextToStream(string text)
		{
			Stream ms = new MemoryStream();

			// Passing leaveOpen as true keeps the MemoryStream usable after the writer is
			// disposed, and rewinding Position lets the caller read from the start.
			using (StreamWriter writer = new StreamWriter(ms, Encoding.UTF8, 4096, true))
			{
				writer.Write(text.ToCharArray());
				writer.Flush();
				ms.Position = 0;
			}

			return ms;
		}

		public static Stream AsStream(string input, string key)
		{
			AssertInputString(input);
			AssertKey(key);

			return TextToStream(AsString(input, key));
		}

		public static Stream AsStream(Stream input, string key)
		{
			if (input == null) throw new System.ArgumentNullException(nameof(input));
			// An empty stream yields null here, whereas AsString returns an empty string.
			if (input.Length == 0) return null;

			return TextToStream(AsString(input, key));
		}

		public static string AsString(Stream input, string key)
		{
			if (input == null) throw new System.ArgumentNullException(nameof(input));
			if (input.Length == 0) return string.Empty;

			// Disposing the reader also closes the input stream.
			using (var reader = new StreamReader(input))
				return AsString(reader.ReadToEnd(), key);
		}

		public static string AsString(string input, string key)
		{
			AssertInputString(input);
			AssertKey(key);

			char[] currKey = key.ToCharArray();
			char[] uncryptedArray = new char[input.Length];

			// The key repeats: with a 3-character key, input index 4 pairs with key index 1.
			for (int i = 0; i < input.Length; i++)
				uncryptedArray[i] = (char)(input[i] ^ currKey[i % currKey.Length]);

			return new string(uncryptedArray);
		}

		/// <summary>
		/// Tells whether a stream starts with an XML declaration.
		/// </summary>
		/// <param name="input">The stream to check, read as UTF-8.</param>
		public static bool IsXmlContent(Stream input)
		{
			if (input == null) throw new System.ArgumentNullException(nameof(input));

			var currPosition = input.Position;
			try
			{
				using (var reader = new StreamReader(input, Encoding.UTF8, false, "<?xml".Length, true))
				{
					char[] xmlDeclaration = new char["<?xml".Length];
					if (reader.ReadBlock(xmlDeclaration, 0, "<?xml".Length) < "<?xml".Length)
						return false;

					for (int i = 0; i < xmlDeclaration.Length; i++)
						if (xmlDeclaration[i] != "<?xml"[i])
							return false;
					return true;
				}
			}
			finally
			{
				// Position is restored even on an early return, so callers can read the stream
				// again afterwards; this needs a seekable stream.
				input.Position = currPosition;
			}
		}
	}
}
