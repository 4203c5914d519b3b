/// <summary>
/// Decrypts a buffer in place and returns the same array, XORing each byte with key[1], the
/// previous ciphertext byte plus 3, and a pseudo-random stream seeded from key bytes 0 and 2, the
/// data length and that chain; the key needs at least three bytes.
/// </summary>
internal static class ByteCipher
{
    public static byte[] Decrypt(byte[] key, byte[] data)
    {
        var mask = key[1];
        var length = data.Length;
        var previous = (byte) ((length + 11) ^ (mask + 7));
        var seed = (key[0] | (uint) key[2] << 8) + ((uint) previous << 3);
        ushort random = 0;
        for (var i = 0; i < length; i++)
        {
            if ((i & 1) == 0)
            {
                seed = seed * 214013u + 2531011u;
                random = (ushort) (seed >> 16);
            }

            var low = (byte) random;
            random = (ushort) (random >> 8);
            var current = data[i];
            data[i] = (byte) (current ^ mask ^ (previous + 3) ^ low);
            previous = current;
        }

        return data;
    }
}
