using Microsoft.Xna.Framework.Content;
using static SylaTo.PlatformBridge;
using System;
using System.Collections.ObjectModel;
using TinyEngine;

namespace NineWitches
{
  /// <summary>
  /// Represents a texture atlas for the game UI.
  /// </summary>
  public sealed class UIAtlas : Atlas
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="UIAtlas"/> class.
    /// </summary>
    /// <param name="content">The <see cref="ContentManager"/> instance that was used to create this atlas's texture.</param>
    public UIAtlas(ContentManager content)
      : base(content, PathInfo.EncodeAtlasPath("UI"), false)
    {
      // Each property is filled by looking its name up in the atlas, so every key string here has
      // to match a region name in the "UI" atlas exactly; renaming a property does not rename its
      // region.
      ActiveSaveSlot = this["ActiveSaveSlot"];
      AkiroLookingDown = this["AkiroLookingDown"];
      AvatarMarkerBlue = this["AvatarMarkerBlue"];
      AvatarMarkerGreen = this["AvatarMarkerGreen"];
      AvatarMarkerRed = this["AvatarMarkerRed"];
      AvatarMarkerYellow = this["AvatarMarkerYellow"];
      AvatarMarkerWhite = this["AvatarMarkerWhite"];
      BackgroundBlue = this["BackgroundBlue"];
      BackgroundWood = this["BackgroundWood"];
      BloodVignette = this["BloodVignette"];
      BottomLayerShade = this["BottomLayerShade"];
      ButtonBackLeft = this["ButtonBackLeft"];
      ButtonBackRight = this["ButtonBackRight"];
      ButtonLeftArrow = this["ButtonLeftArrow"];
      ButtonRightArrow = this["ButtonRightArrow"];
      ChapterOrnament = this["ChapterOrnament"];
      DeviceSelector = this["DeviceSelector"];
      EmptySaveSlot = this["EmptySaveSlot"];
      HelpProfessorIcon = this["HelpProfessorIcon"];
      HealthIcon = this["HealthIcon"];
      // The five health images are stored from full to empty, so index 0 is 100 and index 4 is 0;
      // code that picks an icon by index depends on this order.
      HealthIcons = CreateReadOnlyCollection
      (
        this["Health100"],
        this["Health75"],
        this["Health50"],
        this["Health25"],
        this["Health0"]
      );
      IdeaIcon = this["IdeaIcon"];
      // The four frame corners go clockwise from the top left (LT, RT, RB, LB), and callers that
      // index into InteractionFrame depend on that order.
      InteractionFrame = CreateReadOnlyCollection(this["InteractionFrameLT"], this["InteractionFrameRT"], this["InteractionFrameRB"], this["InteractionFrameLB"]);
      InventoryContainer = this["InventoryContainer"];
      InventoryLeftArrow = this["InventoryLeftArrow"];
      InventoryLeftArrowOn = this["InventoryLeftArrowOn"];
      InventoryMessageContainer = this["InventoryMessageContainer"];
      InventoryPageBullet = this["InventoryPageBullet"];
      InventoryPageBulletEmpty = this["InventoryPageBulletEmpty"];
      InventoryRightArrow = this["InventoryRightArrow"];
      InventoryRightArrowOn = this["InventoryRightArrowOn"];
      InventorySelectionMark = this["InventorySelectionMark"];
      InventorySlotGlow = this["InventorySlotGlow"];
      InventorySlotSelector = this["InventorySlotSelector"];
      JournalBack = this["JournalBack"];
      JournalCheckMarkIcon = this["JournalCheckMarkIcon"];
      JournalUpdatedIcon = this["JournalUpdatedIcon"];
      JournalIcon = this["JournalIcon"];
      JournalNextPage = this["JournalNextPage"];
      JournalQuestionMarkIcon = this["JournalQuestionMarkIcon"];
      JournalPreviousPage = this["JournalPreviousPage"];
      MenuButtonLeftOrnament = this["MenuButtonLeftOrnament"];
      MenuButtonRightOrnament = this["MenuButtonRightOrnament"];
      MessageBoxBottom = this["MessageBoxBottom"];
      // The message box corners use the same clockwise order from the top left as
      // InteractionFrame.
      MessageBoxCorners = CreateReadOnlyCollection(this["MessageBoxLT"], this["MessageBoxRT"], this["MessageBoxRB"], this["MessageBoxLB"]);
      MessageBoxOptionOrnament = this["MessageBoxOptionOrnament"];
      MessageBoxTop = this["MessageBoxTop"];
      Notebook = this["Notebook"];
      PageBulletEmpty = this["PageBulletEmpty"];
      PageBulletFull = this["PageBulletFull"];
      PassportsCloseUp = this["PassportsCloseUp"];
      Pillarbox = this["Pillarbox"];
      ProhibitionIcon = this["ProhibitionIcon"];
      PromptArrowDown = this["PromptArrowDown"];
      PromptArrowUp = this["PromptArrowUp"];
      PromptBackground = this["PromptBackground"];
      PromptLateralArrow = this["PromptLateralArrow"];
      OptionBullet = this["OptionBullet"];
      SaveIcon = this["SaveIcon"];
      SaveSlots = this["SaveSlots"];
      // The screenshot images come from numbered regions built from the "Screenshot" prefix and
      // the range 1 to 9, so adding a screenshot means changing both the atlas and these bounds.
      Screenshots = this.CreateReadOnlyCollection("Screenshot", 1, 9);
      SingleFontShadow = this["SingleFontShadow"];
      SiteGlow = this["SiteGlow"];
      SlideVignette = this["SlideVignette"];
      SpeechBubbleCloseArrow = this["SpeechBubbleCloseArrow"];
      SpeechBubblePipe = this["SpeechBubblePipe"];
      TutorialPopup = this["TutorialPopup"];
      WarningIcon = this["WarningIcon"];
    }

    /// <summary>
    /// Gets the save slot that contains the save with which the game was currently loaded with.
    /// This image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage ActiveSaveSlot { get; private set; }

    /// <summary>
    /// Gets image of Akiro Miles, except he's looking down and not smiling.
    /// This image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage AkiroLookingDown { get; private set; }

    /// <summary>
    /// Gets the image for a blue avatar marker. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage AvatarMarkerBlue { get; private set; }

    /// <summary>
    /// Gets the image for a green avatar marker. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage AvatarMarkerGreen { get; private set; }

    /// <summary>
    /// Gets the image for a red avatar marker. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage AvatarMarkerRed { get; private set; }

    /// <summary>
    /// Gets the image for a yellow avatar marker. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage AvatarMarkerYellow { get; private set; }
    /// <summary>
    /// Gets the image for a white avatar marker. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage AvatarMarkerWhite { get; private set; }

    /// <summary>
    /// Gets the UI's blue background. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage BackgroundBlue { get; private set; }

    /// <summary>
    /// Gets the UI's wood background. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage BackgroundWood { get; private set; }

    /// <summary>
    /// Gets the red vignette for blood effect use. The image does not get loaded from the atlas
    /// and serves solely as a way to access the region that defines it.
    /// </summary>
    public AtlasImage BloodVignette { get; private set; }

    /// <summary>
    /// Gets the image for the comic book layer shade. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage BottomLayerShade { get; private set; }

    /// <summary>
    /// Gets the back button left side art. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage ButtonBackLeft { get; private set; }

    /// <summary>
    /// Gets the back button right side art. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage ButtonBackRight { get; private set; }

    /// <summary>
    /// Gets the left arrow image. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage ButtonLeftArrow { get; private set; }

    /// <summary>
    /// Gets the right arrow image. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage ButtonRightArrow { get; private set; }

    /// <summary>
    /// Gets the small diamond ornament for chapter panels. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage ChapterOrnament { get; private set; }

    /// <summary>
    /// Gets the device selector's image, which allows the player to change input devices. 
    /// The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage DeviceSelector { get; private set; }

    /// <summary>
    /// Gets the image for an empty save slot. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage EmptySaveSlot { get; private set; }

    /// <summary>
    /// Gets a gamepad or keyboard label image that reflects the currently active device.
    /// </summary>
    public AtlasImage GetInputBindingImage(InputBinding binding, bool forceBindingName)
    {
      // The binding is read on every branch below, so a null binding is rejected before either
      // branch runs.
      if (binding == null)
        throw new ArgumentNullException(nameof(binding));

      // The region id is the device prefix followed by a label, so every prefix and label pair has
      // to exist as a region in the atlas.
      string id;
      if (NWGame.Instance.ActiveDevice == InputDevice.Gamepad)
      {
        // On a gamepad the prefix is the pad style name. An empty binding, or a caller that forces
        // it, uses the binding's name in place of the button name.
        id = GameBridge.GamePadStyle.ToString() + (binding.IsEmpty | forceBindingName ? binding.Name : binding.Button.ToString());
      }
      else
      {
        // With any device other than a gamepad the keyboard prefix is used, and the same rule
        // picks the binding's name over the key name.
        id = "Keyboard" + (binding.IsEmpty | forceBindingName ? binding.Name : binding.Key.ToString());
      }
      return GetImage(id);
    }

    /// <summary>
    /// Gets the help professor icon, which shows up in the <see cref="InventoryObject"/>s page.
    /// The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage HelpProfessorIcon { get; private set; }

    /// <summary>
    /// Gets the image for the health icon. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage HealthIcon { get; private set; }

    /// <summary>
    /// Gets a read-only collection of images depicting Akiro's health status. The images do not get loaded from the atlas and serve solely
    /// as a way to access the regions that define them.
    /// </summary>
    public ReadOnlyCollection<AtlasImage> HealthIcons { get; private set; }

    /// <summary>
    /// Gets the idea icon. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage IdeaIcon { get; private set; }

    /// <summary>
    /// Gets the read-only collection of images that form the interaction frame.
    /// The images do not get loaded from the atlas and serve solely
    /// as a way to access the regions that define them.
    /// </summary>
    public ReadOnlyCollection<AtlasImage> InteractionFrame { get; private set; }

    /// <summary>
    /// Gets the image for the inventory container. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage InventoryContainer { get; private set; }

    /// <summary>
    /// Gets the image for the inventory's off left arrow. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage InventoryLeftArrow { get; private set; }

    /// <summary>
    /// Gets the image for the inventory's on left arrow. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage InventoryLeftArrowOn { get; private set; }

    /// <summary>
    /// Gets the image for the inventory message container. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage InventoryMessageContainer { get; private set; }

    /// <summary>
    /// Gets the filled image for the inventory's page bullet. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage InventoryPageBullet { get; private set; }

    /// <summary>
    /// Gets the empty image for the inventory's page bullet. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage InventoryPageBulletEmpty { get; private set; }

    /// <summary>
    /// Gets the image for the inventory's off right arrow. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage InventoryRightArrow { get; private set; }

    /// <summary>
    /// Gets the image for the inventory's on right arrow. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage InventoryRightArrowOn { get; private set; }

    /// <summary>
    /// Gets the inventory slot selection mark. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage InventorySelectionMark { get; private set; }

    /// <summary>
    /// Gets the image for the inventory slot's glow. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage InventorySlotGlow { get; private set; }

    /// <summary>
    /// Gets the image for the inventory slot's selector. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage InventorySlotSelector { get; private set; }

    /// <summary>
    /// Gets the journal's back image. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage JournalBack { get; private set; }

    /// <summary>
    /// Gets the check mark image for completed journal tasks. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage JournalCheckMarkIcon { get; private set; }

    /// <summary>
    /// Gets the icon image for journal's updated tab. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage JournalUpdatedIcon { get; private set; }

    /// <summary>
    /// Gets the icon image for unknown journal tabs. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage JournalIcon { get; private set; }

    /// <summary>
    /// Gets the journal's next page image. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage JournalNextPage { get; private set; }

    /// <summary>
    /// Gets the brown question mark image for unfinished journal tasks. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage JournalQuestionMarkIcon { get; private set; }

    /// <summary>
    /// Gets the journal's previous page image. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage JournalPreviousPage { get; private set; }
    /// <summary>
    /// Gets the left ornament image of menu buttons in focus. The image does not get loaded 
    /// from the atlas and serves solely as a way to access the region that defines it.
    /// </summary>
    public AtlasImage MenuButtonLeftOrnament { get; private set; }

    /// <summary>
    /// Gets the right ornament image of menu buttons in focus. The image does not get loaded 
    /// from the atlas and serves solely as a way to access the region that defines it.
    /// </summary>
    public AtlasImage MenuButtonRightOrnament { get; private set; }

    /// <summary>
    /// Gets the image for the message box's bottom side. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage MessageBoxBottom { get; private set; }

    /// <summary>
    /// Gets the read-only collection of images that form the corners of the message box.
    /// The images do not get loaded from the atlas and serve solely
    /// as a way to access the regions that define them.
    /// </summary>
    public ReadOnlyCollection<AtlasImage> MessageBoxCorners { get; private set; }

    /// <summary>
    /// Gets the image for the message box's option ornament. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage MessageBoxOptionOrnament { get; private set; }

    /// <summary>
    /// Gets the image for the message box's top side. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage MessageBoxTop { get; private set; }

    /// <summary>
    /// Gets the Mira's notebook image, which is used in the astral plane. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage Notebook { get; private set; }

    /// <summary>
    /// Gets the image for a option bullet. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage OptionBullet { get; private set; }

    /// <summary>
    /// Gets the image for the read only page's empty bullet. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage PageBulletEmpty { get; private set; }

    /// <summary>
    /// Gets the image for the read only page's full bullet. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage PageBulletFull { get; private set; }

    /// <summary>
    /// Gets the image of Akiro's and Mira's passport's in a dramatic closeup, used in the menu screen. 
    /// The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage PassportsCloseUp { get; private set; }

    /// <summary>
    /// Gets the image that represents the pillarbox in the UI. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage Pillarbox { get; private set; }

    /// <summary>
    /// Gets the prohibition icon image. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage ProhibitionIcon { get; private set; }

    /// <summary>
    /// Gets the prompt's down arrow image. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage PromptArrowDown { get; private set; }

    /// <summary>
    /// Gets the prompt's up arrow image. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage PromptArrowUp { get; private set; }

    /// <summary>
    /// Gets the prompt's lateral arrow image. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage PromptLateralArrow { get; private set; }

    /// <summary>
    /// Gets the image for the prompt background. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage PromptBackground { get; private set; }

    /// <summary>
    /// Gets the save icon. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage SaveIcon { get; private set; }

    /// <summary>
    /// Gets the image of the save slots. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage SaveSlots { get; private set; }

    /// <summary>
    /// Gets the read-only collection of images that form the screenshots.
    /// The images do not get loaded from the atlas and serve solely
    /// as a way to access the regions that define them.
    /// </summary>
    public ReadOnlyCollection<AtlasImage> Screenshots { get; private set; }

    /// <summary>
    /// Gets the image for the single letter font's shadow. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage SingleFontShadow { get; private set; }

    /// <summary>
    /// Gets the site's glow image. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage SiteGlow { get; private set; }

    /// <summary>
    /// Gets the image for the slides vignette effect. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage SlideVignette { get; private set; }

    /// <summary>
    /// Gets the speech bubble's image for close story transition. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage SpeechBubbleCloseArrow { get; private set; }

    /// <summary>
    /// Gets the image for the speech bubble's pipe. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage SpeechBubblePipe { get; private set; }

    /// <summary>
    /// Gets the tutorial popup image. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage TutorialPopup { get; private set; }

    
    /// <summary>
    /// Gets the image for the warning icon. The image does not get loaded from the atlas and serves solely
    /// as a way to access the region that defines it.
    /// </summary>
    public AtlasImage WarningIcon { get; private set; }
  }
}
