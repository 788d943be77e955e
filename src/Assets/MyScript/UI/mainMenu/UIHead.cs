/*
 * Player header widget. On Awake it registers itself as the UI manager's head, finds its level,
 * name and VIP text children by name, and fills them from the player info. It refreshes again on
 * every enable, so the first activation fills it twice (Awake, then OnEnable). A child that is
 * missing or renamed is skipped and simply stops updating.
 */
using UnityEngine;

public class UIHead : MonoBehaviour
{
    public GameObject Frame_Gold;
    public GameObject Frame_Silver;
    public tk2dSprite HeadIcon;
    
    private GameObject _CurrentFrame;
    private TextMesh _RoleLevel;
    private TextMesh _RoleName;
    private tk2dTextMesh _VipLevel;

    private void Awake()
    {
        MyUIManager.Instance.UI_Head = this;
        RefreshTextMeshes();
        UpdatePlayerInfo();
    }

    //重新根据子物体赋值(UI物体位置动了也要动代码 太坑了)
    private void RefreshTextMeshes()
    {
        // Only direct children are searched, matched by exact name; if two children share a name,
        // the later one wins.
        foreach (Transform child in transform)
        {
            if (null != child)
            {
                switch (child.name){
                    case "RoleLevel":
                        _RoleLevel = child.GetComponent<TextMesh>();
                        break;
                    case "RoleName":
                        _RoleName = child.GetComponent<TextMesh>();
                        break;
                    case "VipLevel":
                        _VipLevel = child.GetComponent<tk2dTextMesh>();
                        break;
                }
            }
        }
    }

    public void UpdatePlayerInfo()
    {
        // Name background lookups below always use the gold frame, because the current frame is
        // reset to it on every refresh.
        _CurrentFrame = Frame_Gold;

        if (_RoleLevel != null)
        {
            _RoleLevel.text = PlayerInfo.Instance.level.ToString();
        }

        if (_RoleName != null)
        {
            _RoleName.text = PlayerInfo.Instance.playerName;
        }

        if (_VipLevel != null)
        {
            // The VIP text is hidden when vip_level is 0 or less, but its text is still set, e.g.
            // "VIP0".
            _VipLevel.gameObject.SetActive(PlayerInfo.Instance.vip_level > 0);
            _VipLevel.text = "VIP" +PlayerInfo.Instance.vip_level;
        }

		GameObject picRoleName = MyUIManager.Instance.FindChild(_CurrentFrame, "NameBg") as GameObject;
		// The name background appears only once the player has a non-empty name.
		if(!string.IsNullOrEmpty(PlayerInfo.Instance.playerName)){
			picRoleName.SetActive(true);
		}else{
			picRoleName.SetActive(false);
		}

		HeadIcon.SetSprite(MyResourceManager.Instance.GetHeroHeadAtlas(),"" + PlayerInfo.Instance.head);
    }

    private void OnEnable()
    {
        UpdatePlayerInfo();
    }
}
