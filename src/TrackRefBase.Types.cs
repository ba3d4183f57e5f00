public partial class TrackRefBase
{
    /// <summary>
    /// Whether this piece accepts the other piece's type as a neighbour; a plain piece accepts every type.
    /// </summary>
    public virtual bool CanConnectToType(TrackRefBase other)
    {
        return true;
    }
}
