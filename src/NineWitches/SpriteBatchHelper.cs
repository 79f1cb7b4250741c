/*
 * Starts and ends the game's shared sprite batch in deferred mode, transformed by either the room
 * camera or the UI camera. Each Begin needs a matching End before the batch can begin again.
 */
using Microsoft.Xna.Framework.Graphics;
using TinyEngine;

namespace NineWitches
{
	internal static class SpriteBatchHelper
	{
		private static void BeginCore(SylaTo.Camera camera, SamplerState samplerState, BlendState blendState, Effect effect)
		{
			TinyGame.Instance.SpriteBatch.Begin(SpriteSortMode.Deferred, blendState, samplerState, null, null, effect, camera.GetTransformationMatrix());
		}

		internal static void Begin(SpriteBatchCamera camera, SamplerState samplerState)
		{
			// Defaults to alpha blending and no effect.
			Begin(camera, samplerState, BlendState.AlphaBlend, null);
		}

		internal static void Begin(SpriteBatchCamera camera, SamplerState samplerState, BlendState blendState)
		{
			Begin(camera, samplerState, blendState, null);
		}

		internal static void Begin(SpriteBatchCamera camera, SamplerState samplerState, BlendState blendState, Effect effect)
		{
			// Any value other than Room selects the UI camera.
			var transformationCamera = camera == SpriteBatchCamera.Room ? NWGame.Session.RoomCamera : NWGame.UICamera;

			BeginCore(transformationCamera, samplerState, blendState, effect);
		}

		internal static void End()
		{
			TinyGame.Instance.SpriteBatch.End();
		}
	}
}
