/*
 * Holds a key's SKU, quantity and creation time and packs them through BitQueue into 56 bits:
 * 16-bit SKU, 8-bit quantity and 32-bit seconds after CreatedDateMin. FromBytes goes through the
 * range-checking constructor, so decoding enforces the same limits as encoding.
 */
using System;
using System.Linq;

namespace BrivoTro.Licensing {
    public class LicenseKeyData {
        internal const int QuantityMin = 0;
        internal const int QuantityMax = 0xff;

        public const int ByteLength = 7;

        /// <summary>
        /// The widths total 56 bits, which is ByteLength's 7 bytes, and LicenseKeyDataFactory
        /// splits keys by that length.
        /// </summary>
        private const int _skuSize = 16;
        private const int _quantitySize = 8;
        private const int _createdDateNumberSize = 32;

        internal static readonly Sku SkuMin = Enum.GetValues(typeof(Sku)).Cast<Sku>().Min();
        internal static readonly Sku SkuMax = Enum.GetValues(typeof(Sku)).Cast<Sku>().Max();
        internal static readonly DateTime CreatedDateMin = DateTime.Parse("2020-01-01");
        /// <summary>
        /// The largest second count a 32-bit field can hold, so every allowed date encodes without
        /// overflow.
        /// </summary>
        internal static readonly DateTime CreatedDateMax = CreatedDateMin.AddSeconds(0xffff_ffff);

        public LicenseKeyData(Sku sku, int quantity, DateTime createdDate) {
            CheckArgumentInRange(sku, SkuMin, SkuMax, nameof(sku));
            CheckArgumentInRange(quantity, QuantityMin, QuantityMax, nameof(quantity));
            CheckArgumentInRange(createdDate, CreatedDateMin, CreatedDateMax, nameof(createdDate));

            this.Sku = sku;
            this.Quantity = quantity;
            this.CreatedDate = createdDate;
        }

        public Sku Sku { get; }
        public int Quantity { get; }
        public DateTime CreatedDate { get; }

        /// <summary>
        /// Bounds are inclusive. A failure throws ArgumentException, whose parameter name is
        /// "value" while the message carries the real name.
        /// </summary>
        private static void CheckArgumentInRange<T>(in T value, in T min, in T max, string argumentName) where T : IComparable {
            if (!(value.CompareTo(min) >= 0 && value.CompareTo(max) <= 0)) {
                throw new ArgumentException( $"{argumentName} should be between {min} and {max} inclusive. The value is {value}", nameof(value));
            }
        }

        /// <summary>
        /// Example: PlayableCommercial, quantity 3, created 60 seconds after CreatedDateMin, gives
        /// bytes 02 00 03 3C 00 00 00.
        /// </summary>
        public byte[] ToBytes() {
            var createdDateNumber = this.GetCreatedDateNumber();
            var bitStorage = new BitQueue();

            bitStorage.Enqueue((ushort) this.Sku, _skuSize);
            bitStorage.Enqueue((byte) this.Quantity, _quantitySize);
            bitStorage.Enqueue(createdDateNumber, _createdDateNumberSize);

            return bitStorage.GetBytes();
        }

        /// <summary>
        /// Reads only the first 56 bits, so extra bytes are ignored and fewer than 7 throw
        /// InvalidOperationException. A SKU outside SkuMin to SkuMax fails the constructor's check.
        /// </summary>
        public static LicenseKeyData FromBytes(byte[] data) {
            var bitStorage = new BitQueue(data);

            var sku = (Sku) bitStorage.DequeueUInt16(_skuSize);
            var quantity = bitStorage.DequeueInt(_quantitySize);
            var createdDateNumber = bitStorage.DequeueUInt32(_createdDateNumberSize);
            var createdDate = GetCreatedDateFromNumber(createdDateNumber);

            return new LicenseKeyData(sku, quantity, createdDate);
        }

        private uint GetCreatedDateNumber() {
            // The uint cast drops fractional seconds, so a time with milliseconds does not
            // round-trip exactly.
            return (uint) ((this.CreatedDate - CreatedDateMin).TotalSeconds);
        }

        private static DateTime GetCreatedDateFromNumber(uint createdDateNumber) {
            long number = createdDateNumber;
            return CreatedDateMin.AddSeconds(number);
        }
    }
}
