/*
 * Closes the generic ParentMergedCollection over IGraphElement, string and IGraphElementModule as
 * a sealed type.
 */
namespace Ludiq.Bolt
{
	public sealed class GraphElementModuleMergedCollection : ParentMergedCollection<IGraphElement, string, IGraphElementModule>
	{
		public GraphElementModuleMergedCollection() { }
    }
}
