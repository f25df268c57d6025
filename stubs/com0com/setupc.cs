/*
 * Stand-in for the port-pair driver's setup program (setupc.exe, run by com0com.cs from the
 * com0com folder under Program Files). It makes no ports: it keeps the pairs in pairs.txt in its
 * working folder and answers the calls com0com.cs makes:
 *   list                                   prints "CNCAn PortName=..." and "CNCBn PortName=..."
 *   --silent install PARAMS_A PARAMS_B     adds a pair at the lowest free n
 *   --silent change CNCAn|CNCBn PARAMS     changes that side's parameters
 *   --silent remove n                      removes pair n
 * com0com.cs wraps its arguments in quotes, so they may arrive as one argument.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

class Setupc
{
    const string StateFile = "pairs.txt";

    static int Main(string[] args)
    {
        List<string> words = string.Join(" ", args).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
            .Where(w => w != "--silent").ToList();
        SortedDictionary<int, string[]> pairs = Load();
        if (words.Count == 0)
            return 1;
        switch (words[0])
        {
            case "list":
                foreach (KeyValuePair<int, string[]> pair in pairs)
                {
                    Console.WriteLine("       CNCA" + pair.Key + " " + pair.Value[0]);
                    Console.WriteLine("       CNCB" + pair.Key + " " + pair.Value[1]);
                }
                return 0;
            case "install":
                int n = 0;
                while (pairs.ContainsKey(n))
                    n++;
                pairs[n] = new[] { words[1], words[2] };
                break;
            case "change":
                int side = words[1].StartsWith("CNCA") ? 0 : 1;
                pairs[int.Parse(words[1].Substring(4))][side] = Merge(pairs[int.Parse(words[1].Substring(4))][side], words[2]);
                break;
            case "remove":
                pairs.Remove(int.Parse(words[1]));
                break;
            default:
                Console.Error.WriteLine("setupc: unknown command " + words[0]);
                return 1;
        }
        Save(pairs);
        Console.WriteLine("setupc: " + string.Join(" ", words));
        return 0;
    }

    /// <summary>
    /// Parameters given replace the ones of the same name; the others stay.
    /// </summary>
    static string Merge(string old, string changes)
    {
        var prms = new List<KeyValuePair<string, string>>();
        foreach (string p in (old + "," + changes).Split(','))
        {
            string[] kv = p.Split('=');
            prms.RemoveAll(x => x.Key == kv[0]);
            prms.Add(new KeyValuePair<string, string>(kv[0], kv.Length > 1 ? kv[1] : ""));
        }
        return string.Join(",", prms.Select(x => x.Key + "=" + x.Value));
    }

    static SortedDictionary<int, string[]> Load()
    {
        var pairs = new SortedDictionary<int, string[]>();
        if (File.Exists(StateFile))
        {
            foreach (string line in File.ReadAllLines(StateFile))
            {
                string[] f = line.Split('\t');
                if (f.Length == 3)
                    pairs[int.Parse(f[0])] = new[] { f[1], f[2] };
            }
        }
        return pairs;
    }

    static void Save(SortedDictionary<int, string[]> pairs)
    {
        File.WriteAllLines(StateFile, pairs.Select(p => p.Key + "\t" + p.Value[0] + "\t" + p.Value[1]).ToArray());
    }
}
