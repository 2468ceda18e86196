using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// ドラゴン共用体管理クラス
/// </summary>
public class DragonSummonerSystem : SingletonMonoBehaviour<DragonSummonerSystem>
{
    protected override void Awake()
    {
        base.Awake();
    }

	// Use this for initialization
	private void Start ()
    {
	}
	
	// Update is called once per frame
	private void Update ()
    {
	
	}
}
