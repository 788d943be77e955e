using System.Collections.Generic;
using proto;

namespace GameServer
{
    public partial class State
    {
        /// <summary>Values the client keeps on the server (the tutorial's progress: key 1 tutorials, key 2 triggers).</summary>
        public List<p_client_value> client_values = new List<p_client_value>();
    }
}
