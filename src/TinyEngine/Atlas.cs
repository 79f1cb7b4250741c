using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TinyEngine
{
    /// <summary>
    /// A texture holding many named images. The texture at path P is loaded through the content
    /// manager; the regions come from the text file P + ".atlas" in the content root, one
    /// "name TAB x TAB y TAB width TAB height" per line (blank lines and lines starting with '#' are
    /// skipped).
    /// </summary>
    /// <remarks>
    /// Region names may carry the folder the image was packed from ("Akiro/Stand01"). With
    /// useFolderNames the images keep that folder, so sprites sharing the atlas look their frames up
    /// through ImagePath (folder + <see cref="AssetsSuffix"/>); without it only the part after the
    /// last '/' names the image, both in the file and in a lookup, so a thing drawing from a room
    /// atlas finds "Stand01" when it asks for "Akiro/Stand01".
    /// </remarks>
    public class Atlas : IDisposable
    {
        #region Fields

        private readonly Dictionary<string, AtlasImage> images = new Dictionary<string, AtlasImage>();
        private readonly bool useFolderNames;

        #endregion Fields

        #region Constructors

        /// <summary>Loads an atlas.</summary>
        /// <param name="content">The content manager that loads (and owns) the texture.</param>
        /// <param name="path">The asset path of the texture, without extension.</param>
        /// <param name="useFolderNames">Whether image names keep their folder.</param>
        public Atlas(ContentManager content, string path, bool useFolderNames)
        {
            if (content == null)
                throw new ArgumentNullException(nameof(content));
            if (string.IsNullOrWhiteSpace(path))
                throw new ArgumentNullException(nameof(path));

            this.useFolderNames = useFolderNames;
            Texture = content.Load<Texture2D>(path);

            string[] lines;
            using (var reader = new StreamReader(TitleContainer.OpenStream(Path.Combine(content.RootDirectory, path + ".atlas"))))
                lines = reader.ReadToEnd().Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                var line = lines[i].Trim();
                if (line.Length == 0 || line[0] == '#')
                    continue;

                var fields = line.Split('\t');
                if (fields.Length != 5)
                    throw new InvalidDataException($"Atlas '{path}', line {i + 1}: expected name, x, y, width and height separated by tabs.");

                var name = fields[0];
                if (!useFolderNames)
                    name = name.Substring(name.LastIndexOf('/') + 1);

                var rect = new Rectangle(
                    int.Parse(fields[1], CultureInfo.InvariantCulture),
                    int.Parse(fields[2], CultureInfo.InvariantCulture),
                    int.Parse(fields[3], CultureInfo.InvariantCulture),
                    int.Parse(fields[4], CultureInfo.InvariantCulture));
                images[name] = new AtlasImage(this, name, rect);
            }
        }

        #endregion Constructors

        #region Properties

        /// <summary>Gets the separator appended to a folder name to build an ImagePath.</summary>
        public static string AssetsSuffix { get; } = "/";

        /// <summary>Gets the texture of the atlas.</summary>
        public Texture2D Texture { get; private set; }

        /// <summary>Gets the image with the given name.</summary>
        /// <exception cref="KeyNotFoundException">The atlas has no image with that name.</exception>
        public AtlasImage this[string name]
        {
            get
            {
                var image = GetImage(name);
                if (image == null)
                    throw new KeyNotFoundException($"The atlas has no image named '{name}'.");
                return image;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>Wraps images in a read-only collection.</summary>
        protected ReadOnlyCollection<AtlasImage> CreateReadOnlyCollection(params AtlasImage[] images)
        {
            return new ReadOnlyCollection<AtlasImage>(images);
        }

        /// <summary>Collects the images named prefix + from .. prefix + to (both included), for example Screenshot1..Screenshot9.</summary>
        protected ReadOnlyCollection<AtlasImage> CreateReadOnlyCollection(string prefix, int from, int to)
        {
            var list = new List<AtlasImage>();
            for (int i = from; i <= to; i++)
                list.Add(this[prefix + i.ToString(CultureInfo.InvariantCulture)]);
            return list.AsReadOnly();
        }

        /// <summary>Releases the images. The texture belongs to the content manager that loaded it.</summary>
        public void Dispose()
        {
            images.Clear();
            Texture = null;
        }

        /// <summary>Gets the image with the given name, or null if there is none.</summary>
        public AtlasImage GetImage(string name)
        {
            if (name == null)
                return null;
            if (!useFolderNames)
                name = name.Substring(name.LastIndexOf('/') + 1);
            images.TryGetValue(name, out var image);
            return image;
        }

        #endregion Methods
    }
}
