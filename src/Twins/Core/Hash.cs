/*
 * Holds a 256-bit digest as four ulongs, so the record struct supplies equality and hashing for
 * use as a key. From reads 32 bytes and Bytes writes them back in the same BitConverter order, so
 * the round trip is exact.
 */
namespace Twins.Core
{
    /// <summary>256-bit digest held flat, usable as a dictionary key.</summary>
    public readonly record struct Hash(ulong A, ulong B, ulong C, ulong D)
    {
        /// <summary>
        /// Needs at least 32 bytes, because a shorter span makes the slicing throw. Bytes past 32
        /// are ignored.
        /// </summary>
        public static Hash From(ReadOnlySpan<byte> b) =>
            new(BitConverter.ToUInt64(b), BitConverter.ToUInt64(b[8..]),
                BitConverter.ToUInt64(b[16..]), BitConverter.ToUInt64(b[24..]));

        public byte[] Bytes()
        {
            var b = new byte[32];
            BitConverter.TryWriteBytes(b.AsSpan(0), A);
            BitConverter.TryWriteBytes(b.AsSpan(8), B);
            BitConverter.TryWriteBytes(b.AsSpan(16), C);
            BitConverter.TryWriteBytes(b.AsSpan(24), D);
            return b;
        }

        /// <summary>
        /// 64 lowercase hex characters in the byte order that Bytes writes.
        /// </summary>
        public string Hex => Convert.ToHexString(Bytes()).ToLowerInvariant();
    }
}
