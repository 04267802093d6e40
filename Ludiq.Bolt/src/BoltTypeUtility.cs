/*
 * Default values for Bolt types. An enum yields its first element, or an invalid value when it has
 * no elements; every other type yields null.
 */
namespace Ludiq.Bolt
{
    public static class BoltTypeUtility
    {
        public static object Default(this BoltType type)
        {
            if (type is BoltEnum boltEnum)
            {
                if (boltEnum.elements.Count > 0)
                {
                    return (BoltEnumValue)boltEnum.elements[0];
                }
                else
                {
                    return BoltEnumValue.Invalid(boltEnum);
                }
            }

            return null;
        }

        public static object PseudoDefault(this BoltType type)
        {
            return type.Default();
        }

        /// <summary>
        /// Throws on a null type. Only BoltEnum types report a literal initializer.
        /// </summary>
        public static bool HasLiteralInitializer(this BoltType type)
        {
            Ensure.That(nameof(type)).IsNotNull(type);
            return type is BoltEnum;
        }
    }
}
