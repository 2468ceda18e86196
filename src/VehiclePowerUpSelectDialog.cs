/*
 * Lists the player's vehicles in a horizontal strip, keeps one highlighted and opens
 * VehiclePowerUpDialog for it. Start calls Initialize, which rebuilds the list and reselects the
 * stored vehicle. The power-up dialog's hide callback calls Initialize again, so the list reflects
 * upgraded stats.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VehiclePowerUpSelectDialog : DialogBase
{
	[SerializeField]
	HeroUnitListView listView;

	[SerializeField]
	VehiclePowerUpSelectedView infoPanel;

	[SerializeField]
	Button PowerUpButton;

	HeroUnitIconData current;

	UnitContainer selected;
	
	/// <summary>
	/// True after the first build, which tells Initialize to destroy the old list before building a
	/// new one.
	/// </summary>
	bool initializeView;

	protected override void Start()
	{
		base.Start();

		Initialize();
	}

	void Initialize()
	{
		if (initializeView)
		{
			listView.Destroy();
		}

		List<UnitContainer> list = PlayerData.Instance.GetUserUnitManager().GetVehicleList();
		UnitContainer[] container = new UnitContainer[list.Count];

		for (int i = 0; i < list.Count; i++)
		{
			container[i] = list[i];
		}

		ListViewSystem.GridLayout layout = new ListViewSystem.GridLayout(9, 1, 115f, ListViewSystem.Anchor.MiddleLeft);

		listView.Initialize(container, layout, new HeroUnitListView.ClickableEvent(OnClickIcon), ListViewSystem.ScrollType.Horizontal);

		// Only the first build defaults to the first vehicle; later rebuilds keep the previous
		// choice highlighted.
		if (selected == null)
		{
			selected = container[0];
		}

		current = listView.Find(selected);

		current.IsSelect = true;

		infoPanel.Set(current.Data);

		UpdateView();

		initializeView = true;
	}

	void OnClickIcon(HeroUnitIconData data)
	{
		// The click sound plays only when a different icon is picked.
		if (current != data)
		{
			AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
		}

		if (current != null)
		{
			current.IsSelect = false;
		}

		current = data;
		current.IsSelect = true;
		selected = current.Data;

		infoPanel.Set(current.Data);

		UpdateView();
	}

	/// <summary>
	/// The power-up button is usable only while an icon is selected.
	/// </summary>
	void UpdateView()
	{
		Color color = PowerUpButton.colors.normalColor;
		bool enabled = true;

		if (current == null)
		{
			enabled = false;
			color = PowerUpButton.colors.disabledColor;
		}

		PowerUpButton.enabled = enabled;
		PowerUpButton.image.color = color;
	}

	protected override void Update()
	{
		base.Update();
	}

	public void OnClickPowerUp()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");

		VehiclePowerUpDialog.ShowDialog(base.transform, VehiclePowerUpCallback, new VehiclePowerUpDialog.Args(current.Data));
	}

	public void OnClickClose()
	{
		Hide(null);
	}

	void VehiclePowerUpCallback(object result)
	{
		Initialize();
	}

	/// <summary>
	/// All setup happens in Start, so the returned dialog needs no further calls here.
	/// </summary>
	public static void ShowDialog(Transform _parent, DialogBase.OnDialogHide _onHide)
	{
		VehiclePowerUpSelectDialog dialog = DialogBase.ShowDialog<VehiclePowerUpSelectDialog>("Prefabs/UI/VehiclePowerUpSelectDialog", _parent, _onHide);

		if (null == dialog)
		{
			return;
		}
	}
}
