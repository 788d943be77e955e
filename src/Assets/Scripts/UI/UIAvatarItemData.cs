/*
 * Grid data holder that carries one avatar id, used to pick a head sprite.
 */
using UnityEngine;

public class UIAvatarItemData : IGridDataHolder
{
    public int avatar_id;
}
