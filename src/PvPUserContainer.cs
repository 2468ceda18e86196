/*
 * Holds one PvP ranking entry: its rank, first and last name, and score. All four are read-only
 * properties, and they are set together only through CreateInstance, which calls the private
 * Initialize. An instance made with the public constructor keeps 0 and null.
 */
using System;

[System.Serializable]
public class PvPUserContainer
{
	//順位
	private int rank;
	//PvP ユーザーのファーストネーム
	private string firstName;
	//PvP ユーザーのラストネーム
	private string lastName;
	//PvP スコア
	private int score;
	
	public PvPUserContainer()
	{
	}
	
	public int Rank
	{
		get{ return rank; }
	}

	public string FirstName
	{
		get{ return firstName; }
	}

	public string LastName
	{
		get{ return lastName; }
	}

	public int Score
	{
		get{ return score; }
	}
	
	public static PvPUserContainer CreateInstance( 
	                                              int rank,
	                                              string first,
	                                              string last,
	                                              int score )
	{
		PvPUserContainer instance = new PvPUserContainer();
		instance.Initialize( rank, first, last, score );
		return instance;
	}
	
	private void Initialize( int rank, string first, string last, int score )
	{
		this.rank = rank;
		this.firstName = first;
		this.lastName = last;
		this.score = score;
	}
}
