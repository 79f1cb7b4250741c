/*
 * Owns the game's on-screen UI pieces and drives them each frame. Some pieces are exposed as
 * properties and the rest are private. OnUpdate advances a fixed set of components every frame,
 * and OnDraw draws a subset of them according to session state. The Show methods set up a shared
 * component and push it as a scene, so each call overwrites whatever that component held before.
 * Drawing and several Show methods read the global NWGame.Session, so a session must exist before
 * this HUD is updated or drawn.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NineWitches.Props;
using TinyEngine;

namespace NineWitches.UI
{
    /// <summary>
    /// Root in charge of drawing and updating on-screen menus.
    /// </summary>
    public sealed class HUD : UIComponent
    {
        private readonly BackgroundShade backgroundShade = new BackgroundShade();
        /// <summary>
        /// Drawn only while bloodVignetteTween is running, so the vignette is invisible until
        /// ShowBloodVignette starts the fade.
        /// </summary>
        private readonly ImageSprite bloodVignette = new ImageSprite(NWGame.UIAtlas.BloodVignette);
        /// <summary>
        /// One tween instance is reused, and ShowBloodVignette restarts it from the beginning on
        /// each call.
        /// </summary>
        private readonly ColorTween bloodVignetteTween = new ColorTween();
        private readonly UICloseupImageScene closeUp = new UICloseupImageScene();
        private readonly UIJournal journalScene = new UIJournal();
        private readonly UIPassports passportsScene = new UIPassports();
        /// <summary>
        /// Bottom-aligned with smaller padding, which sets it apart from the top-aligned Message
        /// property.
        /// </summary>
        private readonly UIMessage pickupMessage = new UIMessage { Alignment = UIMessageAlignment.Bottom, VerticalPadding = 11 };
        private readonly UIReliquary reliquaryScene = new UIReliquary();
        private readonly UISpeechBubble speechBubble = new UISpeechBubble();
        private readonly AnimatedSprite suggestibleSymbol = new AnimatedSprite { Atlas = NWGame.UIAtlas, PivotOrigin = RectanglePoint.Bottom };
        private readonly UITeamStatus teamStatus = new UITeamStatus();
        private readonly UITelephone telephoneScene = new UITelephone();
        private readonly UITutorialPopup tutorialPopup = new UITutorialPopup();
        private readonly UIWeaponsStatus weaponStatus = new UIWeaponsStatus();

        /// <summary>
        /// Initializes a new instance of <see cref="HUD"/> class.
        /// </summary>
        public HUD()
        {
            // Adds the frames under an empty animation name, so this is the sprite's only
            // animation.
            AnimationFrameCollection frames = suggestibleSymbol.Animations.Add(string.Empty).Frames;
            frames.AddSequence("SuggestibleSymbol", 500, 1, 4, "00");

            // Fades the symbol's color between 60% and 30% white with a cubic ease over 500 ms.
            ColorTween CreateSymbolTween() => ColorTween.StartNew(
                TweenStyle.CubicEaseInOut,
                Color.White * 0.6f,
                Color.White * 0.3f,
                500,
                -1);
            suggestibleSymbol.Tweens.ColorTween = CreateSymbolTween();
        }

        /// <summary>
        /// Gets the target avatar menu.
        /// </summary>
        public UIAvatarMenu AvatarMenu { get; } = new UIAvatarMenu();

        /// <summary>
        /// Gets the help popup.
        /// </summary>
        public UIControlHelp ControlHelp { get; } = new UIControlHelp();

        /// <summary>
        /// Gets the inventory.
        /// </summary>
        public UIInventory Inventory { get; } = new UIInventory();

        /// <summary>
        /// Gets or sets a value indicating whether the menu is visible.
        /// </summary>
        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// Gets the message.
        /// </summary>
        public UIMessage Message { get; } = new UIMessage { Alignment = UIMessageAlignment.Top, VerticalPadding = 16 };

        /// <summary>
        /// Gets the noise message.
        /// </summary>
        public UINoiseMessage NoiseMessage { get; } = new UINoiseMessage();

        /// <summary>
        /// Gets the option menu.
        /// </summary>
        public UIOptionMenu OptionMenu { get; } = new UIOptionMenu();

        /// <summary>
        /// Gets the pillarbox.
        /// </summary>
        public UIPillarbox Pillarbox { get; } = new UIPillarbox();

        /// <summary>
        /// Gets the prompt.
        /// </summary>
        public UIPrompt Prompt { get; } = new UIPrompt();

        /// <summary>
        /// Gets the subtitle.
        /// </summary>
        public UISubtitle Subtitle { get; } = new UISubtitle();

        /// <inheritdoc/>
        protected override void OnDraw(GameTime gameTime)
        {
            // Uses its own sprite batch, so it is drawn before and separately from every other HUD
            // element.
            if (bloodVignetteTween.IsRunning)
            {
                SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);
                bloodVignette.Draw(gameTime);
                SpriteBatchHelper.End();
            }

            // Messages and subtitles show when the session scene is active or the current scene is
            // not a background scene.
            if (NWGame.Session.IsSceneActive || !TinyGame.Instance.CurrentScene.IsBackground)
            {
                ControlHelp.Draw(gameTime);
                Message.Draw(gameTime);
                Subtitle.Draw(gameTime);

                // The pickup message is suppressed while the inventory scene is active;
                // ShowInventory also hides it immediately.
                if (!Inventory.IsSceneActive)
                {
                    pickupMessage.Draw(gameTime);
                }
            }

            // Everything below needs interactions to be allowed, while the messages drawn above
            // still show when they are not.
            if (!NWGame.Session.AllowInteractions)
            {
                return;
            }

            // The same scene condition is tested again because the early return sits between the
            // two groups.
            if (NWGame.Session.IsSceneActive || !TinyGame.Instance.CurrentScene.IsBackground)
            {
                teamStatus.Draw(gameTime);

                // The noise message is drawn only when there is a current avatar.
                if (NWGame.Session.Avatar != null)
                {
                    NoiseMessage.Draw(gameTime);
                }

                if (NWGame.Session.IsCombatInProgress)
                {
                    weaponStatus.Draw(gameTime);
                }

                Prompt.Draw(gameTime);

                // The avatar menu needs the session scene itself to be active and is skipped while
                // a pickup message is on screen.
                if (NWGame.Session.IsSceneActive && !pickupMessage.IsVisible)
                {
                    AvatarMenu.Draw(gameTime);
                }
            }
        }

        /// <inheritdoc/>
        protected override void OnInvalidate()
        {
            // Invalidation goes only to the avatar menu and the prompt; other children are not
            // invalidated here.
            AvatarMenu.Invalidate();
            Prompt.Invalidate();
        }

        /// <inheritdoc/>
        protected override void OnUpdate(GameTime gameTime)
        {
            // The suggestible symbol's animation and tween advance only on the Astral plane and
            // stay frozen elsewhere.
            if (NWGame.Session.CurrentPlane == Plane.Astral)
            {
                suggestibleSymbol.Update(gameTime);
            }

            // These children update every frame whether or not OnDraw draws them. The pushed
            // scenes (journal, passports, reliquary, closeup image, speech bubble, telephone,
            // tutorial, inventory, option menu) are not updated here.
            weaponStatus.Update(gameTime);
            backgroundShade.Update(gameTime);
            bloodVignette.Update(gameTime);
            AvatarMenu.Update(gameTime);
            Pillarbox.Update(gameTime);
            Prompt.Update(gameTime);
            Message.Update(gameTime);
            Subtitle.Update(gameTime);
            pickupMessage.Update(gameTime);
            NoiseMessage.Update(gameTime);
            ControlHelp.Update(gameTime);
            teamStatus.Update(gameTime);
        }

        /// <summary>
        /// Positions and draws the shared symbol without opening or closing a sprite batch, unlike
        /// the drawing blocks in OnDraw.
        /// </summary>
        public void DrawSuggestibleSymbol(GameTime gameTime, Vector2 position)
        {
            suggestibleSymbol.Position = position;
            suggestibleSymbol.Draw(gameTime);
        }

        /// <summary>
        /// Hides the pickup message.
        /// </summary>
        /// <param name="immediate">A value indicating whether the message should be hidden immediately.</param>
        public void HidePickupMessage(bool immediate) => pickupMessage.Hide(immediate);

        /// <summary>
        /// Gets a value indicating whether the pickup message is visible.
        /// </summary>
        public bool IsPickupMessageVisible => pickupMessage.IsVisible;

        /// <summary>
        /// Shows the blood vignette effect.
        /// </summary>
        public void ShowBloodVignette()
        {
            // Restarts the fade from 90% white to transparent over 400 ms with a quadratic
            // ease-in, then attaches it to the sprite.
            bloodVignetteTween.Start(
                TweenStyle.QuadraticEaseIn,
                Color.White * 0.9f,
                Color.Transparent,
                400);
            bloodVignette.Tweens.ColorTween = bloodVignetteTween;
        }

        /// <summary>
        /// Shows the given closeup scene.
        /// </summary>
        public HUDScene ShowCloseUp(Closeup closeUp)
        {
            // Avatars in a room stop moving before any closeup is chosen, even for a value that
            // returns null.
            foreach (PlayerCharacter avatar in NWGame.Session.Avatars)
            {
                if (avatar.IsInRoom)
                {
                    avatar.StopMoving();
                }
            }

            // An unlisted Closeup value pushes nothing and returns null, so callers must allow for
            // a null result.
            switch (closeUp)
            {
                case Closeup.Journal:
                    journalScene.PushScene();
                    return journalScene;

                case Closeup.Passports:
                    passportsScene.PushScene();
                    return passportsScene;

                case Closeup.Reliquary:
                    reliquaryScene.PushScene();
                    return reliquaryScene;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Shows the given closeup image using image.
        /// </summary>
        /// <param name="image">The image to display.</param>
        public void ShowCloseupImage(AtlasImage image)
        {
            // A single closeup scene is reused, so its image is replaced before each push.
            closeUp.Image = image;
            closeUp.PushScene();
        }

        /// <summary>
        /// Static, with a new HUDScene built on every call. With both flags false the settings stay
        /// at the default value with no flags.
        /// </summary>
        public static void ShowEmptyScene(GameInputBinding inputBinding, bool backgroundShade, bool hideButton)
        {
            HUDSceneSettings settings = default;

            if (backgroundShade)
            {
                settings |= HUDSceneSettings.BackgroundShade;
            }

            if (hideButton)
            {
                settings |= HUDSceneSettings.NoButton;
            }

            var scene = new HUDScene(inputBinding, settings);
            scene.PushScene();
        }

        /// <summary>
        /// Shows the inventory menu.
        /// </summary>
        public void ShowInventory()
        {
            // The pickup message is hidden at once before the inventory is pushed, so it does not
            // wait to fade out.
            pickupMessage.Hide(true);
            TinyGame.Instance.PushScene(Inventory);
            SoundHelper.Play(SoundCueName.OpenUIWindowSmall);
        }

        /// <summary>
        /// Shows the given option menu block using the specified title.
        /// </summary>
        public void ShowOptionMenu(string title)
        {
            // Does nothing when no option block is set, and the title is assigned only when the
            // menu is actually pushed.
            if (OptionMenu.CurrentBlock != null)
            {
                OptionMenu.Title = title;
                OptionMenu.PushScene();
            }
        }

        /// <summary>
        /// Shows a pickup message for the given inventory object.
        /// </summary>
        public void ShowPickupMessage(InventoryObject inventoryObject, string text)
        {
            // Throws for a null object before any image lookup.
            if (inventoryObject == null)
            {
                throw new System.ArgumentNullException(nameof(inventoryObject));
            }

            // Falls back to Name when AltImageName is null or empty. For example, Name "Lamp" with
            // no alt image looks up "Lamp-NoMask".
            string imageName = string.IsNullOrEmpty(inventoryObject.AltImageName)
                ? inventoryObject.Name
                : inventoryObject.AltImageName;

            pickupMessage.Show(text, 2500, NWGame.UIAtlas.GetImage(imageName + "-NoMask"), Vector2.One);
            SoundHelper.Play(SoundCueName.PickupInventoryObject);
        }

        /// <summary>
        /// Passes a null talk animation name to the full overload.
        /// </summary>
        public void ShowSpeechBubble(InteractiveThing emitter, string text, SpeechBubbleKind bubbleKind)
        {
            ShowSpeechBubble(emitter, text, bubbleKind, null);
        }

        public void ShowSpeechBubble(InteractiveThing emitter, string text, SpeechBubbleKind bubbleKind, string talkAnimationName)
        {
            // One shared bubble is reconfigured for each call. It is pushed through
            // TinyGame.Instance.PushScene rather than through a PushScene method of its own.
            speechBubble.Emitter = emitter;
            speechBubble.Text = text;
            speechBubble.BubbleKind = bubbleKind;
            speechBubble.TalkAnimationName = talkAnimationName;
            TinyGame.Instance.PushScene(speechBubble);
        }

        /// <summary>
        /// Shows the telephone menu.
        /// </summary>
        public void ShowTelephone(Telephone telephone, bool allowInteraction)
        {
            // The telephone scene is set up before it is pushed, so its content can use these
            // values.
            telephoneScene.AllowInteraction = allowInteraction;
            telephoneScene.LinkedTelephone = telephone;
            telephoneScene.PushScene();
        }

        /// <summary>
        /// Shows the given tutorial popup.
        /// </summary>
        /// <param name="content">The tutorial content to display in the popup.</param>
        public void ShowTutorialPopup(TutorialStep content)
        {
            // The tutorial step is assigned before the shared popup is pushed.
            tutorialPopup.Step = content;
            tutorialPopup.PushScene();
        }
    }
}
