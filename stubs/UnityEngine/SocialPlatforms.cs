// Stand-in for the Unity engine: UnityEngine.SocialPlatforms. The game only names the namespace.
namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
	}
}
