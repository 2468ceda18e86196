/*
 * Singleton that holds the API, HTTP and Facebook components; on Start it calls Initialize on each
 * with this object's transform, then replaces the serialized fields with the instances those
 * classes return.
 */
using UnityEngine;

public class NetworkSystem : SingletonMonoBehaviour<NetworkSystem>
{
	[SerializeField]
	private ApiConnector apiConnector;
	public ApiConnector ApiConnector { get { return apiConnector; } }

	[SerializeField]
	private HttpConnector httpConnector;
	public HttpConnector HttpConnector { get { return httpConnector; } }

	[SerializeField]
	private FacebookManager facebookManager;
	public FacebookManager FacebookManager { get { return facebookManager; } }

	protected override void Awake()
	{
		base.Awake();
	}

	private void Start ()
	{
		ApiConnector.Initialize(transform);
		HttpConnector.Initialize(transform);
		FacebookManager.Initialize(transform);

		// From here on, the properties return these instances instead of the inspector-assigned
		// ones.
		apiConnector = ApiConnector.GetInstance();
		httpConnector = HttpConnector.GetInstance();
		facebookManager = FacebookManager.Instance;
	}
}
