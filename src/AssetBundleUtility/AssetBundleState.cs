/*
 * States an asset bundle can be in: absent, loading, loaded, or failed.
 */
namespace AssetBundleUtility
{
    public enum AssetBundleState
    {
        NotExist,
        NowLoading,
        LoadCompleted,
        LoadError,
    }
}
