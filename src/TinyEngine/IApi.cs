/*
 * Core engine interfaces: ILoadState covers initialization and content loading and unloading, and
 * IPauseable covers pause and resume. IGameObject combines both with per-frame Update and Draw
 * plus CanUpdate and CanDraw flags.
 */
using Microsoft.Xna.Framework;

namespace TinyEngine
{
	public interface IGameObject : ILoadState, IPauseable
	{
		bool CanDraw { get; }
		bool CanUpdate { get; }
		void Draw(GameTime gameTime);
		void Update(GameTime gameTime);
	}

	public interface IImage
	{
		Microsoft.Xna.Framework.Rectangle SourceRect { get; }
		Microsoft.Xna.Framework.Graphics.Texture2D Texture { get; }
	}

	public interface ILoadState
	{
		void Initialize();
		void LoadContent();
		LoadState LoadState { get; }
		void UnloadContent();
	}

	public interface IPauseable
	{
		bool IsPaused { get; }
		void Pause();
		void Resume();
	}
}
