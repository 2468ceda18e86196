/*
 * Finds which prefabs use the sprites stored at a resource path. Start fills in a default type and
 * path when none is set, clears the result lists and starts the Process coroutine. Process loads
 * everything under Prefabs. For each GameObject, Exec reloads the target sprites and SearchAsset
 * counts the SpriteRenderer and Image components on it and its children whose sprite has the same
 * instance ID as one of them. Matching prefabs go to dependenciesObject, matched sprites go to
 * dependenciesAssets, and a report is built at the end. The unqualified Debug calls here bind to
 * the global Debug class, whose Log does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;

//! アセット依存解析ツール
public class AssetDependenceChecker : MonoBehaviour
{
    /// <summary>
    /// Picks which search Exec runs. Only MultipleSprite is handled; any other value makes every
    /// prefab count 0.
    /// </summary>
    [SerializeField]
    private AssetType assetType;

    /// <summary>
    /// Resource path whose sprites are searched for. An empty value at Start is replaced by the
    /// default.
    /// </summary>
    [SerializeField]
    private string targetAssetPath;

    [SerializeField]
    private List<Object> dependenciesAssets;    //!< 依存が確認されたアセット
    [SerializeField]
    private List<Object> dependenciesObject;    //!< 依存が確認されたGameObject

    //-----------------------------------------------------------------------
    /// <summary>
    /// 初期化
    /// </summary>
    private void Start()
    {
        // Start applies the default type and path only when no path was set by AddComponent
        // or the inspector.
        if (string.IsNullOrEmpty(targetAssetPath))
        {
            assetType = AssetType.MultipleSprite;
            targetAssetPath = "Graphics/Texture/UI/icon_atlas";
        }
        // Results are reset on each Start, which discards anything serialized into these lists.
        dependenciesAssets = new List<Object>();
        dependenciesObject = new List<Object>();

        StartCoroutine(Process());
    }

    //-----------------------------------------------------------------------
    /// <summary>
    /// 処理
    /// </summary>
    /// <returns>IEnumerator</returns>
    private IEnumerator Process()
    {
        Object[] objects = ReplacementResources.XLoadAll("Prefabs", false);
        Debug.Log("objects count:" + objects.Length);

        foreach (Object o in objects)
        {
            // The as cast gives null for assets that are not GameObjects, and Unity's bool test
            // then skips them.
            GameObject go = o as GameObject;

            if (go)
            {
                Debug.Log("---+ gameObject:" + go.name);
                int count = Exec(go);
                if (count > 0)
                {
                    dependenciesObject.Add(go);
                }
            }

            // The wait runs after every loaded object, GameObject or not, so 100 objects take at
            // least 50 seconds.
            yield return new WaitForSeconds(0.5F);
        }

        StringBuilder sb = new StringBuilder();
        sb.AppendLine("__dump__");
        sb.AppendLine("---+ Referenced Prefab List");
        foreach (Object prefab in dependenciesObject)
        {
            sb.AppendLine(prefab.name);
        }

        sb.AppendLine("---+ Referenced Asset List");
        foreach (Object asset in dependenciesAssets)
        {
            sb.AppendLine(asset.name);
        }

        Debug.Log(sb.ToString());
        Debug.Log("Program END");
    }

    //-----------------------------------------------------------------------
    /// <summary>
    /// 依存確認処理
    /// </summary>
    /// <param name="go">GameObject</param>
    /// <returns>結果</returns>
    private int Exec(GameObject go)
    {
        int count = 0;

        switch (assetType)
        {
            //! 複数スプライトシートの依存解析
            case AssetType.MultipleSprite:
                // The sprites are loaded again for every prefab, and each sprite is searched for
                // separately.
                Sprite[] sprites = ReplacementResources.XLoadAll<Sprite>(targetAssetPath, false);
                foreach (Sprite s in sprites)
                {
                    count += SearchAsset<SpriteRenderer>(go.transform, s);
                    count += SearchAsset<Image>(go.transform, s);
                }
                break;
        }

        return count;
    }

    //-----------------------------------------------------------------------
    /// <summary>
    /// アセット探索
    /// </summary>
    /// <returns>依存したアセット数</returns>
    /// <param name="t">Transform</param>
    /// <param name="asset">アセット</param>
    /// <typeparam name="T">任意の型</typeparam>
    private int SearchAsset<T>(Transform t, Object asset) where T : Component
    {
        int count = 0;
        // Both searches below use this lambda. It matches on instance ID and records the sprite in
        // dependenciesAssets once, using Contains to skip repeats.
        System.Func<T[], int> exec = (T[] args) =>
        {
            int result = 0;

            foreach (T arg in args)
            {
                // Stays 0 when the component has no sprite, so such components are compared with
                // 0.
                int assetId = 0;

                if (typeof(T) == typeof(SpriteRenderer))
                {
                    SpriteRenderer sr = arg as SpriteRenderer;
                    if (sr.sprite)
                    {
                        assetId = sr.sprite.GetInstanceID();
                    }
                }

                if (typeof(T) == typeof(Image))
                {
                    Image img = arg as Image;
                    if (img.sprite)
                    {
                        assetId = img.sprite.GetInstanceID();
                    }
                }

                if (assetId == asset.GetInstanceID())
                {
                    result++;
                    if (!dependenciesAssets.Contains(asset))
                    {
                        dependenciesAssets.Add(asset);
                    }
                }
            }

            return result;
        };

        count += exec.Invoke(t.GetComponents<T>());
        // GetComponentsInChildren also returns components on t itself, and by default it skips
        // inactive children.
        count += exec.Invoke(t.GetComponentsInChildren<T>());

        return count;
    }

    //-----------------------------------------------------------------------
    /// <summary>
    /// Add Component
    /// </summary>
    /// <param name="t">Transform</param>
    public static void AddComponent(Transform t, AssetType type, string assetPath)
    {
        // Fields set right after AddComponent are in place before Start runs. Start therefore
        // keeps this path and type instead of the defaults, unless assetPath is empty.
        AssetDependenceChecker adc = t.gameObject.AddComponent<AssetDependenceChecker>();
        adc.assetType = type;
        adc.targetAssetPath = assetPath;
    }
}
