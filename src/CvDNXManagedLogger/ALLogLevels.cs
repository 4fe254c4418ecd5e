namespace CvDNXManagedLogger
{
    /// <summary>
    /// Debug log levels passed to EvDebugDM2Wrapper.DebugLvl; lower is more important.
    /// </summary>
    public static class ALLogLevels
    {
        public const int DEBUG2 = 2;
        public const int DEBUG3 = 3;
    }
}
