namespace DM2WebLib
{
    /// <summary>
    /// Event log levels passed as int to EvDebugDM2Wrapper.DebugLvl; lower is more important.
    /// </summary>
    public enum EventLogLevel
    {
        Informational = 4
    }
}
