/*
 * Hub dialog for hero screens. Its buttons play a click sound and open the hero or vehicle
 * power-up dialog as children of this dialog; the close callbacks passed to them do nothing.
 */
using UnityEngine;

public class HeroTopDialog : DialogBase
{
	public static HeroTopDialog GetInstance()
	{
		return GetInstance<HeroTopDialog>();
	}

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void Update()
	{
		base.Update();
	}

	public void OnHeroPowerClick()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
		HeroPowerUpDialog.ShowDialog(base.transform, HeroPowerUpDialogCallback);
	}

	public void OnVehiclePowerClick()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
		VehiclePowerUpSelectDialog.ShowDialog(base.transform, VehiclePowerUpCallback);
	}

	public void OnItemListClick()
	{
		// Only the click sound plays; no dialog is opened.
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
	}

	private void HeroPowerUpDialogCallback(object result)
	{
	}

	private void VehiclePowerUpCallback(object result)
	{
	}

	public void OnHideClick()
	{
		// Buttons are disabled first so no other button can fire while the dialog closes.
		ButtonEnabled(enabled: false);
		Hide();
	}

	public static void ShowDialog(Transform _parent, OnDialogHide _onHide)
	{
		// Opens with the scaling animation; nothing extra is initialized afterwards.
		HeroTopDialog dialog = ShowDialog<HeroTopDialog>("Prefabs/UI/HeroTopDialog", _parent, _onHide, DialogAnimeType.Scaling);
		if (!(null == dialog))
		{
		}
	}
}
