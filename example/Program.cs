using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// dotnet run --project example -- [--remote] SCRIPT: boots the game and runs the script's commands.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        var script = args.FirstOrDefault(a => a != "--remote");
        if (script == null)
        {
            Console.Error.WriteLine("usage: dotnet run --project example -- [--remote] SCRIPT");
            return 1;
        }
        Host.Boot(args.Contains("--remote"));
        foreach (var raw in File.ReadLines(script))
        {
            var line = raw.Split('#')[0].Trim();
            if (line.Length == 0)
            {
                continue;
            }
            if (Application.quitRequested)
            {
                break;
            }
            Console.WriteLine("> " + line);
            Host.Execute(line);
        }
        return 0;
    }
}
