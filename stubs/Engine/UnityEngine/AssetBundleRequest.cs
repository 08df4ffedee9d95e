// Stands in for UnityEngine.AssetBundleRequest: the result of an asset bundle load, done at once.
namespace UnityEngine
{
    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get { return allAssets.Length > 0 ? allAssets[0] : null; } }
        public Object[] allAssets { get; private set; }

        internal AssetBundleRequest(Object[] all) { allAssets = all; isDone = true; progress = 1; }
    }
}
