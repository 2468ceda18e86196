/*
 * Editor harness for previewing battle effects on a mock unit. Update watches the inspector's mock
 * unit data and, when it changes, replaces the spawned preview unit with a fresh instance under
 * the parent canvas. The two StartEffect overloads then run an effect on that unit through
 * BattleEffectGenerator, either from the inspector's parameter asset or from one of the unit's
 * active skills. The generated unit, its UnitBase and the current mock data are shared between
 * Update and StartEffect, so an effect can only start after Update has spawned a unit.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleEffectEditor : SingletonMonoBehaviour<BattleEffectEditor> {
    [SerializeField]
    private UnitInformation newMockUnitData;
    [SerializeField]
    private Canvas parentCanvas;
    [SerializeField]
    private Canvas backgroundCanvas;
    [SerializeField]
    private float virtualLeftLimit;
    [SerializeField]
    private float virtualRightLimit;
    [SerializeField]
    private Text fpsText;

    /// <summary>
    /// Last mock data that was instantiated; Update compares it with newMockUnitData to detect an
    /// inspector change.
    /// </summary>
    UnitInformation nowMockUnitData = null;
    GameObject generatedUnit = null;
    UnitBase unitBaseComponent = null;
    bool isFlip = false;

    public Canvas ParentCanvas { get { return parentCanvas; } }

    public Canvas BackgroundCanvas { get { return backgroundCanvas; } }

    public float VirtualLeftLimit { get { return virtualLeftLimit; } }

    public float VirtualRightLimit { get { return virtualRightLimit; } }

    public Text FPSText { get { return fpsText; } }

    public GameObject GeneratedUnit { get { return generatedUnit; } }

    public bool IsFlip { get { return isFlip; } set { isFlip = value; } }

    [SerializeField]
    BattleEffectParameters battleEffectParameters;
    static BattleEffectEditor battleEffectEditorInstance = null;
    public static BattleEffectEditor BattleEffectEditorInstance { get { return battleEffectEditorInstance; } }
    protected override void Awake() {
        // Published separately from the singleton base, so BattleEffectEditorInstance is set once
        // Awake has run.
        BattleEffectEditor.battleEffectEditorInstance = this;
        base.Awake();
    }

    void Start() {
    }

    void Update() {
        // Used as a breakable block: every path ends in break, so the body runs at most once per
        // frame, and only when the inspector value differs from the one last built.
        while (newMockUnitData != nowMockUnitData) {
            nowMockUnitData = newMockUnitData;
            if (null != generatedUnit) {
                Destroy(generatedUnit);
            }
            generatedUnit = null;
            if (null == nowMockUnitData) {
                break;
            }
            // By now the previous preview unit is destroyed; if the new prefab has no UnitBase,
            // the clone is destroyed too and no unit is left.
            GameObject mockUnitObject = Object.Instantiate(nowMockUnitData.gameObject);
            if (null == mockUnitObject) {
                break;
            }
            UnitBase unitBase = mockUnitObject.GetComponent<UnitBase>();
            if (null == unitBase) {
                Destroy(mockUnitObject);
                break;
            }
            // Passing worldPositionStays false keeps the prefab's local layout relative to the
            // canvas.
            mockUnitObject.transform.SetParent(parentCanvas.transform, false);
            generatedUnit = mockUnitObject;
            unitBaseComponent = unitBase;
            unitBase.SetUnitStatus(nowMockUnitData.UnitStatus);
            break;
        }

        if (null != fpsText) {
            // Shows the instantaneous rate from the last frame, e.g. a deltaTime of 0.02 shows
            // FPS:50.
            fpsText.text = "FPS:" + 1f / Time.deltaTime;
        }
    }

    /// <summary>
    /// Needs the inspector parameter asset and a spawned unit; the generator runs on a copy of that
    /// asset.
    /// </summary>
    public void StartEffect() {
        if (null == battleEffectParameters) {
            return;
        }
        if (null == nowMockUnitData) {
            return;
        }
        if (null == generatedUnit) {
            return;
        }
        StartCoroutine(BattleEffectGenerator.GenerateEffect(battleEffectParameters, generatedUnit));
    }

    public void StartEffect(int skillNumber) {
        // Only skill slots 0 and 1 are accepted, and the slot must also be below the unit's active
        // skill count and hold a skill.
        if (0 > skillNumber || 1 < skillNumber) {
            return;
        }
        if (null == nowMockUnitData) {
            return;
        }
        if (null == generatedUnit) {
            return;
        }
        if (unitBaseComponent.GetActiveSkillNum() <= skillNumber) {
            return;
        }
        if (unitBaseComponent.GetActiveSkill(skillNumber) == null) {
            return;
        }

        // The skill's resource_key names a parameter asset that the generator loads from its
        // effects folder.
        StartCoroutine(BattleEffectGenerator.GenerateEffect(unitBaseComponent.GetActiveSkill(skillNumber).resource_key, generatedUnit));
    }
}
