/*
 * Shows one dungeon monster as a grid cell. Awake creates the tip and registers it with UIItem
 * before any data arrives. DoSetData then reads a MonsterConfig, sets the frame and head icon,
 * copies its fields into a MonsterTipData for the tip, and sizes the cell by boss type.
 */
using UnityEngine;

public class UIDungeonMonsterItem : UIGridItem
{
	public tk2dUIItem UIItem;
	public tk2dSprite Icon;
	public tk2dSprite Color;
	public tk2dSprite BossSign;
	public MonsterTips Prefab_Tips;
	
	private MonsterConfig _monster;
	private MonsterTips _tips;
	
	void Awake ()
	{
		if (_tips == null)
		{
			_tips = UIFactory.Instance.CreateTipInstance<MonsterTips>(TipsType.tip_Monster);
			_tips.transform.parent = transform;
			_tips.transform.localPosition = new Vector3(0f, 55f, 0f);
		}
		_tips.Register(UIItem);
	}
	
	protected override void DoSetData (IGridDataHolder data)
	{
		base.DoSetData (data);
		_monster = data as MonsterConfig;
		Color.SetSprite("hero_icon_frame_" + (ushort)_monster.color);
		
		Icon.SetSprite(mySingleton<MyResourceManager>.Instance.GetHeroHeadAtlas(),
			string.Empty + _monster.icon);
		
		if (_tips == null)
		{
			_tips = Instantiate(Prefab_Tips) as MonsterTips;
			_tips.transform.parent = transform;
			_tips.transform.localPosition = new Vector3(0f, 55f, 0f);
		}
		// The tip marks any nonzero boss_type as a boss. The sign and full scale below appear only
		// for boss_type 1, so other nonzero values still get the 0.8 scale.
		_tips.SetData(new MonsterTipData(){
			name = _monster.name,
			color = _monster.color,
			desc = _monster.desc,
			level = _monster.lv,
			icon = _monster.icon,
			boss = _monster.boss_type != 0
		});
		if (_monster.boss_type == 1)
		{
			Icon.scale = Color.scale = new Vector3(1f,1f);
			BossSign.gameObject.SetActive(true);
		}
		else
		{
			Icon.scale = Color.scale = new Vector3(0.8f,0.8f);
			BossSign.gameObject.SetActive(false);
		}
	}
	
	private void _OnListHeroClick()
	{
	}
	
	public MonsterConfig MonsterConfig
	{
		get
		{
			return _monster;
		}
	}
}
