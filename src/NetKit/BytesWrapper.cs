using System;

namespace NetKit
{
    /// <summary>
    /// Frames SocketData on the byte stream. Each frame is an 11-byte header in network order
    /// (int32 length of the rest of the frame, int16 handle id, byte version, uint32 CRC-32 of the
    /// body) followed by the protobuf body.
    /// </summary>
    public static class BytesWrapper
    {
        public const int HEAD_LEN = 11;

        /// <summary>
        /// Writes one frame into buffer at offset and returns the offset just past it.
        /// </summary>
        public static int Wrap(byte[] buffer, int offset, SocketData sockData)
        {
            byte[] data = sockData.data ?? new byte[0];
            uint crc = Crc32Of(data);
            int pos = offset;
            pos = PutInt(buffer, pos, ByteOrderConverter.HostToNetworkOrder(HEAD_LEN - 4 + data.Length));
            short handle = ByteOrderConverter.HostToNetworkOrder(sockData.handleId);
            buffer[pos++] = (byte)(handle & 0xff);
            buffer[pos++] = (byte)((handle >> 8) & 0xff);
            buffer[pos++] = sockData.version;
            pos = PutInt(buffer, pos, (int)ByteOrderConverter.HostToNetworkOrder(crc));
            Array.Copy(data, 0, buffer, pos, data.Length);
            return pos + data.Length;
        }

        /// <summary>
        /// Reads the first whole frame of buffer[0, dataLen). Returns null and leaves headLen at 0
        /// while the frame is still incomplete; otherwise headLen is the size of the frame.
        /// A frame whose body fails its CRC is consumed and dropped.
        /// </summary>
        public static SocketData Unwrap(byte[] buffer, ref int headLen, int dataLen)
        {
            headLen = 0;
            if (dataLen < HEAD_LEN)
            {
                return null;
            }
            int rest = ByteOrderConverter.NetworkToHostOrder(GetInt(buffer, 0));
            if (rest < HEAD_LEN - 4)
            {
                throw new Exception("bad frame length " + rest);
            }
            if (dataLen < rest + 4)
            {
                return null;
            }
            SocketData sockData = new SocketData();
            short handle = (short)(buffer[4] | (buffer[5] << 8));
            sockData.handleId = ByteOrderConverter.NetworkToHostOrder(handle);
            sockData.version = buffer[6];
            uint crc = ByteOrderConverter.NetworkToHostOrder((uint)GetInt(buffer, 7));
            sockData.data = new byte[rest + 4 - HEAD_LEN];
            Array.Copy(buffer, HEAD_LEN, sockData.data, 0, sockData.data.Length);
            headLen = rest + 4;
            if (!sockData.CheckCRC(crc))
            {
                DebugLogger.LogError("# crc mismatch, frame dropped: " + sockData.handleId);
                return null;
            }
            return sockData;
        }

        static uint Crc32Of(byte[] data)
        {
            return DamienG.Security.Cryptography.Crc32.Compute(data);
        }

        static int PutInt(byte[] buffer, int pos, int val)
        {
            buffer[pos++] = (byte)(val & 0xff);
            buffer[pos++] = (byte)((val >> 8) & 0xff);
            buffer[pos++] = (byte)((val >> 16) & 0xff);
            buffer[pos++] = (byte)((val >> 24) & 0xff);
            return pos;
        }

        static int GetInt(byte[] buffer, int pos)
        {
            return buffer[pos] | (buffer[pos + 1] << 8) | (buffer[pos + 2] << 16) | (buffer[pos + 3] << 24);
        }
    }
}
