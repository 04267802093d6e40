namespace Ludiq.Bolt
{
    public static class XBoltTypeShell
    {
        /// <summary>
        /// Returns the source of the generated type, if generated. Null if not.
        /// You can use the returned source's Default() method to get the default value.
        /// </summary>
        public static T AsGenerated<T>(this IBoltTypeShell shell)
        {
            return shell.AsGenerated() is T shellAs ? shellAs : default(T);
        }

        /// <summary>
        /// Returns the source of the generated type, if generated. Throws an exception if not.
        /// You can use the returned source's Default() method to get the default value.
        /// </summary>
        public static T ToGenerated<T>(this IBoltTypeShell shell)
        {
            return TypeUtility.CastTo<T>(shell.ToGenerated());
        }
    }
}
