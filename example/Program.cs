/*
 * Parses the command line into a preferences path, an optional seed and an optional script. It
 * then feeds the script's lines, or stdin's, one at a time to a GameRunner and prints each reply.
 */
using System;
using System.Globalization;
using System.IO;

namespace Example
{
    /// <summary>
    /// The start: dotnet run --project example -- [--prefs FILE] [--seed N] [SCRIPT]. Boots the
    /// game and runs the commands of SCRIPT, or of stdin, one a line.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Relative paths, including this default, are made absolute against the current
            // directory before they reach GameRunner.
            string prefs = "prefs.json";
            int? seed = null;
            string script = null;
            for (int i = 0; i < args.Length; i++)
            {
                // A flag given without a value falls through to the usage branch, because it
                // starts with "--". A second bare argument does too, because script is already set
                // by then.
                if (args[i] == "--prefs" && i + 1 < args.Length)
                {
                    prefs = args[++i];
                }
                else if (args[i] == "--seed" && i + 1 < args.Length)
                {
                    int value;
                    if (!int.TryParse(args[++i], NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                    {
                        Console.Error.WriteLine("error: --seed takes a whole number");
                        return 2;
                    }
                    seed = value;
                }
                else if (script == null && !args[i].StartsWith("--"))
                {
                    script = args[i];
                }
                else
                {
                    Console.Error.WriteLine("usage: Example [--prefs FILE] [--seed N] [SCRIPT]");
                    return 2;
                }
            }

            TextReader input;
            try
            {
                // A missing file surfaces as FileNotFoundException, which is an IOException, so it
                // is reported with exit code 2 before any game object is created.
                input = script == null ? Console.In : new StreamReader(script);
            }
            catch (IOException e)
            {
                Console.Error.WriteLine("error: " + e.Message);
                return 2;
            }

            GameRunner runner = new GameRunner(Path.GetFullPath(prefs), seed);
            using (input)
            {
                string line;
                // Quit is checked before each read, so lines after a quitting command are never
                // read.
                while (!runner.Quit && (line = input.ReadLine()) != null)
                {
                    string output = runner.Execute(line);
                    // A null reply prints nothing. Replies starting with "error:" go to stderr and
                    // the rest to stdout.
                    if (output == null)
                    {
                        continue;
                    }
                    if (output.StartsWith("error:"))
                    {
                        Console.Error.WriteLine(output);
                    }
                    else
                    {
                        Console.WriteLine(output);
                    }
                }
            }
            // The exit code is 0 once input ends or the runner quits, even if some commands
            // reported errors.
            return 0;
        }
    }
}
