namespace MixConfigurator
{
    /// <summary>
    /// Key of the firmware lists: the module name, compared by value.
    /// </summary>
    public struct DictKey
    {
        public string name;
    }
}
