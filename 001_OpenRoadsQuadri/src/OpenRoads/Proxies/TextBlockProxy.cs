/*
 * Wraps a text block and exposes its text, orientation matrix and user origin, the last two as new
 * proxies on each call.
 */
namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    using Bentley.DgnPlatformNET;
   
    public class TextBlockProxy : ITextBlockProxy
    {
        public TextBlockProxy(TextBlock backingTextBlock)
        {
            this.BackingTextBlock = backingTextBlock;
        }

        public TextBlock BackingTextBlock { get; }
        /// <summary>
        /// The text is the block's own ToString result, so its format is whatever the SDK produces.
        /// </summary>
        public string ToTextString() => BackingTextBlock.ToString();

        public IDMatrix3dProxy GetOrientation() => new DMatrix3dProxy(BackingTextBlock.GetOrientation());

        public IDPoint3dProxy GetUserOrigin() => new DPoint3dProxy(BackingTextBlock.GetUserOrigin());
    }
}
