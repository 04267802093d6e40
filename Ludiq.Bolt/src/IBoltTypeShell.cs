namespace Ludiq.Bolt
{
    /// <summary>
    /// An object that stands for an instance of a Bolt type: a class shell (component or asset) or
    /// an enum value.
    /// </summary>
    public interface IBoltTypeShell
    {
        BoltType type { get; }

        object AsGenerated();

        object ToGenerated();
    }

    public interface IBoltTypeShellApi
    {
    }

    public interface IBoltEnumShellApi
    {
    }
}
