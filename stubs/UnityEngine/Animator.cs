// Stand-in for the Unity engine's Animator: parameters, and state machines that the host builds in
// code (RuntimeAnimatorController), whose trigger transitions run the states' StateMachineBehaviours.
// There are no clips: IK and look-at settings are kept without effect, MatchTarget moves the object.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Avatar : Object { }

    public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }

    public enum AvatarTarget { Root, Body, LeftFoot, RightFoot, LeftHand, RightHand }

    public struct MatchTargetWeightMask
    {
        public Vector3 positionXYZWeight;
        public float rotationWeight;
        public MatchTargetWeightMask(Vector3 positionXYZWeight, float rotationWeight)
        {
            this.positionXYZWeight = positionXYZWeight;
            this.rotationWeight = rotationWeight;
        }
    }

    public struct AnimatorStateInfo
    {
        public int shortNameHash;
    }

    public class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>Named states, each with its behaviour types, the first the default; transitions on a trigger.</summary>
    public class RuntimeAnimatorController : Object
    {
        internal readonly List<KeyValuePair<string, Type[]>> states = new List<KeyValuePair<string, Type[]>>();
        internal readonly List<string[]> transitions = new List<string[]>();

        public RuntimeAnimatorController AddState(string name, params Type[] behaviours)
        {
            states.Add(new KeyValuePair<string, Type[]>(name, behaviours));
            return this;
        }

        /// <summary>A transition from the named state, or from any state when from is null.</summary>
        public RuntimeAnimatorController AddTransition(string from, string to, string trigger)
        {
            transitions.Add(new[] { from, to, trigger });
            return this;
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        readonly HashSet<int> triggers = new HashSet<int>();
        RuntimeAnimatorController controller;
        Dictionary<string, StateMachineBehaviour[]> behaviours;
        string state;
        bool entered;

        public Avatar avatar;
        public bool applyRootMotion;

        /// <summary>Each animator gets its own instances of the states' behaviours, as in the engine.</summary>
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set {
                controller = value;
                behaviours = new Dictionary<string, StateMachineBehaviour[]>();
                foreach (KeyValuePair<string, Type[]> s in value.states)
                    behaviours[s.Key] = Array.ConvertAll(s.Value, t => (StateMachineBehaviour)Activator.CreateInstance(t));
                state = value.states[0].Key;
                entered = false;
            }
        }

        /// <summary>A stable hash of the name.</summary>
        public static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(name)) hash = (hash ^ b) * 16777619;
            return (int)hash;
        }

        public void SetFloat(int id, float value) { floats[id] = value; }

        /// <summary>Moves the value toward the target over the damp time.</summary>
        public void SetFloat(int id, float value, float dampTime, float deltaTime)
        {
            float current = GetFloat(id);
            float next = dampTime > 0 ? current + (value - current) * Mathf.Clamp01(deltaTime / dampTime) : value;
            floats[id] = Math.Abs(next - value) < 0.001f ? value : next;
        }

        public float GetFloat(int id) { float v; floats.TryGetValue(id, out v); return v; }
        public void SetBool(int id, bool value) { bools[id] = value; }
        public bool GetBool(int id) { bool v; bools.TryGetValue(id, out v); return v; }
        public void SetInteger(int id, int value) { ints[id] = value; }
        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public int GetInteger(int id) { int v; ints.TryGetValue(id, out v); return v; }
        public void SetTrigger(int id) { triggers.Add(id); }
        public bool GetTrigger(int id) { return triggers.Contains(id); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { shortNameHash = state == null ? 0 : StringToHash(state) };
        }

        public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart, MatchTargetWeightMask weightMask, float startNormalizedTime, float targetNormalizedTime)
        {
            transform.position = matchPosition;
            transform.rotation = matchRotation;
        }

        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { }
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { }
        public void SetLookAtWeight(float weight) { }
        public void SetLookAtPosition(Vector3 lookAtPosition) { }

        /// <summary>
        /// One animator step: the default state is entered on the first; a set trigger takes the
        /// current state's transition (or an any-state one) and is used up; then the state updates.
        /// </summary>
        internal void Step()
        {
            if (controller == null) return;
            if (!entered) {
                entered = true;
                Tell(state, (b, info) => b.OnStateEnter(this, info, 0));
            }
            string[] taken = controller.transitions.Find(t => (t[0] == null || t[0] == state) && triggers.Contains(StringToHash(t[2])));
            if (taken != null) {
                triggers.Remove(StringToHash(taken[2]));
                Tell(state, (b, info) => b.OnStateExit(this, info, 0));
                state = taken[1];
                Tell(state, (b, info) => b.OnStateEnter(this, info, 0));
            }
            Tell(state, (b, info) => b.OnStateUpdate(this, info, 0));
        }

        void Tell(string stateName, Action<StateMachineBehaviour, AnimatorStateInfo> call)
        {
            AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
            foreach (StateMachineBehaviour b in behaviours[stateName]) {
                try { call(b, info); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
