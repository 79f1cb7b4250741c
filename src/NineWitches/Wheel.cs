using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using SylaTo;
using TinyEngine;

namespace NineWitches
{
  /// <summary>
  /// Represents a bicycle wheel.
  /// </summary>
  public sealed class Wheel : GameObject
  {
    readonly ImageSprite wheel = new ImageSprite { PivotOrigin = RectanglePoint.Middle };

    /// <summary>
    /// Initializes a new instance of the <see cref="Wheel"/>.
    /// </summary>
    public Wheel(Thing25D owner, AtlasImage image)
    {
      Owner = owner ?? throw new ArgumentNullException(nameof(owner));
      wheel.Image = image;
    }

    protected override void OnDraw(GameTime gameTime)
    {
      wheel.Color = Owner.GetColorFromLightArea();
      // Position is an offset from the top corner of the owner's box, scaled by Scale. When the
      // owner faces left, X is mirrored from the right edge so the wheel stays on the same side of
      // the body.
      wheel.Position = Owner.IsFacingRight ?
        Owner.BoundingBox.GetPoint(RectanglePoint.LeftTop, Position.X * Scale.X, Position.Y * Scale.Y) :
        Owner.BoundingBox.GetPoint(RectanglePoint.RightTop, -Position.X * Scale.X, Position.Y * Scale.Y);
      wheel.Draw(gameTime);
    }

    protected override void OnUpdate(GameTime gameTime)
    {
      base.OnUpdate(gameTime);
      if (Owner.IsMoving)
      {
        // The spin direction follows the facing so the wheel rolls forward both ways. Once the
        // owner stops, the rotation resets to 0.
        wheel.RotationSpeed = Owner.IsFacingRight ? RotationSpeed : -RotationSpeed;
      }
      else
      {
        wheel.Rotation = 0;
        wheel.RotationSpeed = 0;
      }
      wheel.Update(gameTime);
    }

    /// <summary>
    /// Gets the owner.
    /// </summary>
    public Thing25D Owner { get; private set; }
    
    /// <summary>
    /// Gets the position.
    /// </summary>
    public Vector2 Position { get; set; }

    /// <summary>
    /// Gets or sets the rotation speed.
    /// </summary>
    public float RotationSpeed { get; set; }

    /// <summary>
    /// Gets the scale.
    /// </summary>
    public Vector2 Scale
    {
      get { return wheel.Scale; }
      set { wheel.Scale = value; }
    }
  }
}
