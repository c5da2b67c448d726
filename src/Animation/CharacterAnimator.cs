using Animancer;
using Sirenix.Serialization;
using System;
using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Entities;
using IXNOREN.Utils;
using NotNull = JetBrains.Annotations.NotNullAttribute;
using Object = UnityEngine.Object;

#if UNITY_EDITOR
using Sirenix.OdinInspector;
#endif

namespace IXNOREN.Animation
{
    public abstract class CharacterAnimator : EntityBehaviour
    {
        public Dictionary<RigKey, Transform> Rig = new Dictionary<RigKey, Transform>();

        [OdinSerialize]
        public Dictionary<CharacterLayer, AvatarMask> LayerMasks = new Dictionary<CharacterLayer, AvatarMask>();

        public AnimancerComponent Animancer;

        public AnimationMap Animations;

        public Animator Animator;

        public GameObject RigRoot;

        public InverseKinematics InverseKinematics;

        private Dictionary<Guid, TrackedAnimation> ActiveAnimations = new Dictionary<Guid, TrackedAnimation>();

        public abstract List<Transform> GetHandBones();
        public abstract List<Transform> GetFootBones();

        protected virtual void Awake()
        {
            Animancer = Animancer != null ? Animancer : gameObject.GetComponentInChildren<AnimancerComponent>();
            Animations = Animations != null ? Animations : gameObject.GetComponentInChildren<AnimationMap>();
            Animator = Animator != null ? Animator : gameObject.GetComponentInChildren<Animator>();
            RigRoot = RigRoot != null ? RigRoot : Rig.TryGetValue(RigKey.Root, out var root) ? root.gameObject : null;
            InverseKinematics = InverseKinematics != null
                ? InverseKinematics
                : gameObject.GetComponentInChildren<InverseKinematics>();

            InitiateLayerMasks();
        }

        private void InitiateLayerMasks()
        {
            LayerMasks = LayerMasks ?? new Dictionary<CharacterLayer, AvatarMask>();

            if (!LayerMasks.ContainsKey(CharacterLayer.Base))
            {
                Logger.Warning($"Missing base layer mask for Character Animator attached to '{gameObject.GetPath()}', attempting to create base mask using RigRoot '{RigRoot?.name ?? "NULL"}'");

                if (RigRoot != null)
                {
                    LayerMasks[CharacterLayer.Base] = new AvatarMask();
                    LayerMasks[CharacterLayer.Base].AddTransformPath(RigRoot.transform);
                }
                else
                {
                    Logger.Error($"Failed to consturct base layer mask for '{gameObject.GetPath()}' as RigRoot is NULL.");
                }
            }

            foreach (var entry in LayerMasks)
            {
                Animancer.Layers[(int)entry.Key].SetMask(entry.Value);
            }
        }

        public void Play(TrackedAnimation animation, float fadeDuration = 0.2f, CharacterLayer layer = CharacterLayer.Base)
        {
            if (animation == null)
            {
                return;
            }
            Animancer.Layers[(int)layer].Play(animation.State, fadeDuration);
            ActiveAnimations[animation.Guid] = animation;
        }

        public TrackedAnimation CreateAnimation(AnimationKey key,
                                                Action<TrackedAnimation> timeCallback = null,
                                                Action<TrackedAnimation> weightCallback = null)
        {
            TrackedAnimation animation = null;
            if (Animancer == null || Animations == null)
            {
                return animation;
            }
            animation = new TrackedAnimation(new ClipState(Animations.GetClip(key)), timeCallback, weightCallback);
            return animation;
        }

        public Tracked1DMixedAnimation Create1DMixedAnimation((AnimationKey key, float mix)[] animations,
                                                              Action<TrackedAnimation> timeCallback = null,
                                                              Action<TrackedAnimation> weightCallback = null)
        {
            Tracked1DMixedAnimation animation = null;
            LinearMixerState state = new LinearMixerState();
            if (Animancer == null || Animations == null)
            {
                return animation;
            }

            foreach (var (key, mix) in animations)
            {
                state.Add(Animations.GetClip(key), mix);
            }

            animation = new Tracked1DMixedAnimation(state, timeCallback, weightCallback);
            return animation;
        }

        public Tracked2DMixedAnimation Create2DMixedAnimation((AnimationKey key, Vector2 mix)[] animations,
                                                              Action<TrackedAnimation> timeCallback = null,
                                                              Action<TrackedAnimation> weightCallback = null)
        {
            Tracked2DMixedAnimation animation = null;
            DirectionalMixerState state = new DirectionalMixerState();
            if (Animancer == null || Animations == null)
            {
                return animation;
            }

            foreach (var (key, mix) in animations)
            {
                state.Add(Animations.GetClip(key), mix);
            }

            animation = new Tracked2DMixedAnimation(state, timeCallback, weightCallback);
            return animation;
        }

        public void StopLayer(CharacterLayer layer)
        {
            Animancer.Layers[(int)layer].Stop();
        }

        public void FadeOutLayer(CharacterLayer layer, float duration)
        {
            Animancer.Layers[(int)layer].StartFade(0.0f, duration);
        }

        public void ResumeAnimation(TrackedAnimation animation, CharacterLayer layer, float fadeDuration)
        {
            if (Animancer.Layers[(int)layer].GetTotalWeight() > 0.0f)
            {
                return;
            }

            Animancer.Layers[(int)layer].Play(animation.State, fadeDuration);
        }

        public void Stop(TrackedAnimation animation)
        {
            if (animation == null)
            {
                return;
            }

            animation.State.Stop();
            ActiveAnimations.Remove(animation.Guid);
        }

        public Transform GetRigPart(RigKey key)
        {
            if (Rig.TryGetValue(key, out var bone))
            {
                return bone;
            }
            return null;
        }

        public RigKey GetWhichBone(GameObject go)
        {
            if (Rig.IsNullOrEmpty())
            {
                return RigKey.None;
            }

            foreach (var entry in Rig)
            {
                if (entry.Value != null && entry.Value.gameObject == go)
                {
                    return entry.Key;
                }
            }

            return RigKey.None;
        }

        public Transform GetCommonBoneTransform(HumanBodyBones bone)
        {
            return Animator.GetBoneTransform(bone);
        }

        private void Update()
        {
            CullEndedAnimations();
        }

        private void CullEndedAnimations()
        {
            List<Guid> list = new List<Guid>();
            foreach (var entry in ActiveAnimations)
            {
                var animation = entry.Value;

                if (animation.State.Weight.IsZero() &&
                    animation.CanZeroWeightCallbackBeInvoked &&
                    animation.ZeroWeightCallback != null)
                {
                    animation.ZeroWeightCallback.Invoke(animation);
                    animation.CanZeroWeightCallbackBeInvoked = false;
                }
                else if (!animation.State.Weight.IsZero())
                {
                    animation.CanZeroWeightCallbackBeInvoked = true;
                }

                if (animation.State.NormalizedTime >= 1.0f)
                {
                    list.Add(animation.Guid);

                    if (animation.TimeFinishedCallback != null)
                    {
                        animation.TimeFinishedCallback.Invoke(animation);
                    }
                }
            }

            foreach (var guid in list)
            {
                ActiveAnimations.Remove(guid);
            }
        }

        public override bool OnEntityActionTriggered(EntityActionType actionType, object data)
        {
            if (actionType == EntityActionType.Ragdoll)
            {
                ToggleAnimator(!(bool)data);
            }
            return false;
        }

        public override void OnEntityDeath()
        {
            base.OnEntityDeath();
            ToggleAnimator(false);
        }

        public override void OnPlayerDeath()
        {
            base.OnPlayerDeath();
            ToggleAnimator(false);
        }

        public override void OnPlayerRespawn()
        {
            base.OnPlayerRespawn();
            ToggleAnimator(true);
        }

        private void ToggleAnimator(bool toggleOn)
        {
            if (Animator != null)
            {
                Animator.enabled = toggleOn;
                Animancer.enabled = toggleOn;
            }
        }

        private void AutoDiscoverRigParts()
        {
            if (Animator == null)
            {
                return;
            }

            Rig[RigKey.Root] = transform;

            // -------- Torso --------
            TryAddToRig(RigKey.SpineLower, HumanBodyBones.Spine);
            TryAddToRig(RigKey.SpineUpper, HumanBodyBones.Neck);
            TryAddToRig(RigKey.Head, HumanBodyBones.Head);

            // -------- Arms --------
            TryAddToRig(RigKey.UpperArmRight, HumanBodyBones.RightUpperArm);
            TryAddToRig(RigKey.ForearmRight, HumanBodyBones.RightLowerArm);
            TryAddToRig(RigKey.HandRight, HumanBodyBones.RightHand);

            TryAddToRig(RigKey.UpperArmLeft, HumanBodyBones.LeftUpperArm);
            TryAddToRig(RigKey.ForearmLeft, HumanBodyBones.LeftLowerArm);
            TryAddToRig(RigKey.HandLeft, HumanBodyBones.LeftHand);

            // -------- Legs --------
            TryAddToRig(RigKey.UpperLegRight, HumanBodyBones.RightUpperLeg);
            TryAddToRig(RigKey.LowerLegRight, HumanBodyBones.RightLowerLeg);
            TryAddToRig(RigKey.FootRight, HumanBodyBones.RightFoot);

            TryAddToRig(RigKey.UpperLegLeft, HumanBodyBones.LeftUpperLeg);
            TryAddToRig(RigKey.LowerLegLeft, HumanBodyBones.LeftLowerLeg);
            TryAddToRig(RigKey.FootLeft, HumanBodyBones.LeftFoot);

            // -------- Structural Nodes (custom / derived) --------
            if (Rig.TryGetValue(RigKey.UpperArmLeft, out var upperArm) && upperArm != null)
            {
                var spine = upperArm.gameObject.FindParentByNameSubstring("spine");
                if (spine != null)
                {
                    Rig[RigKey.SpineMiddle] = spine.transform;
                }
                else
                {
                    TryAddToRig(RigKey.SpineMiddle, HumanBodyBones.UpperChest);
                }
            }

            if (Rig.TryGetValue(RigKey.UpperLegLeft, out var upperLeg) && upperLeg != null)
            {
                var pelvis = upperLeg.gameObject.FindParentByNameSubstring("pelvis") ??
                             upperLeg.gameObject.FindParentByNameSubstring("spine");
                if (pelvis != null)
                {
                    Rig[RigKey.Pelvis] = pelvis.transform;
                }
            }
        }

        private void TryAddToRig(RigKey rigKey, HumanBodyBones boneKey)
        {
            if (Rig.TryGetValue(rigKey, out var existing) && existing != null)
            {
                return;
            }
            var bone = Animator.GetBoneTransform(boneKey);
            if (bone != null)
            {
                Rig[rigKey] = bone;
            }
        }
    }
}
