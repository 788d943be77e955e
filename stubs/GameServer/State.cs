using System;
using System.IO;
using Newtonsoft.Json;

namespace GameServer
{
    /// <summary>The one player's state. Each area adds its part (a partial class) and its seed file under data/state.</summary>
    public partial class State
    {
        public proto.p_player player = new proto.p_player();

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
