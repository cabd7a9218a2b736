// Stand-in for 2D Toolkit (tk2d): the camera anchor. Each frame it places its object at a point of
// the camera's view (a corner, an edge's middle or the centre) moved by an offset in pixels; as with a
// tk2d camera, that point is its local position, so an anchor under a moving parent moves with it.
using UnityEngine;

namespace tk2d
{
	public class tk2dCameraAnchor : MonoBehaviour
	{
		public tk2dBaseSprite.Anchor AnchorPoint = tk2dBaseSprite.Anchor.MiddleCenter;
		public Vector2 AnchorOffsetPixels = Vector2.zero;
		public Camera AnchorCamera;

		void LateUpdate()
		{
			Camera cam = AnchorCamera != null ? AnchorCamera : Camera.main;
			if (cam == null || Screen.height <= 0)
			{
				return;
			}

			float halfHeight = cam.orthographicSize;
			float halfWidth = halfHeight * Screen.width / Screen.height;
			float unitsPerPixel = 2f * halfHeight / Screen.height;

			int point = (int)AnchorPoint;
			float x = (point % 3 - 1) * halfWidth + AnchorOffsetPixels.x * unitsPerPixel;
			float y = (point / 3 - 1) * halfHeight + AnchorOffsetPixels.y * unitsPerPixel;

			transform.localPosition = new Vector3(x, y, transform.localPosition.z);
		}
	}
}
