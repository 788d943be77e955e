/*
 * A popup with two avatar grids. The upper grid holds the basic avatars listed in game config, and
 * the lower grid holds icons of owned heroes with at least three stars. Clicking any cell sends a
 * change-avatar request and closes the popup. Update lays the hero section out below the basic
 * grid whenever that grid reports a layout pass.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
public class UIChangeAvatar : UIPopBase
{
    public GridLayout BasicAvatars;
    public GridLayout HeroAvatars;
    public GameObject HeroTitle;

    private readonly List<IGridDataHolder> _list_basic = new List<IGridDataHolder>();

    protected override void _Awake()
    {
        BasicAvatars.OnItemClick += OnAvatarItemClick;
        HeroAvatars.OnItemClick += OnAvatarItemClick;
    }

    private void OnAvatarItemClick(UIGridItem gridItem)
    {
        UIAvatarItem item = gridItem as UIAvatarItem;
        mySingleton<MyNetManager>.Instance.playerController.ChangeAvatar(item.Data.avatar_id);
        Close();
    }

    void Update()
    {
        // Example: if the basic grid area is 200 high, the title moves to y -220 and the hero grid
        // offset to y -355.
        if (BasicAvatars.ManualUpdate())
        {
            Vector3 titlePos = HeroTitle.transform.localPosition;
            titlePos.y = -BasicAvatars.AreaSize.y - 20f;
            HeroTitle.transform.localPosition = titlePos;

            HeroAvatars.Offset.y = -BasicAvatars.AreaSize.y - 155f;
            HeroAvatars.ManualUpdate();
        }
    }

    protected override void _OnActived()
    {
        // The basic list is built only once and reused on later activations. The hero list is
        // rebuilt every time because owned heroes change.
        if (_list_basic.Count == 0)
        {
            string heads = mySingleton<MyConfigManager>.Instance.GetGameConfig("role_create_avatar_list");
            heads = GameUtility.ReplaceJSONArray(heads);
            int[] avatarIds = JsonMapper.ToObject<int[]>(heads);
            foreach (var item in avatarIds)
            {
                _list_basic.Add(new UIAvatarItemData() { avatar_id = item });
            }
        }

        List<IGridDataHolder> list_hero = new List<IGridDataHolder>();
        Dictionary<int, HeroInfo> heroes = mySingleton<MyHeroManager>.Instance.GetHeroList();
        foreach (var hero in heroes.Values)
        {
            // Heroes with id 0 or below, with no heroData, or with fewer than three stars get no
            // cell.
            if (hero.id > 0 && hero.heroData != null && hero.heroData.star >= 3)
            {
                list_hero.Add(new UIAvatarItemData() { avatar_id = hero.heroConfig.icon });
            }
        }

        BasicAvatars.SetData(_list_basic);
        HeroAvatars.SetData(list_hero);
    }
}
