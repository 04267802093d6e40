/*
 * Holds the serialized state of a graph group: its rectangle, comment text and alignment, palette
 * color, and a label that defaults to "Group". Only comment, color and commentAlignment carry
 * inspector attributes.
 */
using UnityEngine;

namespace Ludiq.Bolt
{
	[RenamedFrom("Ludiq.GraphGroup")]
	public sealed class GraphGroup : GraphElement<IGraph>
	{
		[Serialize]
		public Rect position { get; set; }

		[Serialize]
		[InspectorWrap]
		public string comment { get; set; }

		[Serialize]
		[Inspectable]
		public PaletteColor color { get; set; }

		[Serialize]
		[Inspectable]
		public TextAnchor commentAlignment { get; set; }

		[Serialize]
		public string label { get; set; } = "Group";
	}
}
