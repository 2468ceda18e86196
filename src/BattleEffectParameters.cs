using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
public class BattleEffectElement {
    /// <summary> ユニット組み込みアニメーションを再生する時間 </summary>
    public float UnitAnimationStartTime;
    /// <summary> 再生するユニット組み込みアニメの種類 </summary>
    public UnitAnimationType UnitAnimationType;
    /// <summary> エフェクトを発生させる時間 </summary>
    public float EffectStartTime;
    /// <summary> エフェクトの表示時間 </summary>
    public float EffectLifeTime;
    /// <summary> 生成タイミング 即時生成の場合は即生成され割り込む余地がない為使われない </summary>
    public BattleEffectGenerateTimming GenerateTimming;
    /// <summary> エフェクト生成物に何を引き継ぐかをフラグで表現したもの </summary>
    public BattleEffectTakeoverType TakeoverTypeSet;
    /// <summary> エフェクトを親から独立させ、ワールド空間に置くか true の場合は EffectLifeTime の経過で削除される </summary>
    public bool IsIndependence;
    /// <summary> 独立させた際に親の移動を追従させるか </summary>
    public bool IsParentFollow;
    /// <summary> 位置の参照座標空間にカメラ空間を使用するか true の場合はカメラ空間 false の場合はローカル空間 </summary>
    public bool UseCameraCoord;
    /// <summary> 縦位置生成地点が親の高さを持つモードか </summary>
    public bool UnuseCreatorVerticalCoord;
    /// <summary> 生成するエフェクトのObject </summary>
    public GameObject Prefab;
    /// <summary> 生成地点となるボーン名 ボーンが無いユニットの場合は SystemData.SpotBone を使用する </summary>
    public BoneName Bone;
    /// <summary> 生成地点に対するオフセット </summary>
    public Vector2 Offset;
    /// <summary> 描画プライオリティを決めるためのDraw order指定 </summary>
    public BattleEffectDrawPriorityType DrawPriorityType;
    /// <summary> 描画プライオリティのオフセット </summary>
    public int DrawPriorityOffset;
    /// <summary> この値が１の時は１フレーム当たり１ピクセル移動する </summary>
    public Vector2 MoveDir;
    /// <summary> この値が１に下駄を履かせる 下駄未使用時の標準値 60 </summary>
    public float MoveSpeed;
    /// <summary> ユニットの反転に合わせて矢印を反転させる 従来モードが非反転なので、反転対象はレガシーから作り直します </summary>
    public bool MoveFlipAtScaleX;
    /// <summary> 回転角度をダイレクトに適用させる事になりました 動かしながら使ってみてね エフェクトオブジェクトに予め回転角度が設定されている物はそれに上乗せされます </summary>
    public bool FluidRotation;
    /// <summary> > 発生させる画面揺れの強さ </summary>
    public ScreenShakeStrengthType ShakeStrengthType;
    /// <summary> > 発生させる画面揺れの方向 </summary>
    public ScreenShakeDirectionType ShakeDirectionType;
    /// <summary> 画面揺れを発生される開始時間 </summary>
    public float ShakeStartTime;
    /// <summary> 画面揺れの持続時間 </summary>
    public float ShakeLifeTime;
    /// <summary>　影響範囲計算をエフェクト内の当たり判定から行うか </summary>
    public BattleEffectCollisionType EffectCollisionType;
    /// <summary> 影響範囲計算で使用する矩形（EffectCollisionType == BattleEffectCollisionType.Collider）※エフェクト生成地点のローカル座標です。</summary>
    public Rect EffectCollisionRect;
    /// <summary> 影響範囲計算を行う時に取得するユニットの敵味方種類 </summary>
    public BattleEffectTargetType EffectTargetType;
    /// <summary> 影響ユニットのソート方法 </summary>
    public BattleTargetPriorityType[] TargetPriorityTypeArray;
    /// <summary> ユニットが他のユニットから視認される先端決定 </summary>
    public UnitTargetCoordType TargetCoordType;
    /// <summary> エフェクト内コルーチン関係 </summary>
    public BattleControlType ControlType;
    /// <summary> 弧の最高到達点 </summary>
    public float ArchTopHeight;
    /// <summary> 着弾に掛かる時間 </summary>
    public float LandingTime;
    /// <summary> 影響ユニットを再度突っ込む間隔 </summary>
    public float EffectTargetsClearInterval;
    /// <summary> エフェクトと一緒に流すSE名 </summary>
    public string SEName;
    /// <summary> 異常発生タイプ </summary>
    public AbnormalStateType AbnormalStateType;
    /// <summary> 異常状態のダメージ計算方法 </summary>
    public CalculationType AbnormalDamageCalculationType;
    /// <summary> 異常が発生する間隔時間 </summary>
    public float AbnormalContinuationTime;
    /// <summary> 間隔 </summary>
    public float AbnormalEffectIntervalTime;
    /// <summary> 異常発生時のダメージ値もしくは速度補正値 </summary>
    public float AbnormalNumberScale;
    /// <summary> 異常状態の確率 </summary>
    public float AbnormalProbability;
    /// <summary> 耐久力回数 </summary>
    public int DurabilityCount;
    /// <summary> この影響がダメージの場合、当たったユニットにどういった作用をするか </summary>
    public ImpactType DamageImpactType;
    /// <summary> この影響がダメージの場合、返すバリューをどういった計算にするか </summary>
    public CalculationType DamageCalculationType;
    /// <summary> この影響がダメージの場合の基本値、CalculationTypeによっては倍率として参照される </summary>
    public int DamageNumber;
    /// <summary> この影響がダメージの場合、倍率値または加算値が何％かを示す </summary>
    public float DamageNumberScale;
    /// <summary> 生成するエフェクトの組み合わせ考慮 </summary>
    public BattleSimultaneousEffectType SimultaneousEffectType;
    /// <summary> 子エフェクト生成のタイミング </summary>
    public BattleEffectGenerateTimming GenChildrenTimming;
    /// <summary> この値が-1の時は親と同じタイミングで生成される 親生成から子供が生成されるまでの時間 </summary>
    public float GenChildrenStartTime;

    public BattleEffectElement() {
        IsIndependence = true;
        DrawPriorityType = BattleEffectDrawPriorityType.Foreground;
        SimultaneousEffectType = BattleSimultaneousEffectType.All;
    }
}

[System.Serializable]
public class BattleEffectElementNode {
    /// <summary> エフェクトパラメータ実体 </summary>
    [SerializeField, Tooltip("エフェクトパラメータ実体")]
    public BattleEffectElement Current = new BattleEffectElement();
    /// <summary> 次のエフェクトノード </summary>
    [System.NonSerialized]
    public List<BattleEffectElementNode> ChildrenNode = new List<BattleEffectElementNode>();
}

[CreateAssetMenuAttribute(menuName = "Galdetor/BattleEffectParameters", fileName = "New BattleEffectParameters")]
[System.Serializable]
public class BattleEffectParameters : ScriptableObject, ISerializationCallbackReceiver {

    [SerializeField]
    List<BattleEffectElement> effectElementList = new List<BattleEffectElement>();
    /// <summary>
    /// Child count per node in post-order, beginning with the root's count, in step with
    /// effectElementList.
    /// </summary>
    [SerializeField]
    List<int> effectElementChildNumList = new List<int>();
    List<BattleEffectElementNode> battleEffectElementNodeList = new List<BattleEffectElementNode>();

    public void ExplicitlySerialize() {
        List<BattleEffectElement> serializeElementList = new List<BattleEffectElement>();
        List<int> serializeEffectElementChildNumList = new List<int>();

        BeforeSerialize(serializeElementList, serializeEffectElementChildNumList, this.battleEffectElementNodeList);
        // A sentinel element acts as the imaginary root, so the element list always holds one more
        // entry than there are real nodes.
        serializeElementList.Add(new BattleEffectElement());

        this.effectElementList = serializeElementList;
        this.effectElementChildNumList = serializeEffectElementChildNumList;
    }

    /// <summary>
    /// Empty on purpose: flattening happens only when ExplicitlySerialize is called, so an edited
    /// tree is lost unless that call is made first.
    /// </summary>
    public void OnBeforeSerialize() {
    }
    public void OnAfterDeserialize() {

        if (this.effectElementList == null || this.effectElementList.Count == 0) {
            return;
        }
        int effectElementIndex = 0;
        int childNumIndex = 0;

        BattleEffectElementNode node = AfterDeserialize(this.effectElementList, this.effectElementChildNumList, ref effectElementIndex, ref childNumIndex);
        // The imaginary root is dropped; its children are the top-level nodes.
        this.battleEffectElementNodeList = node.ChildrenNode;
    }

    private void BeforeSerialize(List<BattleEffectElement> serializeList, List<int> serializeChildNumList, List<BattleEffectElementNode> elementNodeList) {
        int nodeListCount = elementNodeList.Count;
        serializeChildNumList.Add(nodeListCount);

        for (int i = 0; i < nodeListCount; ++i) {
            // Children go in last-to-first, each written after its own subtree, so every element
            // follows all of its descendants.
            this.BeforeSerialize(serializeList, serializeChildNumList, elementNodeList[nodeListCount - i - 1].ChildrenNode);
            serializeList.Add(elementNodeList[nodeListCount - i - 1].Current);
        }
    }

    private BattleEffectElementNode AfterDeserialize(List<BattleEffectElement> elementList, List<int> childNumList, ref int elementIndex, ref int childNumIndex) {
        // Reads counts and elements in the same order BeforeSerialize wrote them. Lists of
        // mismatched length throw here.
        int childrenNum = childNumList[childNumIndex++];
        List<BattleEffectElementNode> childrenNodeList = new List<BattleEffectElementNode>(childrenNum);

        for (int i = 0; i < childrenNum; ++i) {
            childrenNodeList.Add(this.AfterDeserialize(elementList, childNumList, ref elementIndex, ref childNumIndex));
        }

        // この際にリストの順番を元に戻しておかないと、Childrenを参照している終端Nodeから参照されないNodeに到達してしまいNULL参照になる
        childrenNodeList.Reverse();

        BattleEffectElementNode newNode = new BattleEffectElementNode();
        newNode.Current = elementList[elementIndex++];
        newNode.ChildrenNode = childrenNodeList;
        return newNode;
    }

    public List<BattleEffectElementNode> BattleEffectElementNodeList { get { return battleEffectElementNodeList; } set { battleEffectElementNodeList = value; } }
}
