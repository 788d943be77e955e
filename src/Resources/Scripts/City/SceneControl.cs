/*
 * Tints the sky sprite by the server hour each time the scene is enabled, and registers as the
 * tutorial activator for scenes. When a tutorial activates, it finds the child building bound to
 * the trigger's UI and rotates the camera so that building sits at the top of the earth. It
 * unregisters from the tutorial manager on destroy.
 */
using UnityEngine;

public class SceneControl : MonoBehaviour, ITutorialActivator
{
    public tk2dSlicedSprite Sky;

    public ParticleSystem[] Particles;

    public MainCameraControl CameraControl = null;

    private SceneBuilding[] _buildings = null;

    private void Awake()
    {
        // Children are collected once here; GetBuilding only searches this array, so buildings
        // added later are never found.
        _buildings = this.gameObject.GetComponentsInChildren<SceneBuilding>();

        mySingleton<MyTutorialManager>.Instance.RegisterTutorialUI(this);
    }

    private void OnEnable()
    {
        //天空颜色
        System.DateTime time = GameUtility.GetDateTime(ServerTime.Time);
        // h runs from 0 at midnight towards 1 before the next midnight.
        float h = (float)time.Hour / 24;
        
        // The sine peaks at noon and is lowest at midnight; hour 12 gives h 0.5 and value 1.0,
        // hour 18 gives h 0.75 and about 0.79, and hour 0 gives 0.3.
        float value = 0.3f + 0.7f * Mathf.Sin(Mathf.PI * h);
        Sky.color = new Color(value, value, value);
    }

    private SceneBuilding GetBuilding(UIConfig ui)
    {
        foreach (SceneBuilding building in _buildings)
        {
            if (building.BindingUI == ui)
            {
                return building;
            }
        }

        return null;
    }

    #region ITutorialActivator
    public TutorialActivatorID ActivatorID
    {
        get { return TutorialActivatorID.Scenes; }
    }

    public bool ActiveTutorialUI(TutorialConfig config, TutorialEvent e)
    {
        // Only the first item of the tutorial config is checked and turned into a trigger.
        if (!mySingleton<MyTutorialManager>.Instance.IsFinishedTrigger(config.items[0]))
        {
            TutorialTrigger_Building trigger = mySingleton<MyTutorialManager>.Instance.CreateTrigger<TutorialTrigger_Building>(TutorialTriggerType.Building);
            trigger.TriggerConfig = mySingleton<MyTutorialManager>.Instance.GetTutorialTriggerConfig(config.items[0]);

            // The trigger config's integer param is read as a UIConfig value to pick the building.
            UIConfig ui = (UIConfig)System.Enum.ToObject(typeof(UIConfig), trigger.TriggerConfig.param);
            SceneBuilding building = GetBuilding(ui);
            trigger.UIItem = building.Button;

            // The building is placed in the earth's local space and z is dropped, so the angle is
            // measured in that plane from the local up vector.
            Vector3 pos = CameraControl.Earth.transform.InverseTransformPoint(building.transform.position);
            pos.z = 0;
            Vector3 orgpos = new Vector3(0f, 1f, 0f);
            float angle = Vector3.Angle(pos, orgpos);
            // Vector3.Angle has no sign, so the cross product's z picks the direction; pos (1,0,0)
            // gives angle 90 and cross z 1, which keeps +90, while pos (-1,0,0) gives cross z -1
            // and so -90.
            if (Vector3.Cross(pos, orgpos).z < 0)
            {
                angle = -angle;
            }

            CameraControl.RotateTo(angle, true);

            mySingleton<MyTutorialManager>.Instance.RegisterTrigger(trigger);
        }
        // True is returned even when the trigger was already finished and nothing was set up.
        return true;
    }

    public void DeactiveTutorialUI()
    {

    }
    #endregion

    private void OnDisable()
    {

    }

    private void OnDestroy()
    {
        mySingleton<MyTutorialManager>.Instance.UnregisterTutorialUI(this);
    }
}
