using System;

namespace Ludiq.Bolt
{
    public interface IGeneratedType
    {
        object shell { get; }
    }

    /// <summary>
    /// The generated C# counterpart of a class, created by reflection with its shell as the only
    /// constructor argument.
    /// </summary>
    public interface IGeneratedClass : IGeneratedType
    {
        void Bind();

        void Activate();

        void Deactivate();

        int GetMemberLuid(Guid memberGuid);

        object Get(int member);

        void Set(int member, object value);

        object Invoke(int member, params object[] args);

        void SetActive(int member, bool active);

        bool IsActive(int member);
    }

    public interface IGeneratedClassChild
    {
        IGeneratedClass self { get; }
    }

    public interface IGeneratedClassGraph : IGeneratedClassChild
    {
    }
}
