/*
 * Reads the global runtime mode from an assignable delegate, defaulting to Generated when none is
 * set or it is null.
 */
using System;
using UnityEngine;

namespace Ludiq.Bolt
{
    public static class EditorRuntimeModeBinding
    {
        public static Func<GlobalRuntimeMode> runtimeModeBinding;

        public static GlobalRuntimeMode runtimeMode => runtimeModeBinding?.Invoke() ?? GlobalRuntimeMode.Generated;
    }
}
