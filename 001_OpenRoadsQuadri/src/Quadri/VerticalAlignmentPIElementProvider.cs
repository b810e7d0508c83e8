/*
 * Wraps a vertical alignment PI element so it can be used through
 * IVerticalAlignmentElementProvider like a regular element.
 */
using System.Diagnostics.CodeAnalysis;
using Cyvovo.Novapoint.Service;

namespace OpenRoadsQuadri.Quadri
{
	[ExcludeFromCodeCoverage]
	internal class VerticalAlignmentPIElementProvider : IVerticalAlignmentElementProvider
	{
		private readonly VerticalAlignmentPIElement _backingVerticalAlignmentPIElement;

		public VerticalAlignmentPIElementProvider(VerticalAlignmentPIElement element)
		{
			_backingVerticalAlignmentPIElement = element;
		}

		/// <summary>
		/// A PI element has only one station, so start and end both return it, giving a range of
		/// zero length.
		/// </summary>
		public double StartStation => _backingVerticalAlignmentPIElement.Station;
		public double EndStation => _backingVerticalAlignmentPIElement.Station;
	}
}
