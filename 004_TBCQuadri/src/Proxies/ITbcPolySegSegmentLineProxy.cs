namespace TBCQuadri.Proxies
{
    /// <summary>
    /// A straight segment of a polyseg. It adds nothing to the segment's own begin and end
    /// points and stations: TryGetLine only tells the segment kind.
    /// </summary>
    public interface ITbcPolySegSegmentLineProxy
    {
    }
}
