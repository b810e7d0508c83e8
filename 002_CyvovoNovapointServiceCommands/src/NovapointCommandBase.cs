using System.IO;
using Cyvovo.Novapoint.Interfaces;
using Cyvovo.Novapoint.Service.Commands.Strategy;
using Cyvovo.Novapoint.Service.Streaming;

namespace Cyvovo.Novapoint.Service.Commands
{
    /// <summary>
    /// Base of every command of the model server's binary protocol. On the wire a command starts
    /// with its id; the command's own fields follow.
    /// </summary>
    public abstract class NovapointCommandBase : IStreaming
    {
        public abstract ICommandResult Result { get; }

        public abstract CommandIds CommandId { get; }

        public abstract void Invoke(ICommandInvokerStrategy invokerStrategy);

        public virtual void Encode(BinaryStream stream)
        {
            stream.Write((uint)CommandId);
        }

        public virtual void Decode(BinaryStream stream)
        {
            stream.Read(out uint commandId);
            if (commandId != (uint)CommandId)
            {
                throw new InvalidDataException($"Expected command {CommandId}, read {commandId}.");
            }
        }
    }
}
