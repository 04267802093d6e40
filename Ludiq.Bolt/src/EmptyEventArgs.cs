namespace Ludiq.Bolt
{
    /// <summary>
    /// The payload of hooks that carry no arguments.
    /// </summary>
    public struct EmptyEventArgs
    {
    }
}
