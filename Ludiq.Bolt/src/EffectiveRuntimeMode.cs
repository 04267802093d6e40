namespace Ludiq.Bolt
{
    /// <summary>
    /// The runtime a class shell actually instantiated with; Idle until it is instantiated.
    /// </summary>
    public enum EffectiveRuntimeMode
    {
        Idle,
        Live,
        Generated
    }
}
