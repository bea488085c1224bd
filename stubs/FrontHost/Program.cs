// Stand-in for the host program: it loads the plug-in, creates the orders that are typed, shows
// them, and disposes the plug-in at 'quit' or the end of input.
using FrontHost;
using Plugin.App.Services;
using Resto.Front.Api.Data.Organization;
using System;
using System.IO;

var host = new Host(
    Path.Combine(AppContext.BaseDirectory, "config"),
    new User { Name = "Cashier", Type = UserType.EMPLOYEE, Pin = new GeneralConstantsService().IikoUserPin },
    new User { Name = "Courier", Type = UserType.COURIER });
const string Usage = "Commands: hall|pickup|courier <items> [comment] (items: soup+bread,pizza+cheese/pasta), show, quit";
host.Attach();
var plugin = new Plugin.EntryPoint();
Console.WriteLine(Usage);
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    var words = line.Trim().Split(' ', 3);
    try
    {
        if (words[0] == "show")
        {
            Console.Write(host.Show());
        }
        else if (words.Length > 1)
        {
            var order = host.CreateOrder(words[0], words[1], words.Length > 2 ? words[2] : null);
            Console.WriteLine($"Order {order.Number} created.");
        }
        else if (words[0].Length > 0)
        {
            Console.WriteLine(Usage);
        }
    }
    catch (Exception e)
    {
        Console.WriteLine(e.Message);
    }
}

plugin.Dispose();
