// Stand-in for SmoothMoves bone animation: a bone is a child object of that name; nothing is animated.
using UnityEngine;

namespace SmoothMoves
{
    public class BoneAnimation : MonoBehaviour
    {
        public Color mMeshColor = Color.white;

        public Transform GetBoneTransform(string boneName)
        {
            foreach (Transform t in GetComponentsInChildren<Transform>(true))
                if (t.name == boneName)
                    return t;
            return null;
        }
    }

    public class UserTriggerEvent
    {
        public string tag;
        public string animationName;
    }
}
