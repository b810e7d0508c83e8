/*
 * SLRSCommand carries a query request made of a mode, a link sequence, an alignment task GUID, a
 * from/to range, an interval and a key. It is serialized to a binary stream and handed to an
 * invoker strategy. SLRSCommandResult carries the reply: an error code, a list of (layer name,
 * value, point) entries, a link sequence id, a meter or relative position and a coordinate. In
 * each class, Encode and Decode must touch the fields in exactly the same order, and the command's
 * own fields follow whatever the base class writes.
 */
using System;
using Cyvovo.Novapoint.Interfaces;
using Cyvovo.Novapoint.Service.Commands.Strategy;
using Cyvovo.Novapoint.Service.Geometry;
using Cyvovo.Novapoint.Service.Streaming;

namespace Cyvovo.Novapoint.Service.Commands
{
    /// <summary>
    /// SLRS Command
    /// </summary>

    public class SLRSCommand : NovapointCommandBase
    {
        /// <summary>
        /// SLRS Command Mode
        /// </summary>
        uint m_mode;
        int m_linkSeq;
        /// <summary>
        /// Created with the command, so Result never returns null unless the field is replaced.
        /// </summary>
        SLRSCommandResult m_result = new SLRSCommandResult();
        public override ICommandResult Result { get { return m_result; } }
        public override CommandIds CommandId { get { return CommandIds.SLR_COMMAND; } }
        /// <summary>
        /// Stays Guid.Empty until AlignmentTaskGuid is set, and is encoded as is.
        /// </summary>
        System.Guid m_alignmentTaskGuid = System.Guid.Empty;
        double m_fromMeterOrPosition;
        double m_toMeterOrPosition;
        double m_interval;
        /// <summary>
        /// Starts as string.Empty rather than null, so an unset key is still encoded as a string.
        /// </summary>
        string m_LRSKey = string.Empty;
        public override void Invoke (ICommandInvokerStrategy invokerStrategy)
        {
            // Double dispatch: the strategy picks its handling for this concrete command type.
            invokerStrategy.Invoke (this);
        }
        public override void Encode(BinaryStream stream)
        {
            // Base fields go first; Decode reads them back with base.Decode before reading this
            // class's fields.
            base.Encode (stream);
            stream.Write(m_mode);
            stream.Write(m_linkSeq);
            stream.Write(m_alignmentTaskGuid);
            stream.Write(m_fromMeterOrPosition);
            stream.Write(m_toMeterOrPosition);
            stream.Write(m_interval);
            // The string is written as UTF-8, and Decode must read it with the same encoding.
            stream.Write(m_LRSKey, System.Text.Encoding.UTF8);
        }
        public override void Decode(BinaryStream stream)
        {
            base.Decode(stream);
            stream.Read(out m_mode);
            stream.Read(out m_linkSeq);
            stream.Read(out m_alignmentTaskGuid);
            stream.Read(out m_fromMeterOrPosition);
            stream.Read(out m_toMeterOrPosition);
            stream.Read(out m_interval);
            stream.Read(out m_LRSKey, System.Text.Encoding.UTF8);
        }

        /// <summary>
        /// The cast has no range check, so a decoded value other than 0, 1 or 2 gives an enum value
        /// with no name.
        /// </summary>
        public SLRSCommandMode Mode { get { return (SLRSCommandMode)m_mode; } set { m_mode = (uint) value; } }

        /// <summary>
        /// Linkseq
        /// </summary>
        public int LinkSeq { get { return m_linkSeq; } set { m_linkSeq = value; } }
        public System.Guid AlignmentTaskGuid { get { return m_alignmentTaskGuid; } set { m_alignmentTaskGuid = value; } }
        public double FromMeterOrPosition { get { return m_fromMeterOrPosition; } set { m_fromMeterOrPosition = value; } }
        public double ToMeterOrPosition { get { return m_toMeterOrPosition; } set { m_toMeterOrPosition = value; } }
        public double Interval { get { return m_interval; } set { m_interval = value; } }
        public string LRSKey { get { return m_LRSKey; } set { m_LRSKey = value; } }
    }
    /// <summary>
    /// SLR Command Result
    /// </summary>
    public class SLRSCommandResult : ICommandResult, IStreaming
    {
        int m_errorCode;

        System.Collections.Generic.List<Tuple<string, double, NDAPI_Point>> m_slrsInfors;
        
        /// <summary>
        /// Use this to get the LinkSeq back to LMNet in order to know if there is a problem with Nova/Novapoint vs LMNet
        /// </summary>
        int m_linkSeqId;

        /// <summary>
        /// MeterOrRelativePos: describes the position in meter or relative to be put back into the LMNet (correspond to the METERCODE or MDLENT attribute existing in LMNet)
        /// </summary>
        double m_meterOrRelativePos;

        NDAPI_Point m_coord = new NDAPI_Point();

        public int ErrorCode { get { return m_errorCode; } set { m_errorCode = value; } }
        /// <summary>
        /// Both ErrorCode and TypedErrorCode read and write the same int; for example, setting
        /// TypedErrorCode to EmptyResult makes ErrorCode return -11.
        /// </summary>
        public SLRSCommandErrorCodeType TypedErrorCode { get { return (SLRSCommandErrorCodeType)m_errorCode; } set { m_errorCode = (int)value; } }

        /// <summary>
        /// Decode :  Method to implemente to follow the IStreaming interface
        /// </summary>
        /// <param name="stream"></param>
        public void Decode(BinaryStream stream)
        {
            stream.Read(out m_errorCode);
            // Each list item is read in this order: a UTF-8 layer name, a double value, and then
            // X, Y and Z as three doubles. Encode's lambda must write them in the same order.
            stream.Read(out m_slrsInfors, (str) =>
            {
                str.Read(out string layerName, System.Text.Encoding.UTF8);
                str.Read(out double slrValue);
                str.Read(out double posx);
                str.Read(out double posy);
                str.Read(out double posz);
                NDAPI_Point pt = new NDAPI_Point(posx, posy, posz);
                return new Tuple<string, double, NDAPI_Point>(layerName, slrValue, pt);
            });
            stream.Read(out m_linkSeqId);
            stream.Read(out m_meterOrRelativePos);
            // X, Y and Z are read straight into the fields of the point already held in m_coord.
            stream.Read(out m_coord.X);
            stream.Read(out m_coord.Y);
            stream.Read(out m_coord.Z);
        }

        public void Encode(BinaryStream stream)
        {
            stream.Write(m_errorCode);
            // The per-item layout here mirrors the reader lambda in Decode.
            stream.Write(m_slrsInfors, (str, item) =>
            {
                str.Write(item.Item1, System.Text.Encoding.UTF8);
                str.Write(item.Item2);
                str.Write(item.Item3.X);
                str.Write(item.Item3.Y);
                str.Write(item.Item3.Z);
            });
            stream.Write(m_linkSeqId);
            stream.Write(m_meterOrRelativePos);
            stream.Write(m_coord.X);
            stream.Write(m_coord.Y);
            stream.Write(m_coord.Z);
        }
        public System.Collections.Generic.List<Tuple<string, double, NDAPI_Point>> SLRSInfors { get { return m_slrsInfors; } set { m_slrsInfors = value; } }

        public NDAPI_Point Coord { get { return m_coord; } set { m_coord = value; } }

        public int LinkSeqId { get { return m_linkSeqId; } set { m_linkSeqId = value; } }

        public double MeterOrRelativePos { get { return m_meterOrRelativePos; } set { m_meterOrRelativePos = value; } }
    }

    /// <summary>
    /// SLRSCommandErrorCodeType enum
    /// </summary>
    public enum SLRSCommandErrorCodeType
    {
        /// <summary>
        /// Zero means success, and every failure code is negative.
        /// </summary>
        Ok = 0,
        NoBinder = -3,
        NoModel = -4,
        AlignmentTaskNotFound = -5,
        AlignmentTaskHasNoLinkSeq = -6,
        QuadriException = -8,
        UnknowCommandMode = -9,
        NotSupported = -10,
        EmptyResult = -11,
        UnknowException = -100
    }

    /// <summary>
    /// SLRSCommand mode
    /// </summary>
    public enum SLRSCommandMode : uint
    {
        /// <summary>
        /// These numbers travel on the stream as uint through m_mode, so changing them breaks the
        /// link with the other side.
        /// </summary>
        ForwardQuery = 0,
        ForwarQueryByAlignment = 1,
        ReverseQuery = 2
    }


}
