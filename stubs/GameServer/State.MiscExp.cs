using System;
using proto;

namespace GameServer
{
    // Player experience and level-up (misc's awards and adventure's AdventureExp use it).
    public partial class State
    {
        /// <summary>Adds experience; each level takes exp_max (100 a level), and a new level raises the hero level cap
        /// to the player's level and energy_max to its role_energy_max row.</summary>
        public void MiscExp(int exp)
        {
            int[] energyMax = LitJson.JsonMapper.ToObject<int[]>(Configs.Get<GameConfigCollection>("game").GameConfigs["role_energy_max"].Replace("\"", ""));
            player.exp += exp;
            while (player.exp_max > 0 && player.exp >= player.exp_max && player.level < GameUtility.MAX_ROLE_LEVEL)
            {
                player.exp -= player.exp_max;
                player.level++;
                player.exp_max = player.level * 100;
                player.hero_level = player.level;
                player.energy_max = energyMax[Math.Min(player.level, energyMax.Length) - 1];
            }
        }
    }
}
