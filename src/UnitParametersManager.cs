using UnityEngine;

/// <summary>
/// Thin singleton front for UnitParametersContainer; every getter builds a new container and may
/// return null on a failed lookup.
/// </summary>
public class UnitParametersManager : SingletonMonoBehaviour<UnitParametersManager>
{
    #region private メソッド

    // Use this for initialization
    protected override void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// マスターデータからUnitParametersContainerのインスタンスを取得
    /// </summary>
    /// <returns>生成されたインスタンス</returns>
    /// <param name="masterUnitRecord">Master unit record.</param>
    public UnitParametersContainer GetUnitParametersFromMasterUnitRecord(MasterUnitRecord masterUnitRecord)
    {
        // A new container is created on each call; nothing is cached here.
        return UnitParametersContainer.CreateInstance(masterUnitRecord);
    }

    /// <summary>
    /// 名前からUnitParametersContainerのインスタンスを取得
    /// </summary>
    /// <returns>生成されたインスタンス</returns>
    /// <param name="unitName">Unit name.</param>
    public UnitParametersContainer GetUnitParametersFromName(string unitName)
    {
        return UnitParametersContainer.CreateInstance(unitName);
    }

    /// <summary>
    /// Master IDからUnitParametersContainerのインスタンスを取得
    /// </summary>
    /// <returns>生成されたインスタンス</returns>
    /// <param name="masterID">Master ID.</param>
    public UnitParametersContainer GetUnitParametersFromMasterID(int masterID)
    {
        return UnitParametersContainer.CreateInstance(masterID);
    }

    #endregion private メソッド
}
