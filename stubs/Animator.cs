// Stands in for the Unity engine's animator: it plays no clips, but stores the parameters, layer weights and
// IK goals it is told, and each pass resets the goals to the bones' pose and calls OnAnimatorIK.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HumanBodyBones { Hips, LeftFoot, RightFoot, LeftToes, RightToes }

    public enum AvatarIKGoal { LeftFoot, RightFoot }

    // The controller asset: the layers it declares and the constant values its clips' curves give.
    public class RuntimeAnimatorController : Object
    {
        public string[] layers = { "Base Layer" };
        public Dictionary<string, float> curves = new Dictionary<string, float>();
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        readonly Vector3[] ikPositions = new Vector3[2];
        readonly Quaternion[] ikRotations = new Quaternion[2];
        readonly float[] ikPositionWeights = new float[2], ikRotationWeights = new float[2];

        public RuntimeAnimatorController runtimeAnimatorController = new RuntimeAnimatorController();
        public Vector3 bodyPosition { get; set; }

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float value) ? value : 0f;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;

        public int GetLayerIndex(string layerName) => Array.IndexOf(runtimeAnimatorController.layers, layerName);
        public void SetLayerWeight(int layerIndex, float weight) => layerWeights[layerIndex] = weight;
        public float GetLayerWeight(int layerIndex) => layerWeights.TryGetValue(layerIndex, out float weight) ? weight : 0f;

        public void SetIKPositionWeight(AvatarIKGoal goal, float value) => ikPositionWeights[(int)goal] = value;
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) => ikRotationWeights[(int)goal] = value;
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) => ikPositions[(int)goal] = goalPosition;
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) => ikRotations[(int)goal] = goalRotation;
        public Vector3 GetIKPosition(AvatarIKGoal goal) => ikPositions[(int)goal];
        public Quaternion GetIKRotation(AvatarIKGoal goal) => ikRotations[(int)goal];

        // The bone is the descendant named after it.
        public Transform GetBoneTransform(HumanBodyBones humanBoneId) => Find(transform, humanBoneId.ToString());

        static Transform Find(Transform parent, string name)
        {
            foreach (Transform child in parent.children)
            {
                Transform found = child.gameObject.name == name ? child : Find(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        // One pass: the curves set their parameters, the goals and body go back to the pose, then IK runs.
        public void Update(float deltaTime)
        {
            foreach (KeyValuePair<string, float> curve in runtimeAnimatorController.curves)
            {
                floats[curve.Key] = curve.Value;
            }
            bodyPosition = GetBoneTransform(HumanBodyBones.Hips).position;
            for (int goal = 0; goal < 2; goal++)
            {
                Transform foot = GetBoneTransform(goal == 0 ? HumanBodyBones.LeftFoot : HumanBodyBones.RightFoot);
                ikPositions[goal] = foot.position;
                ikRotations[goal] = foot.rotation;
            }
            gameObject.SendMessage("OnAnimatorIK", 0);
        }
    }
}
