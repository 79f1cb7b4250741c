using System;
using System.Collections.ObjectModel;

namespace NineWitches
{
  /// <summary>
  /// Specifies the relationship between an option and its emitter.
  /// </summary>
  public sealed class Option
  {
    /// <summary>
    /// Null means the option has no tag constraints, and IsAvailable then skips the tag check.
    /// </summary>
    readonly string[] tagConstraints;

    /// <summary>
    /// Initializes a new instance of the <see cref="Option"/> class.
    /// </summary>
    public Option(OptionBlock block, int id, string text, OptionSettings settings, InteractiveThing emitter,
      string[] tagConstraints, int[] requiredOptions, int requiredHits)
    {
      Block = block ?? throw new ArgumentNullException(nameof(block));
      Id = id;
      Text = text;
      Settings = settings;
      Emitter = emitter;
      // A null list becomes an empty collection, so RequiredOptions is never null and IsAvailable
      // can read Count without checking.
      RequiredOptions = new ReadOnlyCollection<int>(requiredOptions ?? new int[0]);
      RequiredHits = requiredHits;

      // The array is kept as given, not copied, so changes the caller makes later change what
      // IsAvailable sees.
      this.tagConstraints = tagConstraints;
    }

    /// <summary>
    /// Gets the <see cref="OptionBlock"/> that defined this option.
    /// </summary>
    public OptionBlock Block { get; private set; }

    /// <summary>
    /// Gets the emitter.
    /// </summary>
    public InteractiveThing Emitter { get; private set; }

    /// <summary>
    /// Gets the unique identifier of this option.
    /// </summary>
    public int Id { get; private set; }

    /// <summary>
    /// Gets whether this option is available.
    /// </summary>
    public bool IsAvailable
    {
      get
      {
        // The option stays hidden until its block has been hit at least RequiredHits times. For
        // example, RequiredHits 2 with HitCount 1 gives false.
        if (RequiredHits > Block.HitCount)
          return false;
        // The tag check only runs when constraints were given, and the session decides whether
        // they hold.
        if (tagConstraints != null && !NWGame.Session.EvaluateTags(tagConstraints))
          return false;
        if (RequiredOptions.Count > 0)
        {
          // Each required id must no longer resolve in the block. While any one of them is still
          // returned by GetOption, this option stays unavailable.
          for (int index = 0; index < RequiredOptions.Count; index++)
          {
            if (Block.GetOption(RequiredOptions[index]) != null)
              return false;
          }
        }
        return true;
      }
    }

    /// <summary>
    /// Gets the required block hits.
    /// </summary>
    public int RequiredHits { get; private set; }

    /// <summary>
    /// Gets the required options.
    /// </summary>
    public ReadOnlyCollection<int> RequiredOptions { get; private set; }

    /// <summary>
    /// Gets the settings.
    /// </summary>
    public OptionSettings Settings { get; private set; }

    /// <summary>
    /// Gets the text.
    /// </summary>
    public string Text { get; private set; }
  }
}
