// Stand-ins for the image effects the game puts on its cameras (Unity's standard assets and the camera filter
// pack): plain behaviours, since drawing belongs to the renderer, which is not here.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class BlurOptimized : MonoBehaviour
	{
	}
}
