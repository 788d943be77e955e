/*
 * A grid cell that shows one avatar head sprite and passes its click to the grid's OnClick
 * handler.
 */
using UnityEngine;

public class UIAvatarItem : UIGridItem
{
    public tk2dUIItem UIItem;
    public tk2dSprite Icon;
    private UIAvatarItemData _data;

    void Awake()
    {
        UIItem.OnClick += OnItemClick;
    }

    private void OnItemClick()
    {
        if (OnClick != null)
        {
            OnClick(this);
        }
    }

    /// <summary>
    /// Data that is not a UIAvatarItemData leaves the old sprite in place. Otherwise the avatar id,
    /// as a string, names the sprite in the hero head atlas.
    /// </summary>
    protected override void DoSetData(IGridDataHolder data)
    {
        _data = data as UIAvatarItemData;
        if (_data == null)
        {
            return;
        }

        Icon.SetSprite(mySingleton<MyResourceManager>.Instance.GetHeroHeadAtlas(), string.Empty + _data.avatar_id);
    }

    public UIAvatarItemData Data
    {
        get { return _data; }
    }
}
