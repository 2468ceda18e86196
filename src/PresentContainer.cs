/*
 * Wraps one api_json.present_data for list display. CreateInstance fills it through the private
 * Initialize and Data only reads it back, so a bare new instance holds null.
 */
using UnityEngine;
using System;

[System.Serializable]
public class PresentContainer 
{
	/// <summary>
	/// プレゼントデータ.
	/// </summary>
	private api_json.present_data data;
	
	public PresentContainer(){
	}

	public api_json.present_data Data
	{
		get{ return data; }
	}

	public static PresentContainer CreateInstance( api_json.present_data _data )
	{
		PresentContainer instance = new PresentContainer();
		instance.Initialize( _data );
		return instance;
	}

	private void Initialize( api_json.present_data _data )
	{
		data = _data;
	}

}
