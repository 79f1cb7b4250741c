/*
 * Defines a small collectible coin on the environment atlas. Its animation rests on one frame for
 * a random 3 to 5 seconds, then alternates between two frames in 200 ms steps, so it glints now
 * and then.
 */
using Microsoft.Xna.Framework;
using TinyEngine;
using SylaTo.Scripting;
using SylaTo;

namespace NineWitches
{
	[TinyEntity]
	public sealed class LostCoin : InteractiveThing
	{
		public LostCoin(string name) : base(name)
		{
			Atlas = NWGame.EnvironmentAtlas;
			DisplayName = "InventoryObjects.Coin";
			InteractionArea = new Rectangle(-2, -2, 8, 6);
			InteractionFrameArea = new Rectangle(-2, -2, 6, 6);
			PromptAlignment = PromptAlignment.Bottom;

			var animation = Animations.Add(string.Empty);
			animation.Frames.Add("LostCoin01", GameHelper.RandomNext(3000, 5000));
			animation.Frames.Add("LostCoin02", 200);
			animation.Frames.Add("LostCoin01", 200);
			animation.Frames.Add("LostCoin02", 200);
			animation.Frames.Add("LostCoin01", 200);
			animation.Frames.Add("LostCoin02", 200);
		}
	}
}
