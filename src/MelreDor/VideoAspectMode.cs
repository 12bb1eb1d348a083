namespace MelreDor
{
    /// <summary>
    /// Sent to the Java movie player as its int value.
    /// </summary>
    public enum VideoAspectMode
    {
        AspectFit
    }
}
