namespace Cyvovo.Novapoint.Service.Streaming
{
    /// <summary>
    /// Something that writes itself to a <see cref="BinaryStream"/> and reads itself back.
    /// </summary>
    public interface IStreaming
    {
        void Encode(BinaryStream stream);

        void Decode(BinaryStream stream);
    }
}
