/*
 * Turns the first touch into left, right or no movement input for the player summoner each frame,
 * by comparing the touch x with the summoner's screen x. Auto play skips it entirely.
 * SetControlUpdateEnable(false) makes it send no movement every frame.
 */
using UnityEngine;


public class PlayerContorlUI : MonoBehaviour
{
	/// <summary>
	/// Dead-zone half-width around the summoner's screen x. With the summoner at 300, a touch at
	/// 310 or more moves right, at 290 or less moves left, and in between sends no movement.
	/// </summary>
	[SerializeField]
	private float playValue = 10.0f;

	private bool isControlUpdateEnable = false;

	public void SetControlUpdateEnable(bool flag)
	{
		this.isControlUpdateEnable = flag;
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(BattleStageScene.BattleStageSceneInstance.IsAutoPlay)
		{
			return;
		}

		if(!this.isControlUpdateEnable)
		{
			BattleStageScene.BattleStageSceneInstance.InputPlayerSummonerUnitMove(InputPlayerMoveControlType.None);
			return;
		}

		this.MousePressCommon();
	}

	private void MousePressCommon()
	{
		if(!this.PermitCheck())
		{
			return;
		}

		if(PlayerContorlUI.IsTouch())
		{
			float positionX = PlayerContorlUI.GetTouchPosition().x;
			InputPlayerMoveControlType inputPlayerMoveControlType = InputPlayerMoveControlType.None;
			if(BattleStageScene.BattleStageSceneInstance.PlayerSummonerUnitScreenX + this.playValue <= positionX)
			{
				inputPlayerMoveControlType = InputPlayerMoveControlType.RightMove;
			}
			else if(BattleStageScene.BattleStageSceneInstance.PlayerSummonerUnitScreenX - this.playValue >= positionX)
			{
				inputPlayerMoveControlType = InputPlayerMoveControlType.LeftMove;
			}
			BattleStageScene.BattleStageSceneInstance.InputPlayerSummonerUnitMove(inputPlayerMoveControlType);
		}
		else
		{
			BattleStageScene.BattleStageSceneInstance.InputPlayerSummonerUnitMove(InputPlayerMoveControlType.None);
		}
	}

	private bool PermitCheck()
	{
		BattleStageScene battleStageScene = BattleStageScene.BattleStageSceneInstance;
		if(null == battleStageScene)
		{
			return false;
		}

		if(null == battleStageScene.PlayerSummonerUnit)
		{
			return false;
		}

		return true;
	}

	private static Vector3 GetTouchPosition()
	{
		if(0 < Input.touchCount)
		{
			return Input.GetTouch(0).position;
		}
		else
		{
			return Vector3.zero;
		}
	}
	
	private static bool IsTouch()
	{
		return Input.touchCount > 0;
	}
	
	/// <summary>
	/// Phase of the first touch, or Ended when nothing touches the screen.
	/// </summary>
	private static TouchPhase GetTouch()
	{
		if(Input.touchCount > 0)
		{
			return Input.GetTouch(0).phase;
		}
		else
		{
			return TouchPhase.Ended;
		}
	}
}
