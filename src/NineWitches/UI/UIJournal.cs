/*
 * Shows the player's goals as a paged notebook overlay that pauses play. On load, Prepare reads
 * the session's goals and packs them into pages of at most fifteen wrapped lines, sizing each goal
 * by wrapping it in the shared text sprite. The last viewed page is restored from the session and
 * saved back on unload. Each draw renders the notebook and arrow hints, then the current page's
 * text, which records where each goal's icon goes, then the check or question icons at those
 * spots. The page-turn bindings move the index and call Invalidate so the page counter is
 * refreshed.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TinyEngine;
using static NineWitches.ColorPalette;

namespace NineWitches.UI
{
	public sealed class UIJournal : HUDScene
	{
		public UIJournal ()
			: base (GameInputBinding.Close, HUDSceneSettings.PauseScene | HUDSceneSettings.Closeup | HUDSceneSettings.Background)
		{
		}

		#region Variables

		/// <summary>
		/// Shared Y coordinate for both page arrows, so they line up on either side of the
		/// notebook.
		/// </summary>
		private const int ArrowVerticalPosition = 120;
		/// <summary>
		/// Vertical step per wrapped line in DrawTexts: a goal wrapping to 2 lines moves the next
		/// goal down 14 units.
		/// </summary>
		private const int LineSpacing = 7;
		/// <summary>
		/// Line budget for one page, checked in JournalPage.AddGoal; it also sizes iconPositions.
		/// </summary>
		private const int linesPerPage = 15;
		/// <summary>
		/// Static hint controls for the page-turn inputs, shown beside the arrows only while a
		/// gamepad is connected and also polled in OnHandleInput.
		/// </summary>
		private static readonly UIControl
			nextPageBinding = new UIControl (GameInputBinding.NextJournalPage)
		{
			PivotOrigin = RectanglePoint.Left,
		},
			previousPageBinding = new UIControl (GameInputBinding.PreviousJournalPage)
		{
			PivotOrigin = RectanglePoint.Right,
		};
		private readonly ImageSprite
			background = new ImageSprite (NWGame.UIAtlas.JournalBack),
			checkMark = new ImageSprite (NWGame.UIAtlas.JournalCheckMarkIcon)
		{
			Color = JournalCheckMark,
			PivotOrigin = RectanglePoint.LeftTop,
			Scale = new Vector2 (0.25f)
		},
			journal = new ImageSprite (NWGame.UIAtlas.Notebook)
		{
			PivotOrigin = RectanglePoint.Top,
			Position = GameConfig.SafeArea.GetPoint (RectanglePoint.Top)
		},
			nextPageImage = new ImageSprite (NWGame.UIAtlas.JournalNextPage)
		{
			PivotOrigin = RectanglePoint.Left,
			Position = new Vector2 (237, ArrowVerticalPosition)
		},
			previousPageImage = new ImageSprite (NWGame.UIAtlas.JournalPreviousPage)
		{
			PivotOrigin = RectanglePoint.Right,
			Position = new Vector2 (87, ArrowVerticalPosition)
		},
			questionMark = new ImageSprite (NWGame.UIAtlas.JournalQuestionMarkIcon)
		{
			Color = JournalQuestionMark,
			PivotOrigin = RectanglePoint.LeftTop,
			Scale = new Vector2 (0.25f)
		};
		private readonly TextSprite
			pageNumberText = new TextSprite (SpriteFonts.Regular)
		{
			Color = JournalText,
			IsLocalizable = false,
			PivotOrigin = RectanglePoint.RightBottom,
			Scale = ScaleInfo.JournalPageNumber
		},
			text = new TextSprite (SpriteFonts.Regular)
		{
			Color = JournalText,
			MaximumWidth = 100,
			IsLocalizable = false,
			LineSpacing = 76,
			PivotOrigin = RectanglePoint.LeftTop,
			Scale = ScaleInfo.JournalText,
			Spacing = 2
		};
		/// <summary>
		/// Rebuilt from scratch by Prepare; CurrentPageIndex indexes into it.
		/// </summary>
		private readonly List<JournalPage> pages = new List<JournalPage> ();
		private readonly TriggerAnalogButton
			leftTrigger = new TriggerAnalogButton (AnalogButtonSide.Left)
		{
			AutoRepeatRate = 0
		},
			rightTrigger = new TriggerAnalogButton (AnalogButtonSide.Right)
		{
			AutoRepeatRate = 0
		};
		/// <summary>
		/// Small nudges applied in DrawIcons so each icon kind sits right against its goal text.
		/// </summary>
		private readonly Vector2
			checkMarkOffset = Vector2.Zero,
			questionMarkOffset = new Vector2 (1, 0);
		/// <summary>
		/// Filled by DrawTexts with one icon anchor per goal on the current page and read by
		/// DrawIcons in the same frame, so the text pass must run first.
		/// </summary>
		private Vector2[] iconPositions;
		private Vector2 textPadding = new Vector2 (5, 0);

		/// <summary>
		/// Gets the index of the current page displayed in the journal.
		/// </summary>
		public int CurrentPageIndex { get; private set; }

		/// <summary>
		/// Both page flags report false when there are no pages, which hides both arrows and blocks
		/// paging input.
		/// </summary>
		public bool HasNextPage
		{
			get { return pages.Count > 0 && CurrentPageIndex < pages.Count - 1; }
		}

		public bool HasPreviousPage
		{
			get { return pages.Count > 0 && CurrentPageIndex > 0; }
		}

		/// <summary>
		/// Null when no goals were loaded, even if the index was clamped to 0; OnDraw then skips
		/// the text and icon passes.
		/// </summary>
		private JournalPage CurrentPage
		{
			get { return pages.Count == 0 || CurrentPageIndex < 0 ? null : pages[CurrentPageIndex]; }
		}

		#endregion

		#region Methods

		#region Journal Page

		/// <summary>
		/// Snapshot of one goal as shown in the journal, with its wrapped height measured once at
		/// creation.
		/// </summary>
		private sealed class JournalGoal
		{
			public JournalGoal (Goal goal, TextSprite renderTarget)
			{
				DisplayText = TextRepository.GetValue (TextRepositoryHelper.EncodeGoalId (goal.Id));
				// Multi-step goals get a progress suffix; a goal at step 2 of 3 ends with "
				// [2/3]", while single-step goals get none.
				if (goal.TotalSteps > 1)
					DisplayText += $" [{goal.CurrentStep}/{goal.TotalSteps}]";

				IsCompleted = goal.IsCompleted;
				IsSubGoal = goal.IsSubGoal;

				// Writes the text into the shared journal sprite only to read back how many lines
				// it wraps to under the journal's width and font settings; DrawTexts sets the
				// sprite's text again before drawing.
				renderTarget.Text = DisplayText;
				LineCount = renderTarget.LineCount;
			}

			internal string DisplayText { get; private set; }
			public bool IsCompleted { get; private set; }
			public bool IsSubGoal { get; private set; }
			internal int LineCount { get; private set; }
		}

		private sealed class JournalPage
		{
			/// <summary>
			/// Accepts the goal only if it fits the remaining line budget and reports false
			/// otherwise so the caller can open a new page. With goals of 6, 6 and 4 lines, the
			/// first two fill 12 lines and the third would reach 16, so it is refused.
			/// </summary>
			public bool AddGoal (Goal goal, TextSprite renderTarget)
			{
				var g = new JournalGoal (goal, renderTarget);
				if (LineCount + g.LineCount <= linesPerPage)
				{
					goals.Add (g);
					// Refreshes the array view after each accepted goal so drawing code can
					// iterate a plain array.
					Goals = goals.ToArray ();

					LineCount += g.LineCount;
					return true;
				}

				return false;
			}

			public JournalGoal[] Goals { get; private set; }
			public int LineCount { get; private set; }
			private readonly List<JournalGoal> goals = new List<JournalGoal> ();
		}

		#endregion

		#region HUDScene Overrides

		/// <summary>
		/// Draws in its own point-sampled batch, separate from the linearly sampled text batch,
		/// using positions DrawTexts recorded this frame.
		/// </summary>
		private void DrawIcons (GameTime gameTime)
		{
			SpriteBatchHelper.Begin (SpriteBatchCamera.UI, SamplerState.PointClamp);
			for (var i = 0; i < CurrentPage.Goals.Length; i++)
			{
				var icon = CurrentPage.Goals[i].IsCompleted ? checkMark : questionMark;
				icon.Position = iconPositions[i].Round (0) + (CurrentPage.Goals[i].IsCompleted ? checkMarkOffset : questionMarkOffset);
				icon.Draw (gameTime);
			}
			SpriteBatchHelper.End ();
		}

		private void DrawJournal (GameTime gameTime)
		{
			SpriteBatchHelper.Begin (SpriteBatchCamera.UI, SamplerState.PointClamp);
			background.Draw (gameTime);
			journal.Draw (gameTime);
			if (HasPreviousPage)
			{
				previousPageImage.Draw (gameTime);
				if (NWGame.IsPlayerGamePadConnected)
					previousPageBinding.Draw (gameTime);
			}
			if (HasNextPage)
			{
				nextPageImage.Draw (gameTime);
				if (NWGame.IsPlayerGamePadConnected)
					nextPageBinding.Draw (gameTime);
			}
			SpriteBatchHelper.End ();
		}

		/// <summary>
		/// Lays out each goal from a fixed top-left origin of (107, 25), drawing the text and
		/// saving the icon anchor as it goes.
		/// </summary>
		private void DrawTexts (GameTime gameTime)
		{
			SpriteBatchHelper.Begin (SpriteBatchCamera.UI, SamplerState.LinearClamp);
			var position = new Vector2 (107, 25);
			// Chinese and Japanese font sets are nudged down one unit.
			if (SpriteFonts.CurrentSet == FontSet.Chinese || SpriteFonts.CurrentSet == FontSet.Japanese)
				position.Y += 1;

			for (var i = 0; i < CurrentPage.Goals.Length; i++)
			{
				if (CurrentPage.Goals[i] == null) break;

				// Goals start 5 units right of the origin; sub-goals get the padding twice, so a
				// goal at X 112 has its sub-goal at X 117.
				text.Position = position + textPadding;
				if (CurrentPage.Goals[i].IsSubGoal)
					text.PositionX += textPadding.X;


				text.Text = CurrentPage.Goals[i].DisplayText;
				text.Draw (gameTime);

				// The icon anchor is the text's top-left corner pulled back by the padding and
				// down one unit, so the icon sits just left of the text.
				iconPositions[i] = text.BoundingBox.GetPoint (RectanglePoint.LeftTop) - textPadding + Vector2.UnitY;
				position.Y += LineSpacing * text.LineCount;
			}

			if (CurrentPage != null)
				pageNumberText.Draw (gameTime);
			SpriteBatchHelper.End ();
		}

		/// <summary>
		/// Rebuilds the page list from the session's current goals, filling pages in order and
		/// starting a new page whenever a goal no longer fits.
		/// </summary>
		private void Prepare ()
		{
			pages.Clear ();

			var goals = NWGame.Session.GetGoals ();
			if (goals.Length == 0)
				return;

			var page = new JournalPage ();
			pages.Add (page);
			foreach (var g in goals)
				if (!page.AddGoal (g, text))
				{
					page = new JournalPage ();
					pages.Add (page);
					page.AddGoal (g, text);
				}
		}

		protected override void OnDraw (GameTime gameTime)
		{
			DrawJournal (gameTime);
			if (CurrentPage != null)
			{
				DrawTexts (gameTime);
				DrawIcons (gameTime);
			}

			base.OnDraw (gameTime);
		}

		/// <summary>
		/// Previous is checked before next, so at most one page turn happens per call; a handled
		/// turn plays the page sound and keeps the input from reaching the base scene.
		/// </summary>
		protected override InputHandleResult OnHandleInput (GameTime gameTime)
		{
			if (HasPreviousPage && previousPageBinding.InputBinding.IsPressed (NWGame.PlayerIndex))
			{
				SoundHelper.Play (SoundCueName.TurnPage);
				PreviousPage ();
				return InputHandleResult.Handled;
			}

			if (HasNextPage && nextPageBinding.InputBinding.IsPressed (NWGame.PlayerIndex))
			{
				SoundHelper.Play (SoundCueName.TurnPage);
				NextPage ();
				return InputHandleResult.Handled;
			}

			return base.OnHandleInput (gameTime);
		}

		protected override void OnInvalidate ()
		{
			base.OnInvalidate ();
			// Pins the counter 6 units left of and 15 units above the notebook's bottom-right
			// corner.
			pageNumberText.Position = journal.BoundingBox.GetPoint (RectanglePoint.RightBottom, -6, -15);
			// Page index 1 of 5 pages reads "2/5"; with no pages the counter is cleared.
			pageNumberText.Text = pages.Count < 1 ? null : $"{CurrentPageIndex + 1}/{pages.Count}";
		}

		/// <summary>
		/// Order matters here: font scaling is applied before Prepare so that goals are measured
		/// with the final text settings, and iconPositions is created before any draw can use it.
		/// </summary>
		protected override void OnLoadContent ()
		{
			base.OnLoadContent ();

			textPadding = new Vector2 (5, 0);
			pageNumberText.Scale = ScaleInfo.JournalPageNumber * SpriteFonts.ScaleFactor;
			text.Scale = ScaleInfo.JournalText * SpriteFonts.ScaleFactor;
			text.LineSpacing = SpriteFonts.JournalLineSpacing;

			previousPageBinding.Position = previousPageImage.BoundingBox.GetPoint
				(RectanglePoint.Left, -2, 0);
			nextPageBinding.Position = nextPageImage.BoundingBox.GetPoint
				(RectanglePoint.Right, 2, 0);

			Prepare ();

			iconPositions = new Vector2[linesPerPage];
			Invalidate ();
			// Restores the last viewed page, clamped to the current page count; 3 pages and a
			// saved index of 7 open page 3. The second Invalidate refreshes the counter for the
			// restored index.
			CurrentPageIndex = MathHelper.Clamp (NWGame.Session.Akiro.JournalObjectIndex, 0, pages.Count - 1);

			Invalidate ();
			SoundHelper.Play (SoundCueName.ItemOut);
		}

		protected override void OnUnloadContent ()
		{
			// Stores the viewed page so the next opening returns to it; skipped when no session
			// exists.
			if(NWGame.Session != null)
				NWGame.Session.Akiro.JournalObjectIndex = CurrentPageIndex;

			base.OnUnloadContent ();
		}

		protected override void OnUpdate (GameTime gameTime)
		{
			pageNumberText.Update (gameTime);
			previousPageBinding.Update (gameTime);
			nextPageBinding.Update (gameTime);

			leftTrigger.Update (gameTime);
			rightTrigger.Update (gameTime);
			base.OnUpdate (gameTime);
		}
		#endregion

		#region Journal Specific Methods

		/// <summary>
		/// Advances only while a later page exists and returns whether it moved; Invalidate keeps
		/// the page counter in step.
		/// </summary>
		public bool NextPage ()
		{
			if (CurrentPageIndex < pages.Count - 1)
			{
				CurrentPageIndex++;
				Invalidate ();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Mirror of NextPage: steps back only above the first page and reports whether it moved.
		/// </summary>
		public bool PreviousPage ()
		{
			if (CurrentPageIndex > 0)
			{
				CurrentPageIndex--;
				Invalidate ();
				return true;
			}

			return false;
		}
		#endregion
		#endregion
	}
}
