using SylaTo.Scripting;
using TinyEngine;

namespace SylaTo
{
    /// <summary>
    /// Represents anything a script can name: the base of rooms and things. An entity holds other
    /// things in its inventory and belongs to at most one parent.
    /// </summary>
    public abstract class Entity : AnimatedSprite
    {
        private string atlasFolder;

        /// <summary>
        /// Initializes a new instance of the <see cref="Entity"/> class.
        /// </summary>
        /// <param name="name">
        /// The unique name of the entity; a dynamic name ("Coin*3__") makes a dynamic instance and
        /// a null or empty name an anonymous entity that scripts cannot reach.
        /// </param>
        protected Entity(string name)
        {
            Name = name;
            if (string.IsNullOrEmpty(name))
            {
                // Anonymous entities are never registered, so an id keeps their order stable.
                EntityInfo = EntityInfo.Anonymous;
                AnonymousId = GameSession.Current?.NextAnonymousId() ?? 0;
            }
            else
            {
                EntityInfo = TinyScriptSyntax.IsDynamicName(name) ? EntityInfo.Dynamic : EntityInfo.Static;
                BaseName = TinyScriptSyntax.GetBaseName(name);
            }

            Inventory = new ThingCollection(this, SetParent, OnThingAdded, OnThingRemoved);
            // Images are looked up in the folder named after the entity class by default, e.g.
            // "Akiro/Stand01"; subclasses may pick another folder.
            AtlasFolder = BaseName ?? GetType().Name;
        }

        /// <summary>
        /// Gets the order of creation of an anonymous entity, or zero for a named one.
        /// </summary>
        public long AnonymousId { get; }

        /// <summary>
        /// Gets or sets the folder of the atlas that holds the images of this entity. ImagePath
        /// becomes the folder followed by <see cref="Atlas.AssetsSuffix"/>; null or empty means the
        /// root of the atlas.
        /// </summary>
        public string AtlasFolder
        {
            get => atlasFolder;
            set
            {
                atlasFolder = value;
                ImagePath = string.IsNullOrEmpty(value) ? string.Empty : value + TinyEngine.Atlas.AssetsSuffix;
                OnAtlasFolderChanged();
            }
        }

        /// <summary>
        /// Gets the name without the dynamic instance suffix, e.g. "Coin" for "Coin*3__", or null
        /// for an anonymous entity.
        /// </summary>
        public string BaseName { get; }

        /// <summary>
        /// Gets the name of the animation the entity shows when nothing else is set; by default
        /// the first animation, which is the one played as soon as it is added.
        /// </summary>
        public virtual string DefaultAnimationName => Animations.Count > 0 ? Animations[0].Name : string.Empty;

        /// <summary>
        /// Gets whether the entity is static, dynamic or anonymous.
        /// </summary>
        public EntityInfo EntityInfo { get; }

        /// <summary>
        /// Gets the things this entity contains.
        /// </summary>
        public ThingCollection Inventory { get; }

        /// <summary>
        /// Gets a value indicating whether this entity is left out of save files.
        /// </summary>
        public bool IsTransient { get; private set; }

        /// <summary>
        /// Gets the unique name of the entity.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the entity (a room or a thing) whose inventory holds this entity.
        /// </summary>
        public Entity Parent { get; private set; }

        /// <summary>
        /// Recomputes whatever depends on the state of the entity.
        /// </summary>
        public void Invalidate() => OnInvalidate();

        /// <summary>
        /// Marks the entity as transient, so it is never saved.
        /// </summary>
        public void MakeTransient() => IsTransient = true;

        /// <summary>
        /// Tells the entity that the session has created it, after its declaration has run and,
        /// for a loaded game, after the save file has been read.
        /// </summary>
        /// <param name="isSaveLoaded"><see langword="true"/> if the state comes from a save file.</param>
        public void NotifyInstantiation(bool isSaveLoaded) => OnInstantiated(isSaveLoaded);

        /// <summary>
        /// Called after <see cref="AtlasFolder"/> (and so ImagePath) has changed.
        /// </summary>
        protected virtual void OnAtlasFolderChanged()
        {
        }

        /// <summary>
        /// Called when the entity is invalidated.
        /// </summary>
        protected virtual void OnInvalidate()
        {
        }

        /// <summary>
        /// Called once the session has created the entity.
        /// </summary>
        /// <param name="fromSaveFile"><see langword="true"/> if the state comes from a save file.</param>
        protected virtual void OnInstantiated(bool fromSaveFile)
        {
        }

        /// <summary>
        /// Called when a parent is assigned or removed.
        /// </summary>
        protected virtual void OnParentChanged()
        {
        }

        /// <summary>
        /// Called after a thing has been added to the inventory.
        /// </summary>
        protected virtual void OnThingAdded(Thing thing)
        {
        }

        /// <summary>
        /// Called after a thing has been removed from the inventory.
        /// </summary>
        protected virtual void OnThingRemoved(Thing thing)
        {
        }

        /// <summary>
        /// Only the inventories set the parent, so an entity is in at most one inventory at a time.
        /// </summary>
        private static void SetParent(Entity targetEntity, Entity newParent)
        {
            if (targetEntity.Parent != newParent)
            {
                targetEntity.Parent = newParent;
                targetEntity.OnParentChanged();
            }
        }
    }
}
