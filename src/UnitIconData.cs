/// <summary>
/// ユニットアイコンデータ.
/// </summary>
public class UnitIconData : ListViewItemData
{
	/// <summary>
	/// ユニットデータへの参照.
	/// </summary>
	private UnitContainer data;

	/// <summary>
	/// UnitPlatoonView creates these with null data for each slot and then replaces Data on every
	/// frame.
	/// </summary>
	public UnitIconData( UnitContainer data )
	{
		this.data = data;
		IsSelect = false;
		IsPress = false;
	}

	public UnitContainer Data
	{
		get { return data; }
		set { this.data = value; }
	}

	public bool IsSelect{ get; set; }
	public bool IsPress{ get; set; }
}
