/*
 * Keeps one persistent static UI root: on Awake it destroys any earlier registered instance,
 * survives scene loads, registers itself with the UI manager and turns its masks on.
 */
using UnityEngine;

public class StaticGameUI : MonoBehaviour
{

    public UIBase[] UIList;
    public GameObject UIMasks;

    void Awake()
    {
        if (mySingleton<MyUIManager>.Instance.UI_Static != null)
            Destroy(mySingleton<MyUIManager>.Instance.UI_Static.gameObject);

        DontDestroyOnLoad(gameObject);
        mySingleton<MyUIManager>.Instance.UI_Static = this;

        UIMasks.SetActive(true);
    }

}
