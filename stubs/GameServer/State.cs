using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using proto;

namespace GameServer
{
    /// <summary>The one player's state. Each area adds its part (a partial class) and its seed file under data/state.</summary>
    public partial class State
    {
        /// <summary>Held while a request is answered; a timer that changes the state takes it too.</summary>
        public static readonly object Lock = new object();

        /// <summary>The account that logged in last.</summary>
        public string account;
        public p_player player = new p_player();
        public List<p_hero> heroes = new List<p_hero>();
        public List<p_hero_formation> formation = new List<p_hero_formation>();
        public List<p_goods_goods_info> goods = new List<p_goods_goods_info>();
        public List<p_dungeon_state> dungeons = new List<p_dungeon_state>();
        public List<int> chests_got = new List<int>();
        public List<t_mail_one> mails = new List<t_mail_one>();
        public int energy_buy_times;

        public static State Load(string folder)
        {
            State state = new State();
            if (Directory.Exists(folder))
                foreach (string file in Directory.GetFiles(folder, "*.json"))
                    JsonConvert.PopulateObject(File.ReadAllText(file), state);
            return state;
        }

        /// <summary>Server time in seconds since 1970.</summary>
        public static int Now { get { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }
    }
}
