namespace Cyvovo.Novapoint.Service.Commands
{
    /// <summary>
    /// Ids of the model server's commands, written first on the wire.
    /// </summary>
    public enum CommandIds : uint
    {
        SLR_COMMAND = 1
    }
}
