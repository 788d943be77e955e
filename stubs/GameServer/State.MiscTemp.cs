using proto;

namespace GameServer
{
    // Temporary until the shared helpers exist (items: AddGoods, lead: AddExp).
    public partial class State
    {
        void MiscExp(int exp)
        {
            player.exp += exp;
            while (player.exp_max > 0 && player.exp >= player.exp_max)
            {
                player.exp -= player.exp_max;
                player.level++;
                player.exp_max = player.level * 100;
            }
        }
    }
}
