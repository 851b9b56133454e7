namespace MixConfigurator
{
    /// <summary>
    /// Key of the firmware lists: the module name, compared by value.
    /// </summary>
    public class DictKey
    {
        public string name;

        public override bool Equals(object obj)
        {
            DictKey other = obj as DictKey;
            return other != null && name == other.name;
        }

        public override int GetHashCode()
        {
            return name == null ? 0 : name.GetHashCode();
        }
    }
}
