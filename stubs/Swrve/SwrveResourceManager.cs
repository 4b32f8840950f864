// Stand-in for Swrve's resource manager (Swrve.ResourceManager.SwrveResourceManager): there is no remote configuration here, so every attribute answers the default it is handed.
namespace Swrve.ResourceManager
{
	public class SwrveResourceManager
	{
		public T GetResourceAttribute<T>(string resourceId, string attributeName, T defaultValue)
		{
			return defaultValue;
		}
	}
}
