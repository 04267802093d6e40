/*
 * Base for graphs tied to one generated class instance; it keeps that owner as self and rejects a
 * null owner at construction.
 */
using UnityEngine;

namespace Ludiq.Bolt
{
    [Extract(false)]
    public abstract class GeneratedClassGraph<TClass> : IGeneratedClassGraph where TClass : IGeneratedClass
    {
        public TClass self { get; }

        IGeneratedClass IGeneratedClassChild.self => self;

        protected GeneratedClassGraph(TClass self)
        {
            Ensure.That(nameof(self)).IsNotNull(self);

            this.self = self;
        }
    }
}
