// Stand-in for Spine.Unity's components: SkeletonDataAsset, SkeletonRenderer, SkeletonAnimation, SkeletonGraphic,
// AnimationReferenceAsset, SkeletonRootMotion, SkeletonUtilityBone and SkeletonExtensions. Nothing is drawn: a component
// builds its Skeleton (and AnimationState) from its data asset in Awake, and each frame advances the state by the frame's
// time, applies it to the skeleton and raises UpdateLocal; the renderer raises OnMeshAndMaterialsUpdated in LateUpdate.
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    public delegate void UpdateBonesDelegate(ISkeletonAnimation animated);
    public delegate void SkeletonRendererDelegate(SkeletonRenderer skeletonRenderer);

    public interface ISkeletonAnimation
    {
        event UpdateBonesDelegate UpdateLocal;
        Skeleton Skeleton { get; }
    }

    public class SkeletonDataAsset : ScriptableObject
    {
        SkeletonData _skeletonData;

        /// <summary>The art is missing: the placeholder asset wraps SkeletonData built in code.</summary>
        public static SkeletonDataAsset CreateRuntimeInstance(SkeletonData skeletonData)
        {
            var asset = CreateInstance<SkeletonDataAsset>();
            asset._skeletonData = skeletonData;
            return asset;
        }

        public SkeletonData GetSkeletonData(bool quiet) => _skeletonData;
    }

    public class AnimationReferenceAsset : ScriptableObject
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string animationName;

        public Animation Animation => skeletonDataAsset?.GetSkeletonData(true)?.FindAnimation(animationName);
    }

    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public Skeleton skeleton;

        public Skeleton Skeleton { get { Initialize(false); return skeleton; } }

        public event SkeletonRendererDelegate OnMeshAndMaterialsUpdated;

        public virtual void Initialize(bool overwrite)
        {
            if (skeleton != null && !overwrite) return;
            var data = skeletonDataAsset?.GetSkeletonData(false);
            skeleton = data == null ? null : new Skeleton(data);
        }

        public virtual void Awake() => Initialize(false);

        public virtual void LateUpdate()
        {
            if (skeleton != null) OnMeshAndMaterialsUpdated?.Invoke(this);
        }
    }

    public class SkeletonAnimation : SkeletonRenderer, ISkeletonAnimation
    {
        public AnimationState state;

        public AnimationState AnimationState { get { Initialize(false); return state; } }

        public event UpdateBonesDelegate UpdateLocal;

        public override void Initialize(bool overwrite)
        {
            if (skeleton != null && state != null && !overwrite) return;
            base.Initialize(true);
            state = skeleton == null ? null : new AnimationState(skeleton.Data);
        }

        void Update() => Update(Time.deltaTime);

        /// <summary>Advances the animation by deltaTime (0 re-applies the current pose and due events).</summary>
        public virtual void Update(float deltaTime)
        {
            if (AnimationState == null) return;
            state.Update(deltaTime);
            state.Apply(skeleton);
            UpdateLocal?.Invoke(this);
        }
    }

    public class SkeletonGraphic : MaskableGraphic
    {
        public SkeletonDataAsset skeletonDataAsset;
        Skeleton _skeleton;
        AnimationState _state;

        public AnimationState AnimationState { get { Initialize(false); return _state; } }

        public void Initialize(bool overwrite)
        {
            if (_skeleton != null && !overwrite) return;
            var data = skeletonDataAsset?.GetSkeletonData(false);
            _skeleton = data == null ? null : new Skeleton(data);
            _state = data == null ? null : new AnimationState(data);
        }

        protected void Awake() => Initialize(false);

        void Update() => Update(Time.deltaTime);

        public void Update(float deltaTime)
        {
            if (AnimationState == null) return;
            _state.Update(deltaTime);
            _state.Apply(_skeleton);
        }
    }

    /// <summary>Root motion: how far the animation's root bone translation moves between two times.</summary>
    public class SkeletonRootMotion : MonoBehaviour
    {
        public string rootMotionBoneName = "root";

        public Vector2 GetAnimationRootMotion(float startTime, float endTime, Animation animation)
        {
            var timeline = animation?.Timelines.Find(t => t.BoneName == rootMotionBoneName);
            if (timeline == null) return Vector2.zero;
            timeline.Evaluate(startTime, out float x0, out float y0);
            timeline.Evaluate(endTime, out float x1, out float y1);
            return new Vector2(x1 - x0, y1 - y0);
        }
    }

    /// <summary>A GameObject standing for a skeleton bone; the scripts move and turn its transform (nothing is drawn). As the bones
    /// under Spine's SkeletonUtility root do, it mirrors with the skeleton's ScaleX, so what hangs under it turns with the facing.</summary>
    public class SkeletonUtilityBone : MonoBehaviour
    {
        SkeletonRenderer _skeleton;

        void Update()
        {
            _skeleton ??= GetComponentInParent<SkeletonRenderer>();
            if (_skeleton == null || _skeleton.Skeleton == null) return;
            var scale = transform.localScale;
            scale.x = Mathf.Abs(scale.x) * (_skeleton.Skeleton.ScaleX < 0 ? -1 : 1);
            transform.localScale = scale;
        }
    }

    public static class SkeletonExtensions
    {
        public static void SetLocalPosition(this Bone bone, Vector2 position)
        {
            bone.X = position.x;
            bone.Y = position.y;
        }
    }
}
