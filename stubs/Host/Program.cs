// The host stand-in's console: prints the screen after the start and after each input line.
using System;
using Lorrorix.Host;

var host = AppHost.Start();
Console.WriteLine(host.Text());
Console.WriteLine(Commands.Help);
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    var result = Commands.Execute(host, line);
    if (result != null)
        Console.WriteLine(result);
    host.Settle();
    Console.WriteLine(host.Text());
}
host.Dispose();
