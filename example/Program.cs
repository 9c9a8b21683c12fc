using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

// The start: frames run all the time; each typed line is one host event. End of input or
// QuitGame ends the program.
var host = new Host();
var lines = new BlockingCollection<string>();
new Thread(() =>
{
    string line;
    while ((line = Console.ReadLine()) != null) lines.Add(line);
    lines.CompleteAdding();
}) { IsBackground = true }.Start();

while (!Engine.quit && !lines.IsCompleted)
{
    if (lines.TryTake(out string line))
    {
        Console.WriteLine("> " + line);
        host.Do(line);
    }
    else Engine.Frame();
}
