// Stand-in for the Ludiq base framework: a small working replacement written from the plug-in's callers; not the framework.
using System;
using System.Collections.Generic;

namespace Ludiq
{
    /// <summary>
    /// The single declaration of <c>guid</c> that members, graphs and elements share.
    /// </summary>
    public interface IIdentifiable
    {
        Guid guid { get; }
    }

    /// <summary>
    /// An item whose parent a <see cref="ParentCollection{TParent, TKey, TItem}"/> sets on add and clears on remove.
    /// </summary>
    public interface ICollectionChild<TParent>
    {
        TParent parent { get; set; }
    }

    /// <summary>
    /// A collection child that the collection also calls around its add and remove.
    /// </summary>
    public interface INotifiedCollectionChild<TParent> : ICollectionChild<TParent>
    {
        void BeforeAdd(TParent parent);

        void AfterAdd(TParent parent);

        void BeforeRemove(TParent parent);

        void AfterRemove(TParent parent);
    }

    public interface IObservableDisposable : IDisposable
    {
        bool IsDisposed { get; }
    }

    public interface IPrewarmable
    {
        void Prewarm();
    }

    /// <summary>
    /// Marker: an object that dependers can wait on (see <see cref="Serialization"/>).
    /// </summary>
    public interface ISerializationDependency { }

    public interface ISerializationDepender
    {
        IEnumerable<ISerializationDependency> deserializationDependencies { get; }

        void OnAfterDependenciesDeserialized();
    }

    /// <summary>
    /// Marker for the components that <see cref="Singleton{T}"/> and <see cref="SceneSingleton{T}"/> manage.
    /// </summary>
    public interface ISingleton { }

    /// <summary>
    /// The colour of a graph group. The plug-in names no value, so none is declared here.
    /// </summary>
    public enum PaletteColor { }
}
