/*
 * Declares the UI layer, message box type and confirm enums, and a singleton manager for the
 * static UI. Init loads the static UI prefab once and keeps references to its parts, and the main
 * screen pieces are exposed as settable properties. The manager keeps a registry of layer masks by
 * layer and routes every message box through the single UIMessageBox. It also turns main screen
 * button names into actions: Back closes the top UI, the energy plus button asks to buy energy,
 * and other names map to a UIConfig to open. Init must run before any message box call, since
 * those use the references it fills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// UI层级：数值越大越靠后（z轴），更高的层级会开启新的UI层
/// </summary>
public enum UILayerIndex
{
    None = -1,
    Layer_Default = 0,
    Layer_Panel = 100,
    Layer_Pop = 150,
    Layer_Tips = 200,
    Layer_System = 300,
}

public enum UIMessageBoxType
{
    SingleOK,
    OkCancel,
}

public enum UIMessageBoxConfirmType
{
    OK,
    Cancel,
    /// <summary>
    /// An alias with the same value as OK, so either name compares equal.
    /// </summary>
    Ok = OK,
}

/// <summary>
/// UI管理器：静态UI（UI控制器、遮罩、提示、消息框）和主界面的各部分
/// </summary>
public partial class MyUIManager : mySingleton<MyUIManager>
{
    public const string StaticUIPath = "static_ui";

    /// <summary>
    /// One mask per layer; registering another mask for the same layer replaces the first.
    /// </summary>
    private readonly Dictionary<UILayerIndex, UILayerMask> _layerMasks = new Dictionary<UILayerIndex, UILayerMask>();

    public StaticGameUI UI_Static { get; set; }
    public UIControl UI_Control { get; set; }
    public UITopTint UI_TopTint { get; set; }
    public UIFatalMessage UI_FatalMessage { get; set; }
    public UITextTint UI_TextTint { get; set; }
    public UIMessageBox UI_MessageBox { get; set; }

    public UIMain UI_Main { get; set; }
    public UIMainMenu UI_MainMenu { get; set; }
    public UIInfos UI_Infos { get; set; }
    public UIHead UI_Head { get; set; }
    public UIGroupBattle UI_Battles { get; set; }

    /// <summary>
    /// 创建常驻的静态UI，并找到其中的各个部分
    /// </summary>
    public void Init()
    {
        GameObject prefab = Resources.Load(NativePath.Pkg_UIPath + StaticUIPath) as GameObject;
        GameObject root = UnityEngine.Object.Instantiate(prefab) as GameObject;
        root.name = prefab.name;
        // The other parts are searched including inactive objects, because the call used here only
        // finds active ones; the first match is taken.
        UI_Control = root.GetComponentInChildren<UIControl>();
        UI_TopTint = root.GetComponentsInChildren<UITopTint>(true)[0];
        UI_FatalMessage = root.GetComponentsInChildren<UIFatalMessage>(true)[0];
        UI_TextTint = root.GetComponentsInChildren<UITextTint>(true)[0];
        UI_MessageBox = root.GetComponentsInChildren<UIMessageBox>(true)[0];
    }

    #region layer masks
    public void RegisterLayerMask(UILayerMask mask)
    {
        _layerMasks[mask.Index] = mask;
    }

    public void UnregisterLayerMask(UILayerIndex index)
    {
        _layerMasks.Remove(index);
    }

    public UILayerMask GetLayerMask(UILayerIndex index)
    {
        UILayerMask mask;
        // Returns null when no mask is registered for the layer.
        _layerMasks.TryGetValue(index, out mask);
        return mask;
    }
    #endregion

    #region message box
    public void ShowMessageBox(string text)
    {
        ShowMessageBox(text, UIMessageBoxType.SingleOK, null);
    }

    public void ShowMessageBox(string text, UIMessageBoxType type)
    {
        ShowMessageBox(text, type, null);
    }

    /// <summary>
    /// tag：调用方的标记，消息框不使用
    /// </summary>
    public void ShowMessageBox(string text, UIMessageBoxType type, Action<UIMessageBoxConfirmType> callback, int tag = 0)
    {
        // There is a single box, so a new call replaces the text and callback of a box that is
        // already open.
        UI_MessageBox.SetContent(text, type, callback);
        UI_MessageBox.Show();
    }
    #endregion

    #region main ui
    /// <summary>
    /// 主菜单展开时显示主界面的遮罩（点击遮罩收起菜单）
    /// </summary>
    public void UpdateMainUIMask()
    {
        if (UI_Main != null && UI_Main.Mask != null)
        {
            // The mask is shown only when the main menu exists and is expanded.
            UI_Main.Mask.SetActive(UI_MainMenu != null && UI_MainMenu.Show);
        }
    }

    /// <summary>
    /// 层级变化后：有界面打开时收起主菜单，回到主城时取消主菜单的选中按钮，并更新遮罩
    /// </summary>
    public void UpdateMaskAndMainMenu()
    {
        if (UI_MainMenu != null && UI_Control != null && UI_Control.CurrentLayer != null)
        {
            // Any UI open on the current layer collapses the menu; only with none open on the
            // default layer is the selected button cleared.
            if (UI_Control.CurrentLayer.NumUI > 0)
            {
                UI_MainMenu.Show = false;
            }
            else if (UI_Control.IsDefaultLayer)
            {
                UI_MainMenu.SetSelectedButton(null, false);
            }
        }
        UpdateMainUIMask();
    }

    /// <summary>
    /// 主界面按钮名对应的界面：按钮以界面名命名，货币栏的加号按钮对应点金手和充值
    /// </summary>
    public UIConfig MainMenuButtonReflect(string name)
    {
        // These two plus buttons map to fixed UIs. Any other name must match a UIConfig member
        // exactly, since Enum.IsDefined is case-sensitive: "ui_Charge" gives UIConfig.ui_Charge,
        // and an unknown or empty name gives ui_None.
        if (name == UIBtnConfig.btn_addcoin.ToString())
        {
            return UIConfig.ui_AddCoin;
        }
        if (name == UIBtnConfig.btn_addgold.ToString())
        {
            return UIConfig.ui_Charge;
        }
        if (!string.IsNullOrEmpty(name) && Enum.IsDefined(typeof(UIConfig), name))
        {
            return (UIConfig)Enum.Parse(typeof(UIConfig), name);
        }
        return UIConfig.ui_None;
    }

    /// <summary>
    /// 执行主界面按钮：返回键关闭最上面的界面，体力加号购买体力，其他按钮打开对应界面；打不开时返回false
    /// </summary>
    public bool ButtonExecute(string name)
    {
        if (UI_Control == null)
        {
            return false;
        }
        // Back reports success even when no UI is open to close.
        if (name == BackButton)
        {
            UIBase top = UI_Control.CurrentLayer.GetTop();
            if (top != null)
            {
                top.Close();
            }
            return true;
        }
        if (name == UIBtnConfig.btn_addenergy.ToString())
        {
            BuyEnergy();
            return true;
        }
        UIConfig ui = MainMenuButtonReflect(name);
        if (ui == UIConfig.ui_None)
        {
            return false;
        }
        if (UI_MainMenu != null)
        {
            // The menu is collapsed before the UI is opened, and the result is false when ShowUI
            // returns null.
            UI_MainMenu.Show = false;
        }
        return UI_Control.ShowUI(ui) != null;
    }

    public const string BackButton = "Back";

    /// <summary>
    /// 确认后购买体力
    /// </summary>
    private void BuyEnergy()
    {
        MyEnergyManager energy = mySingleton<MyEnergyManager>.Instance;
        // The text is formatted with the cost, the amount of energy and energy.buy_times, and the
        // purchase is sent only on OK.
        string text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("energy_buy_tint"),
            energy.GetBuyEnergyCost(), energy.GetBuyEnergyNum(), energy.buy_times);
        ShowMessageBox(text, UIMessageBoxType.OkCancel, type =>
        {
            if (type == UIMessageBoxConfirmType.OK)
            {
                mySingleton<MyNetManager>.Instance.playerController.BuyEnergy();
            }
        });
    }

    public object FindChild(GameObject parent, string name)
    {
        // Searches the parent itself and all its descendants, inactive ones included, and returns
        // the first GameObject with that exact name, or null if there is none.
        foreach (Transform child in parent.GetComponentsInChildren<Transform>(true))
        {
            if (child.name == name)
            {
                return child.gameObject;
            }
        }
        return null;
    }
    #endregion
}
