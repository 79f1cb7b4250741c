using System;
using System.Globalization;
using System.IO;
using System.Xml;
using Microsoft.Xna.Framework;
using NineWitches;
using SylaTo;
using TinyEngine;
using Xunit;

namespace Game.Tests
{
	// In the game's collection: the shared random generator and path node pool must not be used by the game thread at the same time.
	[Collection("Game")]
	public class EngineBasicsTests
	{
		// An L-shaped outline: the square 0..100 without its top-right quarter 50..100 x 0..50.
		private static readonly Vector2[] LShape =
		{
			new Vector2(0, 0), new Vector2(50, 0), new Vector2(50, 50), new Vector2(100, 50), new Vector2(100, 100), new Vector2(0, 100),
		};

		// Hit boxes (IsWalkable, interaction frames): the left and top edges are inside, the right and bottom ones outside.
		[Theory]
		[InlineData(10, 20, true)]
		[InlineData(40, 25, false)]
		[InlineData(25, 60, false)]
		[InlineData(9.9f, 25, false)]
		public void RectangleContainsItsLeftTopEdgesOnly(float x, float y, bool inside)
		{
			var box = new RectangleF(10, 20, 30, 40);
			Assert.Equal(inside, box.Contains(x, y));
			Assert.Equal(inside, box.Intersects(new RectangleF(x, y, 0.01f, 0.01f)));
		}

		// Walk areas and colliders are concave outlines; a point on an edge counts as inside for the high-accuracy test.
		[Theory]
		[InlineData(75, 25, false)]
		[InlineData(25, 25, true)]
		[InlineData(75, 75, true)]
		[InlineData(50, 25, true)]
		public void PolygonContainsFollowsAConcaveOutline(float x, float y, bool inside)
		{
			Assert.Equal(inside, new Polygon(LShape).Contains(new Vector2(x, y)));
		}

		// Job: clicking outside the walk area or into a collider walks to the nearest allowed point.
		[Fact]
		public void WalkAreaClampKeepsPointsInsideTheAreaAndOutOfColliders()
		{
			var area = new WalkArea("Walk", null, NineWitches.Plane.Earth, LShape);
			var box = area.AddCollider("Box", 0, new Vector2(10, 60), new Vector2(30, 60), new Vector2(30, 90), new Vector2(10, 90));

			var outside = area.Clamp(new Vector2(90, 40), 0, true);
			Assert.True(area.Polygon.Contains(outside, false));
			Assert.True(Vector2.Distance(outside, new Vector2(90, 50)) < 0.1f);

			var inCollider = area.Clamp(new Vector2(12, 75), 0, true);
			Assert.False(box.Polygon.Contains(inCollider));
			Assert.True(Vector2.Distance(inCollider, new Vector2(10, 75)) < 0.1f);

			Assert.Equal(new Vector2(40, 40), area.Clamp(new Vector2(40, 40), 0, true));
		}

		// Job: the character walks around the inner corner of a concave area (concave vertices become A* nodes).
		[Fact]
		public void WalkAreaPathBendsAtTheInnerCornerOfAConcaveArea()
		{
			var area = new WalkArea("Walk", null, NineWitches.Plane.Earth, LShape);
			var path = area.FindPath(new Vector2(25, 10), new Vector2(90, 75), true, 0);

			Assert.Equal(2, path.Length);
			Assert.True(Vector2.Distance(path[0], new Vector2(50, 50)) < 0.2f);
			Assert.Equal(new Vector2(90, 75), path[1]);
		}

		// Job: a collider in the way makes the path go round its corners; with a clear line the path is the end point alone.
		[Fact]
		public void WalkAreaPathGoesAroundACollider()
		{
			var area = new WalkArea("Walk", null, NineWitches.Plane.Earth, new RectangleF(0, 0, 200, 100).GetVertices());
			var box = area.AddCollider("Box", 0, new Vector2(90, 20), new Vector2(110, 20), new Vector2(110, 80), new Vector2(90, 80));
			var start = new Vector2(50, 40);
			var end = new Vector2(150, 45);

			Assert.Equal(new[] { new Vector2(50, 95) }, area.FindPath(start, new Vector2(50, 95), true, 0));

			var path = area.FindPath(start, end, true, 0);
			Assert.Equal(3, path.Length);
			Assert.Equal(end, path[2]);
			var from = start;
			foreach (var point in path)
			{
				Assert.False(box.Polygon.Contains(point, false));
				Assert.True(box.InLineOfSight(from, point));
				from = point;
			}
			// Round the top corners (y 20), the shorter way.
			Assert.True(path[0].Y < 20 && path[1].Y < 20);
		}

		// Saves write colours, rectangles, points and polygons with XmlConverterExtension and read them back, whatever the culture.
		[Fact]
		public void SavedValuesReadBackUnchanged()
		{
			var culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				var saved = new SavedValues
				{
					Tint = new Color(10, 20, 30, 40),
					Box = new RectangleF(1.5f, -2.25f, 0.1f, 100),
					Spot = new Vector2(0.3f, -7),
					Outline = new Polygon(new[] { new Vector2(0, 0), new Vector2(10.5f, 0), new Vector2(10.5f, 7.125f) }),
				};
				var loaded = RoundTrip(saved);

				Assert.Equal(saved.Tint, loaded.Tint);
				Assert.Equal(saved.Box, loaded.Box);
				Assert.Equal(saved.Spot, loaded.Spot);
				Assert.Equal(saved.Outline.GetVertices(), loaded.Outline.GetVertices());
				Assert.Equal(new Color(1, 2, 3, 255), "1, 2, 3".ToColor());
				Assert.Throws<FormatException>(() => "1,2,3".ToRectangleF());
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		// if-roll and the game's chance checks (DiceBag.Dice10) roll from 1 to the number of faces.
		[Theory]
		[InlineData(DiceName.d4, 4)]
		[InlineData(DiceName.d10, 10)]
		[InlineData(DiceName.d100, 100)]
		public void DiceRollFromOneToTheirFaces(DiceName name, int faces)
		{
			var dice = DiceBag.GetDice(name);
			int min = int.MaxValue, max = int.MinValue;
			for (int i = 0; i < 3000; i++)
			{
				int roll = dice.Roll();
				min = Math.Min(min, roll);
				max = Math.Max(max, roll);
			}
			Assert.Equal(1, min);
			Assert.Equal(faces, max);
		}

		// Weapon and bite damage are roll expressions set from scripts ("2d6+1").
		[Theory]
		[InlineData("2d6+1", 3, 13)]
		[InlineData("D8 - 2", -1, 6)]
		[InlineData("4", 4, 4)]
		[InlineData("d0", 0, -1)]
		[InlineData("2d6+", 0, -1)]
		public void DiceRollExpressionsRollInTheirRange(string expression, int minimum, int maximum)
		{
			Assert.Equal(minimum <= maximum, DiceRoll.TryParse(expression, out var roll));
			if (minimum > maximum)
				return;
			int min = int.MaxValue, max = int.MinValue;
			for (int i = 0; i < 1000; i++)
			{
				int value = roll.Roll();
				min = Math.Min(min, value);
				max = Math.Max(max, value);
			}
			Assert.Equal((minimum, maximum), (min, max));
		}

		private static SavedValues RoundTrip(SavedValues saved)
		{
			var writer = new StringWriter();
			using (var xml = XmlWriter.Create(writer))
			{
				xml.WriteStartElement("Entity");
				foreach (var property in typeof(SavedValues).GetProperties())
					PropertySerializer.Serialize(property, saved, new PersistentPropertyAttribute(), xml);
				xml.WriteEndElement();
			}

			var document = new XmlDocument();
			document.LoadXml(writer.ToString());
			var loaded = new SavedValues();
			foreach (var property in typeof(SavedValues).GetProperties())
				PropertySerializer.Deserialize(property, loaded, new PersistentPropertyAttribute(), document.DocumentElement);
			return loaded;
		}

		private sealed class SavedValues
		{
			public Color Tint { get; set; }
			public RectangleF Box { get; set; }
			public Vector2 Spot { get; set; }
			public Polygon Outline { get; set; }
		}
	}
}
