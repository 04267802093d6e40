using System.ComponentModel;

namespace Ludiq.Bolt
{
    /// <summary>
    /// A member of a Bolt type (graph, variable, event or enum element), keyed by its GUID in the
    /// type's member collections.
    /// </summary>
    public interface IBoltMember : IIdentifiable, IObservableDisposable, INotifyPropertyChanged, INotifiedCollectionChild<BoltType>
    {
        string name { get; }

        bool isPublic { get; }
    }
}
