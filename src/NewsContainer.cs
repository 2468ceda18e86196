/*
 * Wraps one api_json.news_data for list display. CreateInstance fills it through the private
 * Initialize and Data only reads it back, so a bare new instance holds null.
 */
using UnityEngine;
using System;

[System.Serializable]
public class NewsContainer 
{
	
	/// <summary>
	/// ニュースデータ.
	/// </summary>
	private api_json.news_data data;
	
	public NewsContainer(){
	}

	public api_json.news_data Data
	{
		get{ return data; }
	}

	public static NewsContainer CreateInstance( api_json.news_data _data )
	{
		NewsContainer instance = new NewsContainer();
		instance.Initialize( _data );
		return instance;
	}

	private void Initialize( api_json.news_data _data )
	{
		data = _data;
	}

}
