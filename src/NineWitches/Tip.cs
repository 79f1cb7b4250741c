/*
 * Builds a tip of a given kind from two text repository entries, Tips.<kind>.Info and
 * Tips.<kind>.Message.
 */
using System;
using TinyEngine;

namespace NineWitches
{
    internal sealed class Tip
    {
        internal Tip(TipKind tipKind)
        {
            var infoText = $"Tips.{tipKind}.Info";
            var messageText = $"Tips.{tipKind}.Message";
            var info = TextRepository.GetValue(infoText);

            if (!string.IsNullOrWhiteSpace(info))
            {
                // Info has the form chapter#icon: e.g. "2#Foo" sets Chapter 2 and looks up a
                // binding named Foo, falling back to a UI atlas image of that name; a missing or
                // non-numeric chapter leaves -1.
                var split = info.Split('#');

                if (split.Length >= 1 && int.TryParse(split[0], out var chapter))
                    Chapter = chapter;

                if (split.Length >= 2)
                {
                    InputBinding = InputEngine.GetBinding(split[1]);

                    if (InputBinding == null)
                        AtlasImage = NWGame.UIAtlas.GetImage(split[1]);
                }
            }

            Text = TextRepository.GetValue(messageText);
        }

        internal AtlasImage AtlasImage { get; private set; }
        internal int Chapter { get; private set; } = -1;
        internal InputBinding InputBinding { get; private set; }
        internal string Text { get; private set; }
    }
}
