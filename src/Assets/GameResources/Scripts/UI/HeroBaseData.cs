/*
 * Per-hero data record that GridLayout can take through IGridDataHolder.
 */
using UnityEngine;

public class HeroBaseData : IGridDataHolder {

    public int id;
    public int tid;
    public int level;
    public int star;
    public HeroConfig config;
    public HeroColor color;

}
