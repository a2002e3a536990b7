using System;

/// <summary>
/// `dotnet run --project host [-- SceneName]`: starts at MainMenu or the scene named, then reads
/// one command a line from standard input (see Shell).
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        Shell shell = Shell.Start(args.Length > 0 ? args[0] : "MainMenu");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "quit") break;
            string output = shell.Run(line);
            if (output.Length > 0) Console.WriteLine(output);
        }
        return 0;
    }
}
