namespace Pelvevel.InfoRetrieval.Constants
{
    /// <summary>
    /// Request handler ids; the plug-in names this type only through aliases.
    /// </summary>
    public enum HandlerTypes
    {
    }
}
