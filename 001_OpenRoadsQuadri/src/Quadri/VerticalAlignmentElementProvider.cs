/*
 * Wraps a vertical alignment element so that its start and end stations can be read through
 * IVerticalAlignmentElementProvider.
 */
using System.Diagnostics.CodeAnalysis;
using Cyvovo.Novapoint.Service;

namespace OpenRoadsQuadri.Quadri
{
	[ExcludeFromCodeCoverage]
	internal class VerticalAlignmentElementProvider : IVerticalAlignmentElementProvider
	{
		private readonly VerticalAlignmentElement _backingVerticalAlignmentElement;

		public VerticalAlignmentElementProvider(VerticalAlignmentElement element)
		{
			_backingVerticalAlignmentElement = element;
		}

		/// <summary>
		/// Both stations are read from the wrapped element on every access.
		/// </summary>
		public double StartStation => _backingVerticalAlignmentElement.StartStation;
		public double EndStation => _backingVerticalAlignmentElement.EndStation;
	}
}
