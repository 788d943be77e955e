/*
 * Redraws the arena screen only when a UIArena is the topmost view of the current layer. If
 * another view covers it, or no layer exists, nothing is redrawn.
 */
namespace model
{
    /// <summary>
    /// 竞技场数据变化后刷新打开的竞技场界面
    /// </summary>
    public class ArenaUpdateModel : Model
    {
        public override bool Update()
        {
            UIControl control = mySingleton<MyUIManager>.Instance.UI_Control;
            if (control != null && control.CurrentLayer != null)
            {
                UIArena arenaUI = control.CurrentLayer.GetTop() as UIArena;
                if (arenaUI != null)
                {
                    arenaUI.UpdateArena();
                }
            }
            return false;
        }
    }
}
