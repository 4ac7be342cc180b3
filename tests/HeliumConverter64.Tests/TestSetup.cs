/*
 * Runs before any test: points the settings folder (the user's application data) at a fresh
 * temporary folder, so the tests never touch real settings, and builds the program's container
 * once. The tests share the program's static settings, so they run one at a time.
 */
using System.Runtime.CompilerServices;
using HeliumConverter64.Bootstrapper;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HeliumConverter64.Tests;

internal static class TestSetup
{
    public static readonly string Root = Path.Combine(Path.GetTempPath(), "hc64-tests-" + Guid.NewGuid().ToString("N"));

    [ModuleInitializer]
    internal static void Init()
    {
        // The application data folder on Linux; .NET names it only when it exists.
        var config = Directory.CreateDirectory(Path.Combine(Root, "config")).FullName;
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
        AppBootstrapper.ConfigureApplication();
    }

    public static string Data(string name) => Path.Combine(AppContext.BaseDirectory, "Data", name);
}
