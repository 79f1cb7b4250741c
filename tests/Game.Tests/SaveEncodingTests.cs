using System.IO;
using System.Text;
using TinyEngine;
using Xunit;

namespace Game.Tests
{
	public class SaveEncodingTests
	{
		// A save written with EncryptSaveFiles is XOR-encoded; loading tells it from plain XML and decodes it.
		[Fact]
		public void EncodedSaveIsNotXmlAndDecodesBackToTheXml()
		{
			const string key = "XOR_KEY_PLACEHOLDER";
			const string xml = "<?xml version=\"1.0\"?><Session Room=\"Hall\" />";
			var plain = new MemoryStream(Encoding.UTF8.GetBytes(xml));
			Assert.True(XOREncryptor.IsXmlContent(plain));

			using var encoded = XOREncryptor.AsStream(new MemoryStream(Encoding.UTF8.GetBytes(xml)), key);
			Assert.False(XOREncryptor.IsXmlContent(encoded));
			using var decoded = XOREncryptor.AsStream(encoded, key);
			Assert.Equal(xml, new StreamReader(decoded).ReadToEnd());
		}
	}
}
