using System;
using System.Linq;
using UnityEngine;

// The start: builds the chosen scene, then runs each step and prints what the screen would show.
if (args.Length == 0 || !Host.Scenes.Contains(args[0]))
{
    Console.WriteLine("usage: dotnet run --project example -- climber|catch|falling|flock STEP...");
    return 1;
}
Host.Start(args[0]);
Console.WriteLine($"{"start",-16} {Host.Describe()}");
foreach (var step in args.Skip(1))
{
    if (Application.quitting) break;
    Host.Step(step);
    Console.WriteLine($"{step,-16} {Host.Describe()}");
}
return 0;
