using System;
using System.Management;
using System.Net.NetworkInformation;

internal static class MachineIdentity
{
    // The volume serial number of the system drive, or "" when it can't be read.
    public static string el()
    {
        try
        {
            var drive = Environment.GetEnvironmentVariable("SystemDrive") ?? "C:";
            using (var disk = new ManagementObject("win32_logicaldisk.deviceid=\"" + drive + "\""))
            {
                disk.Get();
                return (disk["VolumeSerialNumber"] ?? string.Empty).ToString();
            }
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    // The physical address of the first network adapter that has one, or "".
    public static string ek()
    {
        foreach (var adapter in NetworkInterface.GetAllNetworkInterfaces())
        {
            var address = adapter.GetPhysicalAddress().ToString();
            if (address.Length > 0) return address;
        }

        return string.Empty;
    }
}
