/// <summary>
/// プレゼント表示 データ
/// </summary>
public class PresentNodeData : ListViewItemData
{
	/// <summary>
	/// プレゼントデータ
	/// </summary>
	private PresentContainer data;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="data">プレゼントデータ</param>
	public PresentNodeData(PresentContainer data)
	{
		this.data = data;
	}

	public PresentContainer Data
	{
		get { return data; }
		set { this.data = value; }
	}
}
