/// <summary>
/// PvPユーザー表示 データ
/// </summary>
public class PvPUserNodeData : ListViewItemData
{
	private PvPUserContainer data;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="data">PvPユーザーデータ</param>
	public PvPUserNodeData(PvPUserContainer data)
	{
		this.data = data;
	}
	
	public PvPUserContainer Data
	{
		get { return data; }
		set { this.data = value; }
	}
}
