/*
 * Describes one compose rule (cost, rate, resulting goods and the materials it needs) and works
 * out from the held material collections how many times the rule can be carried out at most.
 */
using UnityEngine;
using System.Collections.Generic;


public class ComposeJsonData
{
    public List<ComposeConfig> rules;
}

[System.Serializable]
public class ComposeConfig
{
    public int compose_id;
    public GoodsType type;
    public int subtype;
    public int coin;
    public int rate;
    public int goods_tid;
    public int show_lv;
    public int[] material_id;
    public int[] material_num;
    public MyGoodsManager.TypeCollection[] collections;
    public int max_count
    {
        get
        {
            // Starts from a cap of 999 and stops early once a material allows zero runs;
            // collections and material_num are read with the same index, so material_num needs at
            // least as many entries as collections.
            int count = 999, i = 0, len = collections.Length;
            float need = 0;
            while (count > 0 && i < len)
            {
                need = material_num[i];
                // Runs this material allows: for example, a Count of 10 with 3 needed gives
                // floor(3.33) = 3, and a later Count of 3 with 2 needed lowers the result to 1.
                count = Mathf.Min(count, Mathf.FloorToInt(collections[i].Count / need));
                ++i;
            }
            return count;
        }
    }
}
