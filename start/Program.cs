// The start: launches MainActivity in the stand-in Android host and drives it with commands read from
// standard input, one per line; after each command it prints what the screen shows.
using System;
using System.Globalization;
using Android;

namespace Start
{
    public static class Program
    {
        const string Help =
            "commands:\n" +
            "  click ID|CLASS|TEXT          click a view (by id name, class name or its text)\n" +
            "  longclick ID|CLASS|TEXT      long-click a view\n" +
            "  pick LIST POSITION           pick a row of a list (LIST: id name or index of the visible lists)\n" +
            "  longpick LIST POSITION       long-click a row of a list\n" +
            "  type ID TEXT...              type text into a text field\n" +
            "  touch ID down|move|up X Y    touch a view at x, y\n" +
            "  back                         press back\n" +
            "  menu ACTION_ID               choose a menu or bar action by its id name (or 'home')\n" +
            "  button TEXT|positive|negative|neutral|INDEX   press a button (or item) of the open dialog\n" +
            "  pickfile PATH                the file the next file picker returns\n" +
            "  dump                         show the screen\n" +
            "  pump | wait [MS]             run queued work (wait: move time on by MS, default 1000)\n" +
            "  quit                         leave";

        public static int Main(string[] args)
        {
            string data = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                {
                    data = args[++i];
                }
            }
            if (data == null)
            {
                Console.Error.WriteLine("usage: start --data DIR   (then commands on standard input; 'help' lists them)");
                return 2;
            }
            Host.Launch(typeof(ProLandscapeCompanion.Droid.MainActivity), data);
            Console.Write(Host.Dump());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                string rest = line.Substring(w[0].Length).Trim();
                string cmd = w[0].ToLowerInvariant();
                try
                {
                    if (cmd == "quit" || cmd == "exit")
                    {
                        break;
                    }
                    if (cmd == "help")
                    {
                        Console.WriteLine(Help);
                        continue;
                    }
                    if (!Run(cmd, w, rest))
                    {
                        Console.WriteLine("unknown or incomplete command; 'help' lists them");
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("[error] " + ex.GetType().Name + ": " + ex.Message);
                }
                Console.Write(Host.Dump());
            }
            return 0;
        }

        static bool Run(string cmd, string[] w, string rest)
        {
            switch (cmd)
            {
                case "click":
                    if (rest.Length == 0) return false;
                    Host.Click(rest);
                    return true;
                case "longclick":
                    if (rest.Length == 0) return false;
                    Host.LongClick(rest);
                    return true;
                case "pick":
                case "longpick":
                    if (w.Length < 3) return false;
                    int position = int.Parse(w[2], CultureInfo.InvariantCulture);
                    if (cmd == "pick")
                    {
                        Host.PickItem(w[1], position);
                    }
                    else
                    {
                        Host.LongPickItem(w[1], position);
                    }
                    return true;
                case "type":
                    if (w.Length < 2) return false;
                    Host.Type(w[1], rest.Substring(w[1].Length).Trim());
                    return true;
                case "touch":
                    if (w.Length < 5) return false;
                    Host.Touch(w[1], w[2], float.Parse(w[3], CultureInfo.InvariantCulture), float.Parse(w[4], CultureInfo.InvariantCulture));
                    return true;
                case "back":
                    Host.Back();
                    return true;
                case "menu":
                    if (w.Length < 2) return false;
                    Host.Menu(w[1]);
                    return true;
                case "button":
                    if (rest.Length == 0) return false;
                    Host.DialogButton(rest);
                    return true;
                case "pickfile":
                    if (rest.Length == 0) return false;
                    Host.PickFile(rest);
                    Console.WriteLine("the next file picker returns " + rest);
                    return true;
                case "dump":
                    return true;
                case "pump":
                    Host.Settle();
                    return true;
                case "wait":
                    Host.Advance(w.Length > 1 ? long.Parse(w[1], CultureInfo.InvariantCulture) : 1000);
                    Host.Settle();
                    return true;
                default:
                    return false;
            }
        }
    }
}
