// Stand-in for Unity's RuntimePlatform.
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor,
		OSXPlayer,
		/// <summary>
		/// WindowsEditor is 3 here; in Unity's enum it is 7.
		/// </summary>
		WindowsPlayer,
		WindowsEditor
	}
}
