/*
 * Holds the vertical alignment either as PI elements or as elements, depending on which
 * constructor ran; the other sequence is left null.
 */
using System.Collections.Generic;
using System.Linq;
using Cyvovo.Novapoint.Service;

namespace OpenRoadsQuadri.Quadri
{
	internal class QuadriVerticalAlignmentInfo
	{
		public IEnumerable<VerticalAlignmentPIElement> VerticalAlignmentPIElements { get; }
		public IEnumerable<VerticalAlignmentElement> VerticalAlignmentElements { get; }

		/// <summary>
		/// The null-conditional call makes a null sequence count as false, so each flag is true
		/// only when its sequence was set and is not empty.
		/// </summary>
		public bool HasVerticalPIElements => VerticalAlignmentPIElements?.Any() == true;
		public bool HasVerticalElements => VerticalAlignmentElements?.Any() == true;

		public QuadriVerticalAlignmentInfo(IEnumerable<VerticalAlignmentPIElement> elements)
		{
			VerticalAlignmentPIElements = elements;
		}

		public QuadriVerticalAlignmentInfo(IEnumerable<VerticalAlignmentElement> elements)
		{
			VerticalAlignmentElements = elements;
		}
	}
}
