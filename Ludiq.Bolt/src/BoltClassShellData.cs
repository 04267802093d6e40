/*
 * Holds a class shell's runtime state: whether it is alive, its runtime mode, its live data and
 * its generated class. Setters and event raising are internal to the assembly.
 */
using System;

namespace Ludiq.Bolt
{
    public sealed class BoltClassShellData
    {
        public bool isAlive { get; internal set; }

        public EffectiveRuntimeMode runtimeMode { get; internal set; }

        public BoltClassShellLiveData live { get; internal set; }

        public IGeneratedClass generated { get; internal set; }

        public event Action instantiated;

        public event Action uninstantiating;

        internal void InvokeInstantiated()
        {
            instantiated?.Invoke();
        }

        internal void InvokeUninstantiating()
        {
            uninstantiating?.Invoke();
        }
    }
}
