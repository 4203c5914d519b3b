using System;
using Microsoft.Win32;

/// <summary>
/// Derives 12-character keys from strings by mapping a running sum of character codes into a stored
/// alphabet, and checks them against two values kept under one HKLM registry path. ComputeKeyA and
/// ComputeKeyB differ only in the per-character offset, 27 versus 51. BuildMachineKey uses its own
/// alphabet and offset 8 on a string from MachineIdentity. IsRegistryMismatch, MatchesKeyA and
/// MatchesKeyB return true when a stored or supplied value equals a key derived from another value
/// or from BuildMachineKey. The static constructor sets the path and alphabet once.
/// </summary>
public sealed class RegistrySettings
{
    private static string sRegPath;
    private static string sKeyChars;
    private static int iKeyLength;

    static RegistrySettings()
    {
        // Built once; every registry method opens this same subkey under HKLM.
        sRegPath = StringResources.GetString(1424028224) + EnvironmentInfo.rn() + StringResources.GetString(1424019367) +
                   EnvironmentInfo.rp();
        sKeyChars = StringResources.GetString(1424028178);
        // This is the output length for both ComputeKey methods, but their padding step hardcodes
        // 12 on its own, so the two must change together.
        iKeyLength = 12;
    }

    public static string ComputeKeyA(string str)
    {
        var strPassword = string.Empty;
        // Normalises the input to exactly 12 characters. Longer input is cut and shorter input
        // repeats cyclically, so "abcde" becomes "abcdeabcdeab". Empty input throws
        // IndexOutOfRangeException at str[0].
        if (str.Length != 12)
        {
            if (str.Length > 12)
            {
                strPassword = str.Remove(12);
            }
            else
            {
                var x = 0;
                while (strPassword.Length != 12)
                {
                    strPassword += str[x];
                    x++;
                    if (x == str.Length) x = 0;
                }
            }
        }
        else
        {
            strPassword = str;
        }

        var strResult = string.Empty;
        var z = 0;
        var i = 0;
        var j = 27;
        while (i < iKeyLength)
        {
            // z is a running sum that is never reset, so each output character depends on all
            // earlier ones. For example, a first character 'A' (65) gives z = 92 before it is
            // reduced below the alphabet length.
            z += strPassword[i] + j;
            while (z >= sKeyChars.Length) z -= sKeyChars.Length;
            strResult += sKeyChars[z];
            i++;
        }

        return strResult;
    }


    public static string ComputeKeyB(string str)
    {
        var strPassword = string.Empty;
        if (str.Length != 12)
        {
            if (str.Length > 12)
            {
                strPassword = str.Remove(12);
            }
            else
            {
                var x = 0;
                while (strPassword.Length != 12)
                {
                    strPassword += str[x];
                    x++;
                    if (x == str.Length) x = 0;
                }
            }
        }
        else
        {
            strPassword = str;
        }

        var strResult = string.Empty;
        var z = 0;
        var i = 0;
        // Only this offset differs from ComputeKeyA, so the same input yields a different key.
        var j = 51;
        while (i < iKeyLength)
        {
            z += strPassword[i] + j;
            while (z >= sKeyChars.Length) z -= sKeyChars.Length;
            strResult += sKeyChars[z];
            i++;
        }

        return strResult;
    }

    public static bool IsRegistryMismatch()
    {
        try
        {
            // A missing subkey returns false. A missing value makes ToString throw, and the catch
            // also turns that into false.
            var rk = Registry.LocalMachine;
            var key = rk.OpenSubKey(sRegPath);
            if (key == null) return false;
            var sRSerial = key.GetValue(StringResources.GetString(1424028315)).ToString();
            var sRCID = key.GetValue(StringResources.GetString(1424028300)).ToString().ToUpper();
            var sSerial = ComputeKeyB(sRSerial);
            var sCurrentCID = BuildMachineKey();
            // Returns true when the second stored value, uppercased, equals the key derived from
            // the first stored value or from the current BuildMachineKey result.
            if (sRCID == sSerial) return true;
            if (sRCID == ComputeKeyB(sCurrentCID).ToUpper()) return true;
            return false;
        }
        catch (Exception)
        {
            return false;
        }
    }


    public static bool MatchesKeyA(string currentHardDiskValue, string registeredKey)
    {
        // Uses ComputeKeyB, while MatchesKeyB uses ComputeKeyA.
        var valuetocheck = ComputeKeyB(currentHardDiskValue);
        var SerialNumber = BuildMachineKey();
        var machineKey = ComputeKeyB(SerialNumber).ToUpper();
        if (valuetocheck == registeredKey.ToUpper()) return true;
        // Unlike the first check, registeredKey is compared here without uppercasing, so it
        // matches only if it is already upper case.
        if (registeredKey == machineKey) return true;
        return false;
    }


    public static bool MatchesKeyB(string currentHardDiskValue, string registeredKey)
    {
        var valuetocheck = ComputeKeyA(currentHardDiskValue);
        var SerialNumber = BuildMachineKey();
        var machineKey = ComputeKeyA(SerialNumber).ToUpper();
        if (valuetocheck == registeredKey.ToUpper()) return true;
        if (registeredKey == machineKey) return true;
        return false;
    }


    public static string ReadRegistryValue()
    {
        var strRetKey = string.Empty;

        try
        {
            var rk = Registry.LocalMachine;
            var key = rk.OpenSubKey(sRegPath);
            // Returns the first stored value, or empty when the subkey is missing or any read
            // fails.
            if (key == null)
                strRetKey = string.Empty;
            else
                strRetKey = key.GetValue(StringResources.GetString(1424028315)).ToString();
        }
        catch (Exception)
        {
            strRetKey = string.Empty;
        }

        return strRetKey;
    }


    public static void WriteRegistryValues(string regkey, string regcid)
    {
        try
        {
            var rk = Registry.LocalMachine;
            // CreateSubKey opens the key if it already exists. Any failure, such as lacking write
            // access to HKLM, is discarded and nothing reports it.
            var sk1 = rk.CreateSubKey(sRegPath);
            sk1.SetValue(StringResources.GetString(1424028315), regkey);
            sk1.SetValue(StringResources.GetString(1424028300), regcid);
        }
        catch (Exception)
        {
        }
    }


    public static string BuildMachineKey()
    {
        // Falls back to MachineIdentity.ek() only when el() returns an empty string.
        var destination = MachineIdentity.el();
        if (destination.Length == 0) destination = MachineIdentity.ek();
        var str = StringResources.GetString(1424028241);
        var j = 12;
        var strPassword = string.Empty;
        if (destination.Length != 12)
        {
            if (destination.Length > 12)
            {
                strPassword = destination.Remove(12);
            }
            else
            {
                var x = 0;
                while (strPassword.Length != 12)
                {
                    // char plus int gives an int, so this appends decimal text: 'A' (65) appends
                    // "68", two or three characters per step.
                    strPassword += destination[x] + 3;
                    x++;
                    if (x == destination.Length) x = 0;
                }
            }
        }
        else
        {
            strPassword = destination;
        }

        var strResult = string.Empty;
        var z = 0;
        var i = 0;
        while (i < j)
        {
            // The same running-sum mapping as ComputeKeyA, but with offset 8 and the alphabet read
            // into str above.
            z += strPassword[i] + 8;
            while (z >= str.Length) z -= str.Length;
            strResult += str[z];
            i++;
        }

        return strResult;
    }
}
