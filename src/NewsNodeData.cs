/// <summary>
/// ニュース表示 データ
/// </summary>
public class NewsNodeData : ListViewItemData
{
	/// <summary>
	/// ニュースデータ
	/// </summary>
	private NewsContainer data;
	
	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="data">ニュースデータ</param>
	public NewsNodeData(NewsContainer data)
	{
		this.data = data;
	}
	
	public NewsContainer Data
	{
		get { return data; }
		set { this.data = value; }
	}
}
