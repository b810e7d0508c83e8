/*
 * Round-trips one command through the binary stream, and only the decoded copy is printed, so any
 * field that the encoder or decoder drops or alters shows up in the output rather than the value
 * that was set.
 */
using System;
using Cyvovo.Novapoint.Service.Commands;
using Cyvovo.Novapoint.Service.Streaming;

namespace SLRSCommandExample
{
    /// <summary>
    /// Builds an SLRS command, encodes it as the model server's protocol does, decodes the bytes
    /// into a new command and prints its fields.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The LRS key is the first command-line argument when one is given; otherwise a fixed
            // sample key is used.
            var command = new SLRSCommand
            {
                Mode = SLRSCommandMode.ForwarQueryByAlignment,
                LinkSeq = 1001,
                AlignmentTaskGuid = Guid.NewGuid(),
                FromMeterOrPosition = 0,
                ToMeterOrPosition = 500,
                Interval = 20,
                LRSKey = args.Length > 0 ? args[0] : "EV6 S1D1"
            };

            var stream = new BinaryStream();
            command.Encode(stream);
            var bytes = stream.ToArray();

            var decoded = new SLRSCommand();
            decoded.Decode(new BinaryStream(bytes));

            // The byte count is the length of the whole encoded message, and CommandId is read
            // from the decoded command.
            Console.WriteLine($"Encoded {decoded.CommandId} in {bytes.Length} bytes");
            Console.WriteLine($"Mode                {decoded.Mode}");
            Console.WriteLine($"LinkSeq             {decoded.LinkSeq}");
            Console.WriteLine($"AlignmentTaskGuid   {decoded.AlignmentTaskGuid}");
            Console.WriteLine($"FromMeterOrPosition {decoded.FromMeterOrPosition}");
            Console.WriteLine($"ToMeterOrPosition   {decoded.ToMeterOrPosition}");
            Console.WriteLine($"Interval            {decoded.Interval}");
            Console.WriteLine($"LRSKey              {decoded.LRSKey}");
        }
    }
}
