/*
 * Packs fields of any bit width back to back in a first-in, first-out queue of bits, and reads
 * them out in the same order. Each value is split into little-endian bytes, and its bits are
 * queued lowest-order first, matching BitArray's ordering. So a value enqueued with N bits and
 * dequeued with N bits round-trips. GetBytes() packs the whole queue without consuming it, while
 * the Dequeue methods remove bits from the front.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace BrivoTro.Licensing {
    internal class BitQueue {
        /// <summary>
        /// One bool per bit; the front of the queue is the earliest enqueued bit.
        /// </summary>
        private readonly Queue<bool> _backingBits = new Queue<bool>();

        public BitQueue() {
        }

        /// <summary>
        /// BitArray lists byte 0 first and each byte's bits least significant first. For example, a
        /// 7-byte array queues 56 bits, and byte 0x05 queues true, false, true, then five false.
        /// </summary>
        public BitQueue(byte[] data) {
            var bitArray = new BitArray(data);
            foreach (bool bit in bitArray) {
                _backingBits.Enqueue(bit);
            }
        }

        public void Enqueue(byte value, int bitCount = 8) {
            Enqueue(value, bitCount, bitCount - 1);
        }

        /// <summary>
        /// highBitIndex is the top bit of the bitCount-wide window to take. The single-value
        /// overloads pass bitCount - 1, which takes the lowest bitCount bits.
        /// </summary>
        public void Enqueue(byte value, int bitCount, int highBitIndex) {
            Enqueue(new [] { value }, bitCount, highBitIndex);
        }

        public void Enqueue(short value, int bitCount = 16) {
            Enqueue(value, bitCount, bitCount - 1);
        }

        public void Enqueue(short value, int bitCount, int highBitIndex) {
            var bytes = this.ConvertToBytes(value);
            Enqueue(bytes, bitCount, highBitIndex);
        }

        public void Enqueue(ushort value, int bitCount = 16) {
            Enqueue(value, bitCount, bitCount - 1);
        }

        public void Enqueue(ushort value, int bitCount, int highBitIndex) {
            var bytes = this.ConvertToBytes(value);
            Enqueue(bytes, bitCount, highBitIndex);
        }

        public void Enqueue(int value, int bitCount = 32) {
            Enqueue(value, bitCount, bitCount - 1);
        }

        public void Enqueue(int value, int bitCount, int highBitIndex) {
            var bytes = this.ConvertToBytes(value);
            Enqueue(bytes, bitCount, highBitIndex);
        }

        public void Enqueue(uint value, int bitCount = 32) {
            Enqueue(value, bitCount, bitCount - 1);
        }

        public void Enqueue(uint value, int bitCount, int highBitIndex) {
            var bytes = this.ConvertToBytes(value);
            Enqueue(bytes, bitCount, highBitIndex);
        }

        public void Enqueue(long value, int bitCount = 64) {
            Enqueue(value, bitCount, bitCount - 1);
        }

        public void Enqueue(long value, int bitCount, int highBitIndex) {
            var bytes = this.ConvertToBytes(value);
            Enqueue(bytes, bitCount, highBitIndex);
        }

        public void Enqueue(ulong value, int bitCount = 64) {
            Enqueue(value, bitCount, bitCount - 1);
        }

        public void Enqueue(ulong value, int bitCount, int highBitIndex) {
            var bytes = this.ConvertToBytes(value);
            Enqueue(bytes, bitCount, highBitIndex);
        }

        /// <summary>
        /// Queues bits highBitIndex + 1 - bitCount through highBitIndex, lowest first. For 0xB0
        /// with bitCount 4 and highBitIndex 7, that is bits 4 to 7: true, true, false, true. A
        /// window below index 0 or past the array's bits makes the BitArray indexer throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void Enqueue(byte[] bytes, int bitCount, int highBitIndex) {
            var bitArray = new BitArray(bytes);
            for (var bitIndex = highBitIndex + 1 - bitCount; bitIndex <= highBitIndex; ++bitIndex) {
                _backingBits.Enqueue(bitArray[bitIndex]);
            }
        }

        /// <summary>
        /// Single throws InvalidOperationException unless bitCount is 1 to 8, because 0 bits give
        /// an empty array and 9 or more give two bytes.
        /// </summary>
        public byte DequeueByte(int bitCount) {
            var bytes = this.GetBytes(bitCount);
            return ConvertToByte(bytes);
        }

        /// <summary>
        /// ToInt32 ignores bits past the first 32, and a 32-bit read whose top bit is set comes
        /// back negative.
        /// </summary>
        public int DequeueInt(int bitCount) {
            var bytes = this.GetBytes(bitCount);
            return ConvertToInt(bytes);
        }

        /// <summary>
        /// Only the first two bytes count, so bits past 16 are dropped; the ushort result is
        /// widened to uint.
        /// </summary>
        public uint DequeueUInt16(int bitCount) {
            var bytes = this.GetBytes(bitCount);
            return ConvertToUInt16(bytes);
        }

        public uint DequeueUInt32(int bitCount) {
            var bytes = this.GetBytes(bitCount);
            return ConvertToUInt32(bytes);
        }

        /// <summary>
        /// Copies the whole queue without dequeuing. A final partial byte is padded with zero high
        /// bits, so 12 queued bits give 2 bytes.
        /// </summary>
        public byte[] GetBytes() {
            var bitArray = new BitArray(_backingBits.ToArray());
            return this.GetBytes(bitArray);
        }


        /// <summary>
        /// Dequeue throws InvalidOperationException once the queue runs out, and bits taken before
        /// that stay removed.
        /// </summary>
        private byte[] GetBytes(int bitCount) {
            var bits = new List<bool>();

            for (var i = 0; i < bitCount; i++) {
                bits.Add(_backingBits.Dequeue());
            }

            var bitArray = new BitArray(bits.ToArray());

            var bytes = this.GetBytes(bitArray);
            return bytes;
        }

        private byte[] GetBytes(BitArray bitArray) {
            // Rounds up to whole bytes: 56 bits give 7 bytes, and 57 give 8.
            var bytes = new byte[(bitArray.Length + 7) / 8];
            bitArray.CopyTo(bytes, 0);
            return bytes;
        }

        /// <summary>
        /// Narrow types are widened to long so one loop can split them. For negative short and int,
        /// the sign-extended low bytes equal the original two's-complement bytes.
        /// </summary>
        private byte[] ConvertToBytes(in ushort value) {
            var bytes = new byte[2];
            int intValue = value;
            this.CopyToByteArray(intValue, bytes);
            return bytes;
        }

        private byte[] ConvertToBytes(in short value) {
            var bytes = new byte[2];
            int intValue = value;
            this.CopyToByteArray(intValue, bytes);
            return bytes;
        }

        private byte[] ConvertToBytes(in uint value) {
            var bytes = new byte[4];
            long longValue = value;
            this.CopyToByteArray(longValue, bytes);
            return bytes;
        }

        private byte[] ConvertToBytes(in int value) {
            var bytes = new byte[4];
            long longValue = value;
            this.CopyToByteArray(longValue, bytes);
            return bytes;
        }

        private byte[] ConvertToBytes(in ulong value) {
            var bytes = new byte[8];
            this.CopyToByteArray(value, bytes);
            return bytes;
        }

        private byte[] ConvertToBytes(in long value) {
            var bytes = new byte[8];
            this.CopyToByteArray(value, bytes);
            return bytes;
        }

        /// <summary>
        /// Writes little-endian, with byte i holding bits 8i to 8i+7, and stops at bytes.Length.
        /// For example, 0x1234 into 2 bytes gives { 0x34, 0x12 }.
        /// </summary>
        private void CopyToByteArray(in long value, byte[] bytes) {
            for (var byteIndex = 0; byteIndex < bytes.Length; ++byteIndex) {
                var shiftValue = byteIndex * 8;
                var andValue = 0xffL << shiftValue;
                var dividedValue = (value & andValue) >> shiftValue;
                bytes[byteIndex] = (byte) dividedValue;
            }
        }

        private void CopyToByteArray(in ulong value, byte[] bytes) {
            for (var byteIndex = 0; byteIndex < bytes.Length; ++byteIndex) {
                var shiftValue = byteIndex * 8;
                var andValue = 0xfful << shiftValue;
                var dividedValue = (value & andValue) >> shiftValue;
                bytes[byteIndex] = (byte) dividedValue;
            }
        }

        private byte ConvertToByte(byte[] bytes) {
            return bytes.Single();
        }

        private int ConvertToInt(byte[] bytes) {
            return this.ToInt32(bytes);
        }

        private ushort ConvertToUInt16(byte[] bytes) {
            return this.ToUInt16(bytes);
        }

        private uint ConvertToUInt32(byte[] bytes) {
            return this.ToUInt32(bytes);
        }

        /// <summary>
        /// Reverses CopyToByteArray: byte i is shifted left 8i bits and ORed in, using at most four
        /// bytes. So { 0x34, 0x12 } gives 0x1234.
        /// </summary>
        private int ToInt32(byte[] bytes) {
            var retVal = 0;
            for (var bytePos = 0; bytePos < Math.Min(bytes.Length, sizeof(int)); ++bytePos) {
                int posVal = bytes[bytePos];
                var shiftCount = bytePos * 8;
                var shiftedVal = posVal << shiftCount;
                retVal |= shiftedVal;
            }

            return retVal;
        }

        private ushort ToUInt16(byte[] bytes) {
            ushort retVal = 0;
            for (var bytePos = 0; bytePos < Math.Min(bytes.Length, sizeof(ushort)); ++bytePos) {
                int dataValue = bytes[bytePos];
                var shiftCount = bytePos * 8;
                var shiftedVal = (ushort) (dataValue << shiftCount);
                retVal |= shiftedVal;
            }

            return retVal;
        }

        private uint ToUInt32(byte[] bytes) {
            uint retVal = 0;
            for (var bytePos = 0; bytePos < Math.Min(bytes.Length, sizeof(uint)); ++bytePos) {
                long dataValue = bytes[bytePos];
                var shiftCount = bytePos * 8;
                var shiftedVal = (uint) dataValue << shiftCount;
                retVal |= shiftedVal;
            }

            return retVal;
        }
    }
}
