using System.Reflection;

internal static class EnvironmentInfo
{
    private static readonly Assembly ThisAssembly = typeof(EnvironmentInfo).Assembly;

    // The company that makes this program.
    public static string rn()
    {
        return ((AssemblyCompanyAttribute) ThisAssembly.GetCustomAttribute(typeof(AssemblyCompanyAttribute))).Company;
    }

    // The name of this program.
    public static string rp()
    {
        return ((AssemblyProductAttribute) ThisAssembly.GetCustomAttribute(typeof(AssemblyProductAttribute))).Product;
    }
}
