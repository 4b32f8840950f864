// Stand-in for SimpleJSON: src only imports the namespace (MountBarScript, MountButtonScript) and calls none of it,
// so the namespace holds just its node type.
namespace SimpleJSON
{
	public class JSONNode
	{
	}
}
