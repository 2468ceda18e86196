/*
 * Each public method plays one named 2D sound effect for a step of the gacha book opening.
 */
using UnityEngine;

public class GachaOpenEffect : MonoBehaviour
{
	// Hita.
	public void HitBook()
	{
		AudioPlayer.PlaySe2D( "SFX_stage_start", "Se2D" );
	}

	// 開くとき.
	public void OpenBook()
	{
		AudioPlayer.PlaySe2D( "SFX_gacha_normal", "Se2D" );
	}

	// ページ切り替え.
	public void UnitAppearance()
	{
		AudioPlayer.PlaySe2D( "SFX_fusion_evolve", "Se2D" );
	}
}
