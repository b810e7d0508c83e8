/*
 * Checks SLRSCommand and SLRSCommandResult against their binary encoding: each value is encoded
 * into a BinaryStream, decoded from a new stream over the written bytes, and compared field by
 * field. It also checks that Decode refuses a stream that starts with another value or ends early,
 * and that Invoke passes the command to the strategy's matching overload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Cyvovo.Novapoint.Service.Commands;
using Cyvovo.Novapoint.Service.Commands.Strategy;
using Cyvovo.Novapoint.Service.Geometry;
using Cyvovo.Novapoint.Service.Streaming;
using Xunit;

namespace CyvovoNovapointServiceCommands.Tests
{
    public class SLRSCommandTests
    {
        [Fact]
        public void CommandRoundTripsEveryField()
        {
            // The values cover a negative sequence number, fractional doubles and a key with
            // non-ASCII letters, so the text encoding must keep every character.
            var command = new SLRSCommand
            {
                Mode = SLRSCommandMode.ReverseQuery,
                LinkSeq = -42,
                AlignmentTaskGuid = Guid.NewGuid(),
                FromMeterOrPosition = 12.5,
                ToMeterOrPosition = 1250.25,
                Interval = 0.1,
                LRSKey = "Vegnr-ÆØÅ-道路"
            };
            var stream = new BinaryStream();
            command.Encode(stream);

            var decoded = new SLRSCommand();
            decoded.Decode(new BinaryStream(stream.ToArray()));

            Assert.Equal(command.Mode, decoded.Mode);
            Assert.Equal(command.LinkSeq, decoded.LinkSeq);
            Assert.Equal(command.AlignmentTaskGuid, decoded.AlignmentTaskGuid);
            // Doubles are compared exactly, so the round trip must keep each value bit for bit.
            Assert.Equal(command.FromMeterOrPosition, decoded.FromMeterOrPosition);
            Assert.Equal(command.ToMeterOrPosition, decoded.ToMeterOrPosition);
            Assert.Equal(command.Interval, decoded.Interval);
            Assert.Equal(command.LRSKey, decoded.LRSKey);
        }

        [Fact]
        public void ResultRoundTripsListAndCoordinate()
        {
            // The list holds one entry with an empty name and a negative value, and the coordinate
            // has large X and Y, so sign, empty text and magnitude must all survive.
            var result = new SLRSCommandResult
            {
                TypedErrorCode = SLRSCommandErrorCodeType.EmptyResult,
                LinkSeqId = 7,
                MeterOrRelativePos = 0.75,
                SLRSInfors = new List<Tuple<string, double, NDAPI_Point>>
                {
                    Tuple.Create("Lag ø", 1.5, new NDAPI_Point(1, 2, 3)),
                    Tuple.Create("", -2.0, new NDAPI_Point(-4, 5.5, 0))
                },
                Coord = new NDAPI_Point(600000.125, 6600000.5, 12.75)
            };
            var stream = new BinaryStream();
            result.Encode(stream);

            var decoded = new SLRSCommandResult();
            decoded.Decode(new BinaryStream(stream.ToArray()));

            Assert.Equal(SLRSCommandErrorCodeType.EmptyResult, decoded.TypedErrorCode);
            Assert.Equal(7, decoded.LinkSeqId);
            Assert.Equal(0.75, decoded.MeterOrRelativePos);
            Assert.Equal(2, decoded.SLRSInfors.Count);
            Assert.Equal("Lag ø", decoded.SLRSInfors[0].Item1);
            Assert.Equal(-2.0, decoded.SLRSInfors[1].Item2);
            Assert.Equal(5.5, decoded.SLRSInfors[1].Item3.Y);
            Assert.Equal(600000.125, decoded.Coord.X);
            Assert.Equal(6600000.5, decoded.Coord.Y);
            Assert.Equal(12.75, decoded.Coord.Z);
        }

        [Fact]
        public void DecodeRefusesAnotherCommandOrATruncatedStream()
        {
            var stream = new BinaryStream();
            // A stream holding only the value 99, where the command's own identifier should come
            // first, is refused with InvalidDataException.
            stream.Write(99u);
            Assert.Throws<InvalidDataException>(() => new SLRSCommand().Decode(new BinaryStream(stream.ToArray())));

            var full = new BinaryStream();
            new SLRSCommand { LRSKey = "key" }.Encode(full);
            var bytes = full.ToArray();
            // Cutting off the last two bytes leaves the final field short, so Decode throws
            // EndOfStreamException.
            Array.Resize(ref bytes, bytes.Length - 2);
            Assert.Throws<EndOfStreamException>(() => new SLRSCommand().Decode(new BinaryStream(bytes)));
        }

        [Fact]
        public void InvokeHandsTheCommandToTheStrategy()
        {
            var strategy = new RecordingStrategy();
            var command = new SLRSCommand();

            // Invoke calls the strategy's SLRSCommand overload with the command itself, which the
            // recording strategy keeps for the Same check.
            command.Invoke(strategy);

            Assert.Same(command, strategy.Invoked);
        }

        private sealed class RecordingStrategy : ICommandInvokerStrategy
        {
            public SLRSCommand Invoked { get; private set; }

            public void Invoke(SLRSCommand command) => Invoked = command;
        }
    }
}
