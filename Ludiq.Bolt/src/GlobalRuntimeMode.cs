/*
 * The two runtime modes, Live or Generated, without the Idle state that EffectiveRuntimeMode has.
 */
namespace Ludiq.Bolt
{
    public enum GlobalRuntimeMode
    {
        Live,
        Generated
    }
}
