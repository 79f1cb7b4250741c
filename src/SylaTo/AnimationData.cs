using System.Globalization;
using System.IO;
using System.Xml;
using Microsoft.Xna.Framework;
using TinyEngine;

namespace SylaTo
{
	public sealed class AnimationData
	{
		readonly XmlDocument doc = new XmlDocument();

		#region Constructors
		internal AnimationData(string fileName)
		{
			// With no resolver, loading fetches no external entities or DTDs.
			doc.XmlResolver = null;
            using (Stream fileStream = TitleContainer.OpenStream(fileName))
			    doc.Load(fileStream);
		}
		#endregion

		/// <summary>
		/// Loads animations from the local XML file
		/// </summary>
		/// <param name="thing">The thing that contains the animations.</param>
		public void Load(Thing thing)
		{
			Load(thing, null);
		}

		/// <summary>
		/// Loads animations from the local XML file
		/// </summary>
		/// <param name="thing">The thing that contains the animations.</param>
		/// <param name="name">The name of XML node that represents the thing animations.</param>
		public void Load(Thing thing, string name)
		{
			if (thing == null)
				throw new System.ArgumentNullException(nameof(thing));

			// If name is not set, use BaseName to search
			// If BaseName is not set, use type name
			if (string.IsNullOrWhiteSpace(name))
			{
				// The name is resolved in order: the explicit name, then BaseName, then the
				// runtime type name.
				name = thing.BaseName;
				if (string.IsNullOrWhiteSpace(name))
					name = thing.GetType().Name;
			}

			// Search by the XML entry that represents the thing animations
			var animationDataNode = doc.SelectSingleNode("AnimationData/" + name);

			// If not found quit
			if (animationDataNode == null)
				throw new System.InvalidOperationException("Animation data not found: " + name);

			// Start animation loading from file
			thing.Animations.Clear();

			// Animations were cleared above, so loading replaces them rather than merging.
			foreach (XmlNode animationNode in animationDataNode.SelectNodes("Animation"))
			{
				// Load data
				var animationName = animationNode.Attributes["Name"].Value;
				// FramePrefix defaults to the animation name.
				var framePrefix = animationNode.Attributes["FramePrefix"]?.Value;
				if (framePrefix == null) framePrefix = animationName;

				SpriteAnimation animation = thing.Animations.Add(animationName);

                // Every child node is read as a frame, and a missing Index means frame 0.
                foreach (XmlNode frame in animationNode.ChildNodes)
				{
					var attr = frame.Attributes["Index"];
					var index = attr == null ? 0 : XmlConvert.ToInt32(attr.Value);
					attr = frame.Attributes["Duration"];
					var duration = 0;
					if (attr != null)
					{
						// A range such as "100-200" picks a random duration, once per load,
						// through GameHelper.RandomNext.
						if(attr.Value.Contains("-"))
						{
							var range = attr.Value.Split('-');
							duration = GameHelper.RandomNext(XmlConvert.ToInt32(range[0]), XmlConvert.ToInt32(range[1]));
						}
						else
							duration = XmlConvert.ToInt32(attr.Value);
					}
					attr = frame.Attributes["NextFrame"];
					// NextFrame is -1 when the attribute is absent.
					var nextFrame = attr == null ? -1 : XmlConvert.ToInt32(attr.Value);
                    attr = frame.Attributes["Anchor"];
                    var anchor = attr == null ? Vector2.Zero : attr.Value.ToVector2();
                    // The index is padded to at least two digits. Index 3 with prefix Walk names
                    // frame Walk03, while 12 and 123 stay as they are.
                    var res = index.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0');
                    var frameName = framePrefix + res;
                    animation.Frames.Add(frameName, duration, anchor, nextFrame);
                }
			}
		}
	}
}
