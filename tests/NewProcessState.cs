using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs a job in a new AppDomain, as on the next start of the program: the library's static state
// (ScanSettings.Current, the registry store) is loaded anew there, from the given working folder.
public static class NewProcessState
{
    public static string Run(string folder, CrossAppDomainDelegate job)
    {
        var previousFolder = Environment.CurrentDirectory;
        var domain = AppDomain.CreateDomain("next start", null, AppDomain.CurrentDomain.SetupInformation);
        try
        {
            Environment.CurrentDirectory = folder;
            domain.DoCallBack(job);
            return (string) domain.GetData("result");
        }
        finally
        {
            Environment.CurrentDirectory = previousFolder;
            AppDomain.Unload(domain);
        }
    }

    public static void Report(string result)
    {
        AppDomain.CurrentDomain.SetData("result", result);
    }

    public static string NewFolder()
    {
        var folder = Path.Combine(Path.GetTempPath(), "dff-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }
}
