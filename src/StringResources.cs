using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

/// <summary>
/// Returns strings by id from an embedded resource, decrypting each one on first request and
/// caching the interned result. The first miss opens the resource and reads a header that selects
/// either one shared key or per-entry keys. Each id is XORed with a constant to give its byte
/// offset. The calling assembly's public key token, when present, adds a second XOR layer. Once 418
/// strings are cached, the reader and keys are released.
/// </summary>
internal static class StringResources
{
    #region Declarations

    private static readonly Dictionary<int, string> dict = new Dictionary<int, string>(418);
    private static BinaryReader rdr;
    private static byte[] sharedKey;
    private static short fixedKeyLength;
    private static byte[] tokenKey;

    #endregion

    /// <summary>
    /// Synchronized locks on the type, so concurrent callers cannot interleave seeks and reads on
    /// the shared reader.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public static string GetString(int id)
    {
        string result;
        if (dict.TryGetValue(id, out result))
            return result;

        if (rdr == null)
        {
            var assembly = Assembly.GetExecutingAssembly();
            // GetCallingAssembly gives the assembly of GetString's caller, and that assembly's
            // token affects decoding.
            var callingAssembly = Assembly.GetCallingAssembly();
            rdr = new BinaryReader(assembly.GetManifestResourceStream("\u2004\u200A\u2000\u2007\u2004\u200B\u2005\u2005\u2006\u200A"));
            var keyLength = (short) (rdr.ReadInt16() ^ -6373);
            // A zero header selects a fixed per-entry key length, read next. Any other value is
            // the length of one key shared by every entry.
            if (keyLength == 0)
            {
                fixedKeyLength = (short) (rdr.ReadInt16() ^ 12860);
            }
            else
            {
                sharedKey = rdr.ReadBytes(keyLength);
            }

            var publicKeyToken = callingAssembly.GetName().GetPublicKeyToken();
            if (publicKeyToken != null && publicKeyToken.Length == 0) publicKeyToken = null;
            tokenKey = publicKeyToken;
        }

        var offset = id ^ 1424019671;
        rdr.BaseStream.Position = offset;
        byte[] array;
        if (sharedKey != null)
        {
            array = sharedKey;
        }
        else
        {
            // For per-entry keys, the length comes from the header, or from the entry itself when
            // the header value is -1.
            var length = fixedKeyLength != -1 ? fixedKeyLength : (short) (rdr.ReadInt16() ^ -29602 ^ offset);
            array = length == 0 ? null : rdr.ReadBytes(length);
        }

        int byteCount = rdr.ReadInt32() ^ offset ^ -82705119;
        // The top bit flags one byte per character; clearing it leaves the true byte count.
        var isAnsi = (byteCount & 2147483648U) != 0U;
        if (isAnsi) byteCount &= int.MaxValue;
        var bytes = ByteCipher.Decrypt(array, rdr.ReadBytes(byteCount));
        if (tokenKey != null)
        {
            for (var index = 0; index < byteCount; ++index)
            {
                // The token bytes repeat every eight, each rotated left by three bits; for
                // example, 0x81 becomes 0x0C.
                var mask = tokenKey[index & 7];
                mask = (byte) (mask << 3 | mask >> 5);
                bytes[index] = (byte) (bytes[index] ^ mask);
            }
        }

        if (isAnsi)
        {
            var chArray = new char[byteCount];
            for (var index = 0; index < byteCount; ++index) chArray[index] = (char) bytes[index];
            result = new string(chArray);
        }
        else
        {
            // Otherwise the bytes are decoded as UTF-16 little-endian.
            result = Encoding.Unicode.GetString(bytes, 0, bytes.Length);
        }

        result = string.Intern(result);
        dict.Add(id, result);
        // 418 matches the dictionary capacity. Reaching it releases the reader and keys, and a
        // later miss would reopen the resource.
        if (dict.Count == 418)
        {
            rdr.Close();
            rdr = null;
            tokenKey = null;
            sharedKey = null;
        }

        return result;
    }
}
