/*
 * Wraps a unit's UnitInformation component and its Spine skeleton. Awake fetches UnitInformation
 * from the same GameObject, and most properties read through it, so they fail if it is missing.
 * SetUnitStatus stores a clone of a status and turns its two active skill IDs into master skill
 * records. AnimationPlay switches Spine animations by name or by UnitAnimationType, and the bone
 * lookups turn skeleton bone world coordinates into Vector3 positions, which Start uses to place
 * the shadow. Subclasses extend the lifecycle through the virtual Awake, Start, Update and
 * ThisDestroyPrivateAction hooks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine;

public class UnitBase : MonoBehaviour
{
    /// <summary>
    /// Filled in Awake; UnitStatus, UnitIcon, SkeletonAnimation and IsUnitSizeLarge dereference it
    /// without a null check.
    /// </summary>
    public UnitInformation UnitInformation { get; private set; }

    public UnitStatus UnitStatus
    {
        get { return UnitInformation.UnitStatus; }
        private set { UnitInformation.UnitStatus = value; }
    }

    public Sprite UnitIcon
    {
        get { return UnitInformation.UnitIconSprite; }
    }

    public SkeletonAnimation SkeletonAnimation
    {
        get { return UnitInformation.SkeletonAnimation; }
    }

    /// <summary>
    /// True only when a SkeletonAnimation exists and it has an animation name set; either being
    /// null gives false.
    /// </summary>
    public bool IsPlayingSpineAnimation()
    {
        return (null == SkeletonAnimation
                || null == SkeletonAnimation.AnimationName) ? false : true;
    }

    public string AnimationName
    {
        get { return null != SkeletonAnimation ? SkeletonAnimation.AnimationName : null; }
        // The setter dereferences SkeletonAnimation directly, while the getter returns null when
        // no skeleton is present.
        set { SkeletonAnimation.AnimationName = value; }
    }

    [SerializeField]
    protected UnitAnimationType m_UnitAnimationType;
    public UnitAnimationType UnitAnimationType { get { return m_UnitAnimationType; } }

    private UnitAnimationType m_UnitMoveAnimationType = UnitAnimationType.Move;
    public UnitAnimationType UnitMoveAnimationType
    {
        get { return m_UnitMoveAnimationType; }
        private set { m_UnitMoveAnimationType = value; }
    }

    private List<MasterActiveSkillRecord> m_ActiveSkillList = new List<MasterActiveSkillRecord>();
    public int GetActiveSkillNum() { return m_ActiveSkillList.Count; }
    public MasterActiveSkillRecord GetActiveSkill(int index)
    {
        // An index at or past the count returns null. Entries are in ID1, ID2 order and skip IDs
        // of zero or less, so if only ActiveSkillID2 is positive its record sits at index 0.
        if (m_ActiveSkillList.Count <= index) return null;
        return m_ActiveSkillList[index];
    }

    public bool IsUnitSizeLarge { get { return UnitInformation.IsUnitSizeLarge; } }

    protected virtual void Awake()
    {
        UnitInformation = this.gameObject.GetComponent<UnitInformation>();

        if (null == UnitInformation)
        {
            DebugLogError(gameObject.name + " : UnitInformation取得出来ませんでした。");
        }
    }

    protected virtual void Start()
    {
        if (null != SkeletonAnimation)
        {
            // Reset runs before the event handler is attached. The ctrl_shadow bone's world
            // position then becomes the shadow's local position, or zero if the bone is missing.
            SkeletonAnimation.Reset();
            SkeletonAnimation.state.Event += new Spine.AnimationState.EventDelegate(SpineAnimationTriggerEvent);
            if (null != UnitInformation.ShadowTransform)
            {
                UnitInformation.ShadowTransform.localPosition = GetBonePosition("ctrl_shadow");
            }
        }
    }

    protected virtual void Update() { }

    public void SetUnitStatus(UnitStatus origin)
    {
        UnitStatus = origin.Clone();

        // Skill IDs of zero or less mean no skill; for a positive ID, whatever the master table's
        // Find returns is appended.
        if (0 < UnitStatus.ActiveSkillID1)
        {
            m_ActiveSkillList.Add(PlayerData.Instance.GetMasterDataManager().GetMasterActiveSkillTable().Find(UnitStatus.ActiveSkillID1));
        }

        if (0 < UnitStatus.ActiveSkillID2)
        {
            m_ActiveSkillList.Add(PlayerData.Instance.GetMasterDataManager().GetMasterActiveSkillTable().Find(UnitStatus.ActiveSkillID2));
        }

        // A unit whose status MoveSpeed is exactly Vector3.zero uses Wait as its move animation,
        // and any other speed uses Move.
        UnitMoveAnimationType = UnitAnimationType.Move;
        if (UnitStatus.MoveSpeed == Vector3.zero)
        {
            UnitMoveAnimationType = UnitAnimationType.Wait;
        }
    }

    private void AnimationPlay(string animationName, bool isLoop)
    {
        if (null == SkeletonAnimation)
        {
            return;
        }

        // Skips the reset when the same animation is already set with the same loop flag, so
        // calling this every frame does not restart it.
        if (SkeletonAnimation.AnimationName == animationName && SkeletonAnimation.loop == isLoop)
        {
            return;
        }

        // The name is checked against the skeleton data first, so an unknown name leaves the
        // current animation and loop flag as they were.
        Spine.Animation animation = FindAnimation(animationName);
        if (null == animation)
        {
            DebugLogWarning(gameObject.name + " : " + animationName + "が存在しません。処理を中断します。");
            return;
        }

        SkeletonAnimation.loop = isLoop;
        SkeletonAnimation.AnimationName = animationName;
        // Reset runs after name and loop are set; the event handler and the global game time scale
        // are then applied to the state held at that point.
        SkeletonAnimation.Reset();
        SkeletonAnimation.state.Event += new Spine.AnimationState.EventDelegate(SpineAnimationTriggerEvent);
        SkeletonAnimation.state.TimeScale = GameSystem.Instance.TimeScale;
    }

    public void AnimationPlay(UnitAnimationType unitAnimationType, bool isLoop)
    {
        m_UnitAnimationType = unitAnimationType;
        // The enum member name is used as the Spine animation name, so UnitAnimationType.Move
        // plays the animation called Move. The type is stored even if that animation does not
        // exist.
        AnimationPlay(m_UnitAnimationType.ToString(), isLoop);
    }

    protected Spine.Animation FindAnimation(string animationName)
    {
        return SkeletonAnimation.state.Data.SkeletonData.FindAnimation(animationName);
    }

    public IEnumerator EventWaitCoroutine(int trackIndex)
    {
        // Captures the current track entry and yields one frame at a time until the track holds a
        // different entry, the animation name becomes null, or the stored animation type is Die.
        TrackEntry trackEntry = GetAnimationStateCurrent(trackIndex);
        while (trackEntry == GetAnimationStateCurrent(trackIndex))
        {
            if (null == SkeletonAnimation.AnimationName)
            {
                yield break;
            }

            if (m_UnitAnimationType == UnitAnimationType.Die)
            {
                yield break;
            }

            yield return null;
        }
    }

    public TrackEntry GetAnimationStateCurrent(int trackIndex)
    {
        return SkeletonAnimation.state.GetCurrent(trackIndex);
    }

    public Spine.Bone FindBone(string boneName)
    {
        // An empty or null name gives null without logging; a missing skeleton or bone is logged
        // and also gives null.
        if (string.IsNullOrEmpty(boneName))
        {
            return null;
        }
        if (null == SkeletonAnimation)
        {
            DebugLogError(gameObject.name + " : SkeletonAnimation = null");
            return null;
        }
        Spine.Bone bone = SkeletonAnimation.skeleton.FindBone(boneName);
        if (null == bone)
        {
            DebugLogError(this.name + " : " + boneName + "ボーンが見つかりませんでした。　nullを返します。");
        }
        return bone;
    }

    public Spine.Bone FindBone(BoneName boneName)
    {
        return FindBone(boneName.ToString());
    }

    public Vector3 GetBonePosition(BoneName boneName)
    {
        return GetBonePosition(boneName.ToString());
    }

    public Vector3 GetBonePosition(string boneName)
    {
        // A missing bone yields Vector3.zero. Otherwise x and y are the bone's world coordinates,
        // and z is always 0.
        Spine.Bone correctBone = FindBone(boneName);
        if (null == correctBone)
        {
            DebugLogWarning(this.name + " : " + boneName + "は存在しません。座標(0,0,0)を返します。");
            return Vector3.zero;
        }

        return new Vector3(correctBone.WorldX, correctBone.WorldY, 0.0f);
    }

    private void SpineAnimationTriggerEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
    }

    public virtual void Destroy()
    {
        // Destroying the GameObject makes Unity call OnDestroy, which runs the
        // ThisDestroyPrivateAction hook.
        Destroy(this.gameObject);
    }

    protected virtual void ThisDestroyPrivateAction()
    {
    }

    protected virtual void OnDestroy()
    {
        ThisDestroyPrivateAction();
    }

    protected void DebugLog(string logMessage)
    {
    }

    protected void DebugLogWarning(string logMessage)
    {
    }

    protected void DebugLogError(string logMessage)
    {
    }
}
