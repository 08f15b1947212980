// Stand-in for UnityEngine's Animator, animator controllers and AnimationClip (the engine cannot run
// here): a controller is a list of layers of named states, each playing one clip; the Animator keeps
// (state, normalizedTime) per layer and advances it once per frame, with an optional forward root motion.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        internal float clipLength = 1f, rootSpeed;
        internal bool looping;
    }

    public class AnimationClipPair
    {
        public AnimationClip originalClip;
    }

    public class RuntimeAnimatorController : Object
    {
        internal class State
        {
            public string name, next;
            public AnimationClip clip;
        }

        internal class Layer
        {
            public string name;
            public List<State> states = new List<State>();
            public State Find(string stateName) => states.Find(s => s.name == stateName);
        }

        internal List<Layer> layers = new List<Layer>();

        internal virtual List<Layer> Layers => layers;
        internal virtual AnimationClip Effective(AnimationClip clip) => clip;

        // The distinct clips of all states, in order.
        internal List<AnimationClip> BaseClips()
        {
            List<AnimationClip> clips = new List<AnimationClip>();
            foreach (Layer layer in Layers)
                foreach (State state in layer.states)
                    if (state.clip != null && !clips.Contains(state.clip)) clips.Add(state.clip);
            return clips;
        }

        public AnimationClip[] animationClips => BaseClips().ConvertAll(Effective).ToArray();
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        RuntimeAnimatorController baseController;
        Dictionary<AnimationClip, AnimationClip> overrides = new Dictionary<AnimationClip, AnimationClip>();

        // Wrapping another override controller flattens it: its base and its overrides are taken over.
        public RuntimeAnimatorController runtimeAnimatorController
        {
            set
            {
                AnimatorOverrideController inner = value as AnimatorOverrideController;
                baseController = inner != null ? inner.baseController : value;
                overrides = inner != null ? new Dictionary<AnimationClip, AnimationClip>(inner.overrides) : new Dictionary<AnimationClip, AnimationClip>();
            }
        }

        internal override List<Layer> Layers => baseController != null ? baseController.Layers : new List<Layer>();

        internal override AnimationClip Effective(AnimationClip clip) =>
            clip != null && overrides.TryGetValue(clip, out AnimationClip replacement) ? replacement : clip;

        public AnimationClipPair[] clips => BaseClips().ConvertAll(c => new AnimationClipPair { originalClip = c }).ToArray();

        // By the original clip's name; a name that is not a clip of the base controller is ignored.
        public AnimationClip this[string name]
        {
            set
            {
                AnimationClip original = BaseClips().Find(c => c.name == name);
                if (original == null) return;
                if (value == null) overrides.Remove(original);
                else overrides[original] = value;
            }
        }
    }

    public struct AnimatorStateInfo
    {
        internal string state, layer;
        internal float time;

        public bool IsName(string name) => state != null && (name == state || name == layer + "." + state);
        public float normalizedTime => time;
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip animationClip;

        public AnimationClip clip => animationClip;
    }

    public class Animator : Behaviour
    {
        RuntimeAnimatorController controller;
        string[] states = new string[0];
        float[] times = new float[0];

        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }

        // A new controller keeps each layer's state if it has a state of that name, else the layer
        // starts its default (first) state at 0.
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => controller;
            set
            {
                controller = value;
                List<RuntimeAnimatorController.Layer> layers = value != null ? value.Layers : new List<RuntimeAnimatorController.Layer>();
                string[] newStates = new string[layers.Count];
                float[] newTimes = new float[layers.Count];
                for (int i = 0; i < layers.Count; i++)
                {
                    bool keep = i < states.Length && layers[i].Find(states[i]) != null;
                    newStates[i] = keep ? states[i] : layers[i].states.Count > 0 ? layers[i].states[0].name : null;
                    newTimes[i] = keep ? times[i] : 0f;
                }
                states = newStates;
                times = newTimes;
            }
        }

        public int layerCount => states.Length;

        RuntimeAnimatorController.Layer LayerAt(int layer) =>
            controller != null && layer >= 0 && layer < states.Length ? controller.Layers[layer] : null;

        RuntimeAnimatorController.State Current(int layer) => LayerAt(layer)?.Find(states[layer]);

        // Applied at once; a state the layer does not have is ignored.
        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (LayerAt(layer)?.Find(stateName) == null) return;
            states[layer] = stateName;
            times[layer] = normalizedTime;
        }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name) hash = (hash ^ c) * 16777619;
                return hash;
            }
        }

        public bool HasState(int layerIndex, int stateID) =>
            LayerAt(layerIndex)?.states.Exists(s => StringToHash(s.name) == stateID) == true;

        public string GetLayerName(int layerIndex) => LayerAt(layerIndex)?.name;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => Current(layerIndex) == null ? new AnimatorStateInfo()
            : new AnimatorStateInfo { state = states[layerIndex], layer = GetLayerName(layerIndex), time = times[layerIndex] };

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            RuntimeAnimatorController.State state = Current(layerIndex);
            AnimationClip clip = state != null ? controller.Effective(state.clip) : null;
            return clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { animationClip = clip } };
        }

        // normalizedTime += dt * speed / clip length; a state with a next state moves on at 1. Root motion:
        // layer 0's clip moves the object forward at its root speed while it plays (or loops).
        internal override void Advance(float deltaTime)
        {
            if (controller == null || speed == 0f) return;
            for (int i = 0; i < states.Length; i++)
            {
                RuntimeAnimatorController.State state = Current(i);
                if (state == null) continue;
                AnimationClip clip = controller.Effective(state.clip);
                bool moving = clip != null && (clip.looping || times[i] < 1f);
                times[i] += deltaTime * speed / Math.Max(clip != null ? clip.clipLength : 1f, 0.0001f);
                if (i == 0 && applyRootMotion && moving && clip.rootSpeed > 0f && speed > 0f)
                    transform.position = transform.position + transform.forward * (clip.rootSpeed * deltaTime * speed);
                if (state.next != null && times[i] >= 1f)
                {
                    states[i] = state.next;
                    times[i] = 0f;
                }
            }
        }

        internal override void OnCloned()
        {
            states = (string[])states.Clone();
            times = (float[])times.Clone();
        }
    }
}
