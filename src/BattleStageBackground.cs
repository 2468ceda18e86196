/*
 * Battle-stage singleton that exposes camera, unit and summoner anchor transforms for other code
 * to read. On Awake it loads the far and near background sprites named in the current
 * BattleStageScene's stage info and puts them into the back and front image lists. Every frame it
 * moves a scroll transform by the scene's camera movement, scaled by BackMoveSpeed. Awake needs
 * BattleStageScene.BattleStageSceneInstance and its BattleStageInfoContainer to exist already.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.UI;

[System.Serializable]
public class BattleStageBackground : SingletonMonoBehaviour<BattleStageBackground>
{
	/// <summary>
	/// Parallax factor applied to camera movement. A camera move of (3,0,0) shifts the scroll
	/// transform by about (2,0,0), so the background moves slower than the camera.
	/// </summary>
	private const float BackMoveSpeed = 0.6666666f;

	[SerializeField]
	private Transform m_InCanvasMainCameraTransform;

	[SerializeField]
	private Transform m_UnitTrackingTransform;

	[SerializeField]
	private Transform m_MainCameraLeftMoveLimit;

	[SerializeField]
	private Transform m_MainCameraRightMoveLimit;

	[SerializeField]
	private Transform m_UnitLeftMoveLimit;

	[SerializeField]
	private Transform m_UnitRightMoveLimit;

	[SerializeField]
	private Transform m_PlayerSummonerStartTransform;

	[SerializeField]
	private Transform m_EnemySummonerStartTransform;

	[SerializeField]
	private Transform m_ScrollTransform;

	[SerializeField]
	private List<Image> m_BackImageList = new List<Image>();

	[SerializeField]
	private List<Image> m_FrontImageList = new List<Image>();

	public Transform InCanvasMainCameraTransform
	{
		get { return m_InCanvasMainCameraTransform; }
	}

	public Transform UnitTrackingTransform
	{
		get { return m_UnitTrackingTransform; }
	}

	public Transform MainCameraLeftMoveLimit
	{
		get { return m_MainCameraLeftMoveLimit; }
	}

	public Transform MainCameraRightMoveLimit
	{
		get { return m_MainCameraRightMoveLimit; }
	}

	public Transform UnitLeftMoveLimit
	{
		get { return m_UnitLeftMoveLimit; }
	}

	public Transform UnitRightMoveLimit
	{
		get { return m_UnitRightMoveLimit; }
	}

	public Transform PlayerSummonerStartTransform
	{
		get { return m_PlayerSummonerStartTransform; }
	}

	public Transform EnemySummonerStartTransform
	{
		get { return m_EnemySummonerStartTransform; }
    }

    protected override void Awake()
    {
        base.Awake();

        SetTransformCheck();

        BattleStageScene battleStageScene = BattleStageScene.BattleStageSceneInstance;

        // The sprite path is the fixed background folder followed by the image name from the stage
        // info.
        Sprite farSprite = ResourceLoader.LoadSprite("Graphics/Texture/Background/BattleStage/" + battleStageScene.BattleStageInfoContainer.BGFarImageName);
        Sprite nearSprite = ResourceLoader.LoadSprite("Graphics/Texture/Background/BattleStage/" + battleStageScene.BattleStageInfoContainer.BGNearImageName);

        // A failed load is only logged. The loops below still run and assign whatever LoadSprite
        // returned.
        if (nearSprite == null)
        {
            Debug.LogError("Graphics/Texture/Background/BattleStage/" + battleStageScene.BattleStageInfoContainer.BGNearImageName + "読み込みに失敗しました。");
        }
        if (farSprite == null)
        {
            Debug.LogError("Graphics/Texture/Background/BattleStage/" + battleStageScene.BattleStageInfoContainer.BGFarImageName + "読み込みに失敗しました。");
        }

        // Every back image shares the far sprite, and every front image shares the near sprite.
        for (int i = 0; i < m_BackImageList.Count; i++)
        {
            m_BackImageList[i].sprite = farSprite;
        }

        for (int i = 0; i < m_FrontImageList.Count; i++)
        {
            m_FrontImageList[i].sprite = nearSprite;
        }

    }

    void Update()
    {
        BattleStageScene battleStageScene = BattleStageScene.BattleStageSceneInstance;

		// The offset is added each frame with no time scaling. The total therefore builds up from
		// the transform's starting localPosition, in whatever units the scene reports per frame.
		m_ScrollTransform.localPosition += (battleStageScene.CameraMoveValue * BackMoveSpeed);
    }

	void SetTransformCheck()
	{
    }
}
