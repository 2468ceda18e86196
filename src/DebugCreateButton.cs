/*
 * Button handlers that read a prefab name from a Text label and ask the DebugSystem singleton to
 * create Prefabs/Debug/ plus that name, as a front or back debug prefab. They do nothing if the
 * singleton is missing.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugCreateButton : MonoBehaviour
{
    [SerializeField]
    private Text m_PrefabNameText;

    public string PrefabName
    {
        // The label is the only storage, so the name shown is the name used.
        get { return m_PrefabNameText.text; }
        set { m_PrefabNameText.text = value; }
    }
    
    public void CreateDebugFrontPrefab()
    {
		if (SingletonMonoBehaviour<DebugSystem>.Instance == null)
		{
			return;
		}

		SingletonMonoBehaviour<DebugSystem>.Instance.CreateDebugFrontPrefab("Prefabs/Debug/" + m_PrefabNameText.text);
    }

    public void CreateDebugBackPrefab()
    { 
		if (SingletonMonoBehaviour<DebugSystem>.Instance == null)
		{
			return;
		}

		SingletonMonoBehaviour<DebugSystem>.Instance.CreateDebugBackPrefab("Prefabs/Debug/" + m_PrefabNameText.text);
    }
}
