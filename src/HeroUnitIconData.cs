/// <summary>
/// ユニットアイコンデータ.
/// </summary>
public class HeroUnitIconData : ListViewItemData
{
	/// <summary>
	/// ユニットデータへの参照.
	/// </summary>
	private UnitContainer data;
	private bool isSelect;

	public HeroUnitIconData( UnitContainer data )
	{
		this.data = data;
		isSelect = false;
	}

	public UnitContainer Data
	{
		get { return data; }
		set { this.data = value; }
	}

	public bool IsSelect
	{
		get { return isSelect; }
		set { this.isSelect = value; }
	}

	/// <summary>
	/// MasterIDの集約
	/// </summary>
	/// <value>The master ID.</value>
	public int MasterID
	{
		get
		{
			if( null == data ) return 0;
			return data.ID;
		}
	}
}
