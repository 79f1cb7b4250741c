using System.Reflection;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NineWitches;
using SylaTo;
using TinyEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Starts a new game from the shipped data as the new-game scene does, and waits until its EntryPoint has
	/// entered the first room (the Hall, walk area 10,120-310,175).
	/// </summary>
	internal static class NewGame
	{
		internal static NWSession Start(GameFixture fixture)
		{
			fixture.Invoke(() =>
			{
				NWGame.CloseSession();
				TinyGame.Instance.ClearScenes();
				NWGame.NewSession();
				NWGame.Session.PushScene();
				NWGame.Session.Run();
			});
			// The player closes each speech bubble of the opening.
			Assert.True(fixture.StepUntilClosingBubbles(() => NWGame.Session.Room != null && !NWGame.Session.IsAwaiting, 1200));
			return NWGame.Session;
		}
	}

	[Collection("Game")]
	public class WorldTests
	{
		private readonly GameFixture fixture;

		public WorldTests(GameFixture fixture) => this.fixture = fixture;

		// A thing is in one inventory at a time; moving it re-parents it, and an item leaving a
		// character's inventory leaves its hands.
		[Fact]
		public void MovingAThingBetweenInventoriesChangesItsParent()
		{
			var session = NewGame.Start(fixture);
			fixture.Invoke(() =>
			{
				var coin = session.Coin;
				var nambu = session.GetEntity<NineWitches.Items.Weapon>("Nambu");
				session.Akiro.Inventory.Add(coin);
				session.Akiro.Item = nambu;
				Assert.Same(session.Akiro, nambu.Parent);

				session.Professor.Inventory.Add(coin);
				session.Professor.Inventory.Add(nambu);
				Assert.Same(session.Professor, coin.Parent);
				Assert.DoesNotContain(coin, session.Akiro.Inventory);
				Assert.Null(session.Akiro.Item);

				// Removing a thing another entity holds changes nothing.
				Assert.False(session.Akiro.Inventory.Remove(coin));
				Assert.Same(session.Professor, coin.Parent);

				coin.Unparent();
				Assert.Null(coin.Parent);
				Assert.DoesNotContain(coin, session.Professor.Inventory);
			});
		}

		// Persistent properties are written under their storage names and read back; values equal to
		// their defaults are left out and come back as the defaults.
		[Fact]
		public void PersistentPropertiesSurviveASaveRoundTrip()
		{
			var session = NewGame.Start(fixture);
			fixture.Invoke(() =>
			{
				var professor = session.Professor;
				professor.Position = new Vector2(123.5f, 150f);
				professor.Effects = SpriteEffects.FlipHorizontally;
				professor.AllowInteraction = false;
				professor.Counter = 0;
				professor.DefaultWeapon = session.GetEntity<NineWitches.Items.Weapon>("Nambu");
				var node = Write(professor, "Position", "Effects", "AllowInteraction", "Counter", "DefaultWeapon");
				Assert.Equal("false", node.GetAttribute("AllowInteraction"));
				Assert.Equal("Nambu", node.GetAttribute("DefaultWeapon"));
				Assert.False(node.HasAttribute("Counter"));

				professor.Position = Vector2.Zero;
				professor.Effects = SpriteEffects.None;
				professor.AllowInteraction = true;
				professor.Counter = 5;
				professor.DefaultWeapon = null;
				Read(professor, node, "Position", "Effects", "AllowInteraction", "Counter", "DefaultWeapon");
				Assert.Equal(new Vector2(123.5f, 150f), professor.Position);
				Assert.Equal(SpriteEffects.FlipHorizontally, professor.Effects);
				Assert.False(professor.AllowInteraction);
				Assert.Equal(0, professor.Counter);
				Assert.Same(session.GetEntity("Nambu"), professor.DefaultWeapon);

				// AllowInteraction defaults to true: true is not written and an absent value restores true.
				professor.AllowInteraction = true;
				node = Write(professor, "AllowInteraction");
				Assert.False(node.HasAttribute("AllowInteraction"));
				professor.AllowInteraction = false;
				Read(professor, node, "AllowInteraction");
				Assert.True(professor.AllowInteraction);
			});
		}

		// The room camera follows the avatar and stops where the view would leave the room.
		[Fact]
		public void CameraFollowsTheAvatarWithinTheRoom()
		{
			var session = NewGame.Start(fixture);
			var camera = session.RoomCamera;
			fixture.Invoke(() =>
			{
				Assert.Same(session.Akiro, camera.Target);
				camera.Setup(640, 360, Vector2.Zero);
				session.Akiro.Position = new Vector2(250, 160);
			});
			Assert.True(fixture.StepUntil(() => camera.Position == new Vector2(250, 160), 300));

			// Near the left edge the view stops at half its width from the room's edge.
			fixture.Invoke(() => session.Akiro.Position = new Vector2(40, 160));
			Assert.True(fixture.StepUntil(() => camera.Position == new Vector2(160, 160), 300));
			Assert.True(camera.IsTargetFocused);
			Assert.Equal(new RectangleF(0, 70, 320, 180), camera.BoundingBox);
		}

		// A character walks to a point inside its walk area, and a point outside it takes the character
		// only to the edge of the area.
		[Fact]
		public void CharacterWalksToAPointWithinTheWalkArea()
		{
			var session = NewGame.Start(fixture);
			var professor = session.Professor;
			// On his own: as a group he would follow Akiro.
			fixture.Invoke(() => professor.TeamMode = TeamMode.Separate);
			Assert.True(fixture.Invoke(() => professor.MoveTo(new Vector2(250, 130))));
			Assert.True(fixture.StepUntil(() => !professor.IsMoving, 600));
			// Walks end within two pixels of the last waypoint.
			Assert.InRange(Vector2.Distance(new Vector2(250, 130), professor.Position), 0f, 2f);

			Assert.True(fixture.Invoke(() => professor.MoveTo(new Vector2(250, 40))));
			Assert.True(fixture.StepUntil(() => !professor.IsMoving, 600));
			Assert.InRange(Vector2.Distance(new Vector2(250, 120), professor.Position), 0f, 2f);
			Assert.True(fixture.Invoke(() => professor.WalkArea.Polygon.Contains(professor.Position, false)));
		}

		private static XmlElement Write(Entity entity, params string[] names)
		{
			var document = new XmlDocument();
			using (var writer = document.CreateNavigator().AppendChild())
			{
				writer.WriteStartElement("E");
				foreach (var name in names)
				{
					var (property, attribute) = Persistent(entity, name);
					PropertySerializer.Serialize(property, entity, attribute, writer);
				}

				writer.WriteEndElement();
			}

			return document.DocumentElement;
		}

		private static void Read(Entity entity, XmlElement node, params string[] names)
		{
			foreach (var name in names)
			{
				var (property, attribute) = Persistent(entity, name);
				PropertySerializer.Deserialize(property, entity, attribute, node);
			}
		}

		/// <summary>
		/// The property and its persistence attribute, own or inherited, as the session's save finds them.
		/// </summary>
		private static (PropertyInfo, PersistentPropertyBaseAttribute) Persistent(Entity entity, string name)
		{
			var property = entity.GetType().GetRuntimeProperty(name);
			PersistentPropertyBaseAttribute attribute = property.GetCustomAttribute<PersistentPropertyAttribute>();
			foreach (var inherited in entity.GetType().GetTypeInfo().GetCustomAttributesSafely<PersistentInheritedPropertyAttribute>())
			{
				if (inherited.PropertyName == name)
				{
					attribute = inherited;
				}
			}

			Assert.NotNull(attribute);
			return (property, attribute);
		}
	}
}
