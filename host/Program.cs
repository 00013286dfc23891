// The host example (a stand-in for Unity's editor, scenes and player input, not part of the game): the start: options and standard input.
using System;

/// <summary>
/// Starts the host example: options from the command line, commands from standard input.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        var options = new HostOptions();
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--prefs": options.prefs = args[++i]; break;
                case "--onboarding": options.onboarding = true; break;
                case "--dropdown": options.dropdown = true; break;
                case "--seed": options.seed = int.Parse(args[++i]); break;
                default:
                    Console.Error.WriteLine($"unknown option '{args[i]}'; options: --prefs FILE, --onboarding, --dropdown, --seed N");
                    return 2;
            }
        }

        Host.Start(options);
        Host.RunAll(Console.In);
        return 0;
    }
}
