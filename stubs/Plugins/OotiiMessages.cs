// Stand-in for the ootii message dispatcher plug-in. UIPanelScreenShot only names its namespace.
namespace com.ootii.Messages
{
	public static class MessageDispatcher
	{
	}
}
