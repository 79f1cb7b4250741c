/*
 * Rotated, scaled shadow drawn in the over-foreground layer. Overfly moves it across the map view
 * from just beyond the camera's left edge.
 */
using Microsoft.Xna.Framework;

using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Locations {
    /// <summary>
    /// Sombra de un avión que sobrevuela el mapa.
    /// </summary>
    [TinyEntity]
    public sealed class MapAirplaneShadow : Thing25D {

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Nombre del objeto.</param>
        public MapAirplaneShadow(string name) : base(name) {
            PivotOrigin = RectanglePoint.Middle;
            LayerName = NWSession.OverForegroundLayer.Name;
            Degrees = 345;
            Scale = new Vector2(0.8f);
        }

        [TinyMethod(CodingContext.Execution)]
        public void Overfly() {
            // Starts one full width left of the camera view, vertically centred in it.
            PositionX = NWGame.Session.RoomCamera.BoundingBox.Left - BoundingBox.Width;
            PositionY = NWGame.Session.RoomCamera.BoundingBox.Center.Y;
            // Moves it in a straight line to x 640, 100 units higher, over 10 seconds.
            Tweens.PositionTween = Vector2Tween.StartNew(TweenStyle.Linear, Position, new Vector2(640, PositionY - 100), 10000);
        }

    }
}
