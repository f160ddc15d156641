// Stand-in for the phone: starts the app, prints its screen whenever it changes, and runs the commands typed on standard input.
using System;
using System.Threading;
using HeadlessDevice;

Phone.Start();
string shown = null;
new Thread(() =>
{
    while (true)
    {
        var text = Phone.Text();
        if (text != shown)
            Console.WriteLine((shown = text) + Environment.NewLine + "----");
        Thread.Sleep(200);
    }
}) { IsBackground = true }.Start();

string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    try
    {
        if (line.Trim() != "" && !Phone.Run(line))
        {
            Console.WriteLine("the app closed");
            break;
        }
    }
    catch (Exception e)
    {
        Console.WriteLine($"{line}: {e.Message}");
    }
    shown = null;
}
