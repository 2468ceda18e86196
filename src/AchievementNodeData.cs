/// <summary>
/// アチーブメント表示 データ
/// </summary>
public class AchievementNodeData : ListViewItemData
{
	/// <summary>
	/// 仕様するアチーブメントデータ
	/// </summary>
	private AchievementContainer data;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="data">アチーブメントデータ</param>
	public AchievementNodeData(AchievementContainer data)
	{
		this.data = data;
	}

	public AchievementContainer Data
	{
		get { return data; }
		set { this.data = value; }
	}
}
