using UnityEngine;

/// <summary>
/// Scrolls the main texture of this object's renderer by m_Speed (texture widths per second),
/// wrapping around. UVScroll slides the texture as it is; TileAnimation first repeats it
/// m_Tiling times, for an endless scrolling background. Pause stops it where it is.
/// </summary>
public class MiderixUVScroll : MonoBehaviour
{
	[SerializeField] MiderixUVScrollType m_Type;
	[SerializeField] Vector2 m_Speed;
	[SerializeField] Vector2 m_Tiling = Vector2.one;

	Renderer m_Renderer;
	Vector2 m_Offset;
	bool m_IsPause;

	void Awake()
	{
		m_Renderer = GetComponent<Renderer>();
		if (null != m_Renderer && MiderixUVScrollType.TileAnimation == m_Type)
		{
			m_Renderer.material.mainTextureScale = m_Tiling;
		}
	}

	public void Pause(bool isPause)
	{
		m_IsPause = isPause;
	}

	void Update()
	{
		if (m_IsPause || null == m_Renderer)
		{
			return;
		}
		m_Offset += m_Speed * Time.deltaTime;
		m_Offset = new Vector2(m_Offset.x % 1f, m_Offset.y % 1f);
		m_Renderer.material.mainTextureOffset = m_Offset;
	}
}
