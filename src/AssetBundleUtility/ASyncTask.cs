/// <summary>
/// 非同期的に処理をして保持している処理の完了を待てるようにするタスク
/// </summary>

namespace AssetBundleUtility
{
	using System.Collections;
	using UnityEngine;

    /// <summary>
    /// Run starts Process as a coroutine on the given MonoBehaviour. Process runs DoBackground to
    /// its end, then sets IsDone and calls OnDone.
    /// </summary>
    public class ASyncTask
    {
		

		/// <summary>
		/// Set only by Done and never reset.
		/// </summary>
		private bool isDone;
		private MonoBehaviour monoBehaviour;
		
		public ASyncTask (MonoBehaviour monoBehaviour)
		{
			this.monoBehaviour = monoBehaviour;
			this.isDone = false;
		}
		protected MonoBehaviour MonoBehaviour
		{
			get
			{
				return monoBehaviour;
			}
		}
		
		/// <summary>
		/// 0~1までの進行度
		/// </summary>
		public virtual float Progress
		{
			get
			{
				return 0;
			}
		}
		
		/// <summary>
		/// エラー判定
		/// </summary>
		public virtual bool IsError
		{
			get
			{
				return false;
			}
		}
		
		public virtual string ErrorMessage
		{
			get
			{
				return string.Empty;
			}
		}
		
		/// <summary>
		/// 終了判定
		/// </summary>
		public bool IsDone
		{
			get
			{
				return isDone;
			}
		}
		
		protected void Done ()
		{
			this.isDone = true;
		}
		
		/// <summary>
		/// The coroutine lives on the given MonoBehaviour, so if that object is destroyed the work
		/// stops and IsDone stays false.
		/// </summary>
		public void Run ()
		{
			monoBehaviour.StartCoroutine(Process());
		}
		private IEnumerator Process ()
		{
			yield return monoBehaviour.StartCoroutine(DoBackground());
			// Reached even when DoBackground ends early with yield break, so IsDone means
			// finished, not succeeded. Done comes before OnDone so overrides see the task as done.
			this.Done();
			this.OnDone();
		}
		protected virtual IEnumerator DoBackground ()
		{
			yield break;
		}
		
		protected virtual void OnDone ()
		{
		}
		/// <summary>
		/// Starts the task and returns it, so a task can be created, run and returned in one
		/// expression.
		/// </summary>
		public static ASyncTask Run(ASyncTask task)
		{
			task.Run();
			return task;
		}
	}

	/// <summary>
	/// デフォルトで100%の場合のNullTask
	/// assetBundle初期化済みで初期化の待機処理時に返す
	/// </summary>
	public class NullTask : ASyncTask
	{
		public NullTask(MonoBehaviour monoBehaviour) : base(monoBehaviour)
		{
		}


		/// <summary>
		/// Does no work and reports full progress from the start.
		/// </summary>
		public override float Progress
		{
			get
			{
				return 1f;
			}
		}
	}


	/// <summary>
	/// 何かのObjectに対してASync処理したときに返すTaskのクラス
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class LoadASyncObject<T> : ASyncTask
	{
		/// <summary>
		/// Filled in by subclasses, and left at its default, null for reference types, when their
		/// work fails.
		/// </summary>
		protected T ASyncObject;

		public LoadASyncObject(MonoBehaviour monoBehaviour) : base(monoBehaviour)
		{
		}

		public T GetAsyncObject()
		{
			return ASyncObject;
		}
	}


	/// <summary>
	/// アセットの非同期ロード専用ASyncObject
	/// </summary>
	public class LoadAssetASyncObject : LoadASyncObject<UnityEngine.Object>
	{
		public LoadAssetASyncObject(MonoBehaviour monoBehaviour) : base(monoBehaviour)
		{
		}
		/// <summary>
		/// Wraps an asset already in hand as a finished task without running a coroutine, so
		/// synchronous loads can use the same asset cache.
		/// </summary>
		public LoadAssetASyncObject(MonoBehaviour monoBehaviour, UnityEngine.Object asset) : base(monoBehaviour)
		{
			ASyncObject = asset;
			Done();
		}
	}

	public class LoadAllAssetsASyncObject : LoadASyncObject<UnityEngine.Object[]>
	{
		public LoadAllAssetsASyncObject(MonoBehaviour monoBehaviour) : base(monoBehaviour)
		{
		}
		/// <summary>
		/// Array counterpart, used for assets loaded together with their sub-assets.
		/// </summary>
		public LoadAllAssetsASyncObject(MonoBehaviour monoBehaviour, UnityEngine.Object[] asset) : base(monoBehaviour)
		{
			ASyncObject = asset;
			Done();
		}
	}


}
