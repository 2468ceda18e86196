/// <summary>
/// Describes one shop item panel: where it is sold, what it costs and how many more can be bought.
/// </summary>
public class ShopItemPanelData
{
	private ShopType	m_shopType;
	private GachaType	m_gachaType;
	private ShopItemType m_shopitemType;
	private int			m_item_id;

	private string 		m_title;
	private int			m_remaining;
	private int			m_remainingMax;
	
	private int			m_amount;
	private int			m_cost;
	
	private string		m_product_id;
	

	/// <summary>
	/// Items sold outside the gacha shop use GachaType.Normal, so they check the balance for that
	/// gacha type.
	/// </summary>
	public ShopItemPanelData(ShopType shopType, ShopItemType shopitemType, int item_id, string title, int remaining, int remainingMax, int amount, int cost, string product_id = "")
	{
		Initialize(shopType, GachaType.Normal, shopitemType, item_id, title, remaining, remainingMax, amount, cost, product_id);
	}
	
	public ShopItemPanelData(ShopType shopType, GachaType gachaType, ShopItemType shopitemType, int item_id, string title, int remaining, int remainingMax, int amount, int cost, string product_id = "")
	{
		Initialize(shopType, gachaType, shopitemType, item_id, title, remaining, remainingMax, amount, cost, product_id);
	}
	
	private void Initialize(ShopType shopType, GachaType gachaType, ShopItemType shopitemType, int item_id, string title, int remaining, int remainingMax, int amount, int cost, string product_id = "")
	{
		m_shopType = shopType;
		m_gachaType = gachaType;
		m_shopitemType = shopitemType;
		m_item_id = item_id;
		
		m_title = title;
		m_remaining = remaining;
		m_remainingMax = remainingMax;
		
		m_amount = amount;
		m_cost = cost;
		
		m_product_id = product_id;
	}
	
	/// <summary>
	/// Reads the live balance each call, using the currency picked by shop type and gacha type.
	/// </summary>
	public int GetHaveMoney()
	{
		return PlayerData.Instance.GetUserItemData().GetHaveMoney(shopType, gachaType);
	}

	public void SetHaveMoney(int money)
	{
	}

	/// <summary>
	/// Counts one purchase locally; there is no lower bound, so calling this at 0 gives -1.
	/// </summary>
	public void Dec()
	{
		m_remaining--;
	}
	
	/// <summary>
	/// 購入アイテムの数
	/// </summary>
	/// <value>The amount.</value>
	public int amount
	{
		get {
			return m_amount;
		}
	}
	
	/// <summary>
	/// 購入ににひようのかかる数（通貨はshopTypeで判断）.
	/// </summary>
	/// <value>The cost.</value>
	public int cost
	{
		get {
			return m_cost;
		}
	}

	/// <summary>
	/// The type of the shop.
	/// </summary>
	/// <value>The type of the shop.</value>
	public ShopType shopType
	{
		get
		{
			return m_shopType;
		}
	}

	/// <summary>
	/// The type of the gacha.
	/// </summary>
	/// <value>The type of the gacha.</value>
	public GachaType gachaType
	{
		get
		{
			return m_gachaType;
		}
	}

	/// <summary>
	/// The type of the shopitem.
	/// </summary>
	/// <value>The type of the shopitem.</value>
	public ShopItemType shopitemType
	{
		get
		{
			return m_shopitemType;
		}
	}
	
	/// <summary>
	/// 購入アイテムID
	/// </summary>
	/// <value>The item_id.</value>
	public int item_id
	{
		get
		{
			return m_item_id;
		}
	}
	
	/// <summary>
	/// 購入アイテムタイトル
	/// </summary>
	/// <value>The title.</value>
	public string title
	{
		get
		{
			return m_title;
		}
	}

	/// <summary>
	/// 残り数
	/// </summary>
	/// <value>The remaining.</value>
	public int remaining
	{
		get
		{
			return m_remaining;
		}
	}

	/// <summary>
	/// 購入可能数
	/// </summary>
	/// <value>The remaining max.</value>
	public int remainingMax
	{
		get
		{
			return m_remainingMax;
		}
	}

	/// <summary>
	/// Gets the product name.
	/// </summary>
	/// <value>The product name.</value>
	public string product_id
	{
		get
		{
			return m_product_id;
		}
	}
}
