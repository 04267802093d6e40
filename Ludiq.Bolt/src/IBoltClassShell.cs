namespace Ludiq.Bolt
{
    public interface IBoltClassShellApi
    {
        TResult Invoke<TResult>(BoltApiMemberIdentifier member, params object[] args);
    }

    /// <summary>
    /// A component or asset that hosts an instance of a <see cref="BoltClass"/> through its trait.
    /// </summary>
    public interface IBoltClassShell : IBoltTypeShell, IGraphRootSerializer, IBoltClassShellApi
    {
        BoltClassScope scope { get; }

        BoltClassShellTrait trait { get; }

        new BoltClass type { get; }

        BoltClassShellData data { get; }

        string name { get; set; }
    }
}
