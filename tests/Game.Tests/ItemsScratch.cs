using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ItemsScratch
{
    readonly ITestOutputHelper _out;
    public ItemsScratch(ITestOutputHelper o) { _out = o; Game.Boot(); }

    [Fact]
    public void Explore()
    {
        try { Game.EnterTown(); } catch (Exception e) { _out.WriteLine("! " + e.Message); }
        Player.Frames(5);
        string[] script = System.IO.File.ReadAllLines("/tmp/items/scratch/cmds.txt");
        foreach (string line in script)
        {
            if (line.Trim() == "" || line.StartsWith("#")) continue;
            _out.WriteLine("> " + line);
            string[] p = line.Split(new[] { ' ' }, 2);
            try
            {
                if (p[0] == "show") _out.WriteLine(Start.Show(p.Length > 1 ? Start.Find(p[1]) : null));
                else if (p[0] == "tap") Start.Tap(p[1]);
                else if (p[0] == "wait") Game.Until(() => false, float.Parse(p[1]));
                else if (p[0] == "eval") _out.WriteLine(Eval(p[1]));
            }
            catch (Exception e) { _out.WriteLine("! " + e); }
            Game.Until(() => false, 0.3f);
        }
    }

    static string Eval(string what)
    {
        switch (what)
        {
            case "player": return Newtonsoft.Json.JsonConvert.SerializeObject(PlayerInfo.Instance);
            case "state": return Newtonsoft.Json.JsonConvert.SerializeObject(Game.Server.State.goods);
        }
        return "?";
    }
}
