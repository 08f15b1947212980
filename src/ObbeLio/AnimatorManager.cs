using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ObbeLio
{
    /// <summary>
    /// The links from asset, cloth and face names to animation names, the controllers loaded for
    /// animation names, and playing a state until it has finished.
    /// </summary>
    public class AnimatorManager
    {
        /// <summary>
        /// Runs the coroutines that wait for a played state to finish. Main is always active, on
        /// every page.
        /// </summary>
        private MonoBehaviour runner;
        private Dictionary<string, string> basicAnimDic = new Dictionary<string, string>();
        private Dictionary<string, string> clothsAnimDic = new Dictionary<string, string>();
        private Dictionary<string, string> basicFaceDic = new Dictionary<string, string>();
        private Dictionary<string, RuntimeAnimatorController> controllerDic = new Dictionary<string, RuntimeAnimatorController>();

        public AnimatorManager(MonoBehaviour runner)
        {
            this.runner = runner;
        }

        public void AddBasicAnimlink(string assetName, string animName)
        {
            basicAnimDic[assetName] = animName;
        }

        public void AddClothsBasicAnimlink(string objName, string animName)
        {
            clothsAnimDic[objName] = animName;
        }

        public void AddBasicFacelink(string animName, string faceName)
        {
            basicFaceDic[animName] = faceName;
        }

        /// <summary>
        /// The animation linked to an asset name (compared in lower case), or "".
        /// </summary>
        public string GetBasicAnimlink(string assetName)
        {
            string animName;
            if (assetName != null && basicAnimDic.TryGetValue(assetName.ToLower(), out animName))
            {
                return animName;
            }
            return string.Empty;
        }

        /// <summary>
        /// The face linked to an animation name, or "".
        /// </summary>
        public string GetBasicFacelink(string animName)
        {
            string faceName;
            if (animName != null && basicFaceDic.TryGetValue(animName, out faceName))
            {
                return faceName;
            }
            return string.Empty;
        }

        /// <summary>
        /// Loads the controller of each queued animation name from Resources "Animator/<name>"
        /// (a missing one is skipped), using up the queue, then calls action once.
        /// </summary>
        public void InitRuntimeAnimatorController(Queue<string> animNames, Action action)
        {
            while (animNames.Count > 0)
            {
                string animName = animNames.Dequeue();
                if (controllerDic.ContainsKey(animName))
                {
                    continue;
                }
                RuntimeAnimatorController rc = Resources.Load<RuntimeAnimatorController>("Animator/" + animName);
                if (rc != null)
                {
                    controllerDic.Add(animName, rc);
                }
            }
            action();
        }

        /// <summary>
        /// Plays on layer 0 of go's Animator the state that key links to (a cloth link, then an
        /// asset link, else key itself), and calls action once the state has finished, frames
        /// later: when its normalized time reaches 1 or the Animator leaves it. An Animator with
        /// no controller gets the one loaded for that animation. With no Animator or no such
        /// state, action runs at once.
        /// </summary>
        public void PlayAnimatorEvent(string key, GameObject go, Action action)
        {
            string stateName;
            if (!clothsAnimDic.TryGetValue(key, out stateName))
            {
                stateName = GetBasicAnimlink(key);
                if (stateName == string.Empty)
                {
                    stateName = key;
                }
            }
            Animator animator = go == null ? null : go.GetComponent<Animator>();
            if (animator == null)
            {
                action();
                return;
            }
            RuntimeAnimatorController rc;
            if (animator.runtimeAnimatorController == null && controllerDic.TryGetValue(stateName, out rc))
            {
                animator.runtimeAnimatorController = rc;
            }
            if (!animator.HasState(0, Animator.StringToHash(stateName)))
            {
                action();
                return;
            }
            animator.Play(stateName, 0, 0f);
            runner.StartCoroutine(WaitPlayEnd(animator, stateName, action));
        }

        private IEnumerator WaitPlayEnd(Animator animator, string stateName, Action action)
        {
            yield return null;
            while (animator != null)
            {
                AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
                if (!info.IsName(stateName) || info.normalizedTime >= 1f)
                {
                    break;
                }
                yield return null;
            }
            action();
        }

        /// <summary>
        /// True once the current state of layer 0 has played to its end.
        /// </summary>
        public bool BolAnimPlayEnd(Animator animator)
        {
            if (animator == null)
            {
                return true;
            }
            return animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f;
        }

        /// <summary>
        /// How far the current clip of layer 0 has played, from 0 to 1.
        /// </summary>
        public float AnimationForHave(string faceAnimName, Animator animator)
        {
            if (animator == null)
            {
                return 0f;
            }
            float time = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
            return Math.Max(0f, Math.Min(1f, time));
        }
    }
}
