namespace Cyvovo.Novapoint.Interfaces
{
    /// <summary>
    /// The result a command carries back from the model server.
    /// </summary>
    public interface ICommandResult
    {
    }
}
