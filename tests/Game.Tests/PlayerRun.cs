/*
 * Runs the Player as a player would: a fresh process with its own save folder, commands on
 * standard input, and what it printed and saved to read back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json.Linq;

public class PlayerRun
{
    public readonly string Data;
    public string Output { get; private set; } = "";

    /// <summary>When set, the game's random draws repeat from run to run (the Player's --seed).</summary>
    public int? Seed;

    public PlayerRun()
    {
        Data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Data);
    }

    /// <summary>A run whose first start is already behind it: terms accepted, garage tutorial done.</summary>
    public static PlayerRun Veteran(Dictionary<string, object> prefs = null)
    {
        PlayerRun run = new PlayerRun();
        Dictionary<string, object> all = new Dictionary<string, object> { { "FirstStart", 1 }, { "IsGuide", 1 } };
        if (prefs != null)
        {
            foreach (KeyValuePair<string, object> pair in prefs) all[pair.Key] = pair.Value;
        }
        run.SetPrefs(all);
        return run;
    }

    /// <summary>Runs the Player on these command lines (quit is added) and keeps what it printed.</summary>
    public string Play(params string[] commands)
    {
        ProcessStartInfo info = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            WorkingDirectory = AppContext.BaseDirectory
        };
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Player.dll"));
        info.ArgumentList.Add("--data");
        info.ArgumentList.Add(Data);
        if (Seed != null)
        {
            info.ArgumentList.Add("--seed");
            info.ArgumentList.Add(Seed.Value.ToString());
        }
        using (Process p = Process.Start(info))
        {
            System.Threading.Tasks.Task<string> err = p.StandardError.ReadToEndAsync();
            System.Threading.Tasks.Task<string> outp = p.StandardOutput.ReadToEndAsync();
            foreach (string c in commands) p.StandardInput.WriteLine(c);
            p.StandardInput.WriteLine("quit");
            p.StandardInput.Close();
            if (!p.WaitForExit(120000))
            {
                p.Kill(true);
                throw new TimeoutException("the Player did not stop");
            }
            Output = outp.Result + err.Result;
        }
        return Output;
    }

    /// <summary>The output after the last line that echoes this command.</summary>
    public string After(string command)
    {
        int i = Output.LastIndexOf("> " + command, StringComparison.Ordinal);
        return i < 0 ? "" : Output.Substring(i);
    }

    /// <summary>The saved PlayerPrefs.</summary>
    public JObject Prefs
    {
        get
        {
            string file = Path.Combine(Data, PrefsFileName);
            return File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
        }
    }

    public string Pref(string key)
    {
        JToken t = Prefs[key];
        return t == null ? null : t.ToString();
    }

    public double Number(string key)
    {
        return double.Parse(Pref(key), System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>Writes saved values before a start, as an earlier session would have left them.</summary>
    public void SetPrefs(Dictionary<string, object> values)
    {
        JObject prefs = Prefs;
        foreach (KeyValuePair<string, object> pair in values) prefs[pair.Key] = JToken.FromObject(pair.Value);
        File.WriteAllText(Path.Combine(Data, PrefsFileName), prefs.ToString());
    }

    /// <summary>Writes the phone's settings (phone.json: channel, remote config answer) before a start.</summary>
    public void SetPhone(string json)
    {
        File.WriteAllText(Path.Combine(Data, "phone.json"), json);
    }

    public static string PrefsFileName = "playerprefs.json";
}
