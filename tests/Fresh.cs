// Each test runs in a fresh load of the game (the engine's and the Account's state are static), with its own
// persistentDataPath, one test at a time.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Fresh
{
    // the serializer too: its type cache would hand a later load the save types of an earlier one
    static readonly string[] gameAssemblies = { "Tests", "Example", "Game", "Stubs", "System.Runtime.Serialization.Formatters" };

    // Outside a fresh load: runs the calling test again inside one, with a new data folder, and answers true.
    // Inside: answers false, and the test goes on.
    public static bool Isolate(object test, [CallerMemberName] string method = null)
    {
        // GameContext names itself "game", so only code loaded through it sees this.
        if (AssemblyLoadContext.GetLoadContext(typeof(Fresh).Assembly).Name == "game")
            return false;
        // A new temporary folder for each run, so no test reads another test's save.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory("kawaii-test").FullName);
        Restart(test, method);
        return true;
    }

    // Runs a test's method in another fresh load of the game, on the same data folder: the game started again.
    public static void Restart(object test, string method)
    {
        var context = new GameContext();
        // The same test type, but taken from the Tests assembly loaded into the new context.
        var type = context.LoadFromAssemblyName(new AssemblyName("Tests")).GetType(test.GetType().FullName);
        // Type lookups by name during the test also resolve in the new context.
        using (context.EnterContextualReflection())
        {
            try
            {
                type.GetMethod(method).Invoke(Activator.CreateInstance(type), null);
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the test's own exception with its stack, so a failed assert shows as
                // itself.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    class GameContext : AssemblyLoadContext
    {
        public GameContext() : base("game") { }

        protected override Assembly Load(AssemblyName name)
        {
            // Null leaves every other assembly to the default context, so Xunit and the runtime
            // stay shared.
            return Array.IndexOf(gameAssemblies, name.Name) < 0 ? null
                : LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
        }
    }

    // What the game prints from now on.
    public static StringWriter Output()
    {
        var output = new StringWriter();
        Console.SetOut(output);
        return output;
    }
}
