// The start: launches MainActivity in the stand-in Android host and drives it with commands read from
// standard input, one per line; after each command it prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using Android;

namespace Start
{
    public static class Program
    {
        /// <summary>
        /// Printed by the help command; it is the only list of the verbs that Run accepts, besides
        /// help and quit.
        /// </summary>
        const string Help =
            "commands (put a name with spaces in \"double quotes\"):\n" +
            "  click ID|CLASS|TEXT          click a view (by id name, class name, text or @drawable name;\n" +
            "                               NAME[N] takes the N-th match, from 0)\n" +
            "  longclick ID|CLASS|TEXT      long-click the list row that holds this view\n" +
            "  pick LIST POSITION           pick a row of a list (LIST: id name or index of the visible lists;\n" +
            "                               legacy_bar picks from the bar's drop-down)\n" +
            "  longpick LIST POSITION       long-click a row of a list\n" +
            "  type ID|LABEL TEXT...        type text into a text field (or the one after a label)\n" +
            "  touch ID down|move|up X Y [X2 Y2]  touch a view at x, y (with X2 Y2: two fingers, a pinch)\n" +
            "  back                         press back\n" +
            "  menu ACTION_ID               choose a menu or bar action by its id name (or 'home')\n" +
            "  button TEXT|positive|negative   press a button of the open dialog\n" +
            "  pickfile PATH                the file the next file picker returns\n" +
            "  dump                         show the screen\n" +
            "  pump | wait [MS]             run queued work (wait: move time on by MS, default 1000)\n" +
            "  quit                         leave";

        /// <summary>
        /// Needs --data DIR; launches MainActivity and prints the first screen, then runs one
        /// command per input line until quit, exit or end of input.
        /// </summary>
        public static int Main(string[] args)
        {
            string data = null;
            for (int i = 0; i < args.Length; i++)
            {
                // A --data given as the last argument has no value and is ignored, which leads to
                // the usage message.
                if (args[i] == "--data" && i + 1 < args.Length)
                {
                    data = args[++i];
                }
            }
            if (data == null)
            {
                Console.Error.WriteLine("usage: start --data DIR   (then commands on standard input; 'help' lists them)");
                // Exit code 2 marks a missing data folder; a normal end returns 0.
                return 2;
            }
            Host.Launch(typeof(ProLandscapeCompanion.Droid.MainActivity), data);
            Console.Write(Host.Dump());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                // Blank lines and lines starting with # are skipped, so a command file can carry
                // notes.
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                string[] w = Words(line);
                // rest is everything after the first word, with its quotes kept: for click "Save
                // As", w is [click, Save As] and rest is "Save As" in quotes.
                string rest = line.Substring(line.IndexOf(' ') < 0 ? line.Length : line.IndexOf(' ')).Trim();
                string cmd = w[0].ToLowerInvariant();
                try
                {
                    // Quit leaves without a final dump, and help and unknown commands also skip
                    // the dump below.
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
                    // A failing command, such as a pick with a position that is not a number,
                    // prints the exception and the loop goes on; the screen is still dumped.
                    Console.WriteLine("[error] " + ex.GetType().Name + ": " + ex.Message);
                }
                Console.Write(Host.Dump());
            }
            return 0;
        }

        // Splits a command line at spaces; "double quotes" keep a name with spaces together.
        static string[] Words(string line)
        {
            List<string> words = new List<string>();
            int i = 0;
            while (i < line.Length)
            {
                if (line[i] == ' ')
                {
                    i++;
                    continue;
                }
                int end;
                // A quote without a closing partner is not treated as a quote: the word is read up
                // to the next space with the quote mark kept.
                if (line[i] == '"' && (end = line.IndexOf('"', i + 1)) > 0)
                {
                    words.Add(line.Substring(i + 1, end - i - 1));
                    i = end + 1;
                    continue;
                }
                end = line.IndexOf(' ', i);
                end = end < 0 ? line.Length : end;
                words.Add(line.Substring(i, end - i));
                i = end;
            }
            return words.ToArray();
        }

        static bool Run(string cmd, string[] w, string rest)
        {
            switch (cmd)
            {
                case "click":
                    // Click, longclick and button take rest rather than w[1], so an unquoted name
                    // with spaces still reaches the host whole; Trim removes the outer quotes.
                    if (rest.Length == 0) return false;
                    Host.Click(rest.Trim('"'));
                    return true;
                case "longclick":
                    if (rest.Length == 0) return false;
                    Host.LongClick(rest.Trim('"'));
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
                    // For type "Quote for" Hello world, w[1] is Quote for (9 characters), rest
                    // starts with a quote, so 11 characters are skipped and Hello world is typed.
                    Host.Type(w[1], rest.Substring(rest.StartsWith("\"") ? w[1].Length + 2 : w[1].Length).Trim());
                    return true;
                case "touch":
                    if (w.Length < 5) return false;
                    // Two fingers need all seven words; with five or six, the second point is null
                    // and a sixth word is ignored.
                    Host.Touch(w[1], w[2], float.Parse(w[3], CultureInfo.InvariantCulture), float.Parse(w[4], CultureInfo.InvariantCulture),
                        w.Length >= 7 ? float.Parse(w[5], CultureInfo.InvariantCulture) : (float?)null, w.Length >= 7 ? float.Parse(w[6], CultureInfo.InvariantCulture) : (float?)null);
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
                    Host.DialogButton(rest.Trim('"'));
                    return true;
                case "pickfile":
                    if (rest.Length == 0) return false;
                    Host.PickFile(rest);
                    Console.WriteLine("the next file picker returns " + rest);
                    return true;
                case "dump":
                    // Does nothing here, because Main dumps after every accepted command.
                    return true;
                case "pump":
                    Host.Settle();
                    return true;
                case "wait":
                    // Moves the clock on by MS, or 1000 without one, and then runs the work that
                    // has come due.
                    Host.Advance(w.Length > 1 ? long.Parse(w[1], CultureInfo.InvariantCulture) : 1000);
                    Host.Settle();
                    return true;
                default:
                    return false;
            }
        }
    }
}
