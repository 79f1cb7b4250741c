namespace SylaTo.Scripting
{
    /// <summary>
    /// A named boolean script tag. Its name is validated and fixed at construction, while its value
    /// stays writable, as set-tag does.
    /// </summary>
    public sealed class Tag
    {
        public Tag(string name, bool value)
        {
            NameValidator.CheckName(name);

            Name = name;
            Value = value;
        }

        public string Name
        {
            get;
            private set;
        }

        public bool Value
        {
            get;
            set;
        }
    }
}
