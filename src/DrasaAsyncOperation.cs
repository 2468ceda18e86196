using UnityEngine;

/// <summary>
/// Drasa中の非同期処理操作のための基底インターフェースクラス
/// </summary>
public class DrasaAsyncOperation
{
	/// <summary>
	/// Progress starts at 0 and should stay between 0.0 and 1.0, although UpdateProgress does not
	/// clamp it.
	/// </summary>
	public DrasaAsyncOperation()
	{
		IsDone = false;
		Progress = 0.0f;
	}

	/// <summary>
	/// 現在の進捗を0.0～1.0(100%)の範囲で取得します。
	/// </summary>
	public float Progress
	{
		get;
		private set;
	}

	/// <summary>
	/// 処理が完了しているかどうかを返します
	/// </summary>
	public bool IsDone
	{
		get;
		private set;
	}

	/// <summary>
	/// 非同期処理を終了させます。
	/// </summary>
	public virtual void Done()
	{
		IsDone = true;
	}

	/// <summary>
	/// 現在の進捗を更新。
	/// </summary>
	public virtual void UpdateProgress(float progress)
	{
		Progress = progress;
	}
}
