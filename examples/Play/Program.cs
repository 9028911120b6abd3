// The start: builds the level ("infinite" or "debug" for those modes), then runs one command a line.
using System;
using System.Globalization;

CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
var level = Level.Build(args.Length > 0 ? args[0] : "");
string line;
while ((line = Console.ReadLine()) != null)
{
    try
    {
        level.Command(line);
    }
    catch (Exception e)
    {
        Console.WriteLine($"cannot run '{line}': {(e.InnerException ?? e).Message}");
    }
}
