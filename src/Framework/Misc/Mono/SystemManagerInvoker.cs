using UnityEngine;
using Misc.Core.Managers;

namespace Misc.Core.Mono
{
    /// <summary>
    /// Hands Unity's messages on the framework object to the SystemManager.
    /// </summary>
    public class SystemManagerInvoker : MonoBehaviour
    {
        void Awake()
        {
            SystemManager.Instance.ProcessAwake();
        }

        void Update()
        {
            SystemManager.Instance.ProcessUpdate();
        }

        void FixedUpdate()
        {
            SystemManager.Instance.ProcessFixedUpdate();
        }

        void LateUpdate()
        {
            SystemManager.Instance.ProcessLateUpdate();
        }

        void OnLevelWasLoaded(int level)
        {
            SystemManager.Instance.ProcessLevelLoaded(level);
        }
    }
}

namespace Misc.Core
{
    /// <summary>
    /// Keeps the framework object alive across scenes.
    /// </summary>
    public class FrameworkMonoBehaviour : MonoBehaviour
    {
        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }
    }
}
