namespace Cyvovo.Novapoint.Service.Commands.Strategy
{
    /// <summary>
    /// Runs a command: each command hands itself to the overload of its own type.
    /// </summary>
    public interface ICommandInvokerStrategy
    {
        void Invoke(SLRSCommand command);
    }
}
