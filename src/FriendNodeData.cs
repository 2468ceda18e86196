/// <summary>
/// フレンド表示 データ
/// </summary>
public class FriendNodeData : ListViewItemData
{
	/// <summary>
	/// 使用するフレンドデータ
	/// </summary>
	private FriendContainer data;
	
	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="data">フレンドデータ</param>
	public FriendNodeData(FriendContainer data)
	{
		this.data = data;
		IsSelect = false;
	}
	
	public FriendContainer Data
	{
		get { return data; }
		set { this.data = value; }
	}
	
	public bool IsSelect { get; set; }
}
