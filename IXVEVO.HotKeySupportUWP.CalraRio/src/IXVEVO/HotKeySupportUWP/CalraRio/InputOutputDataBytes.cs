namespace IXVEVO.HotKeySupportUWP.CalraRio
{
    /// <summary>
    /// Only these byte counts are defined; values outside them have no named member.
    /// </summary>
    internal enum InputOutputDataBytes
    {
        Bytes0 = 0,
        Bytes1 = 1,
        Bytes4 = 4,
        Bytes6 = 6,
        Bytes8 = 8,
        Bytes128 = 128
    }
}
