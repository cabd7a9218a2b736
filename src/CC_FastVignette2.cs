/*
 * Image effect that darkens frame edges: each rendered frame is copied through the shared material
 * with vignette center, sharpness and darkness packed into one vector.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Colorful/Fast Vignette 2")]
public class CC_FastVignette2 : CC_Base  {
	
	public Vector2 center = new Vector2(0.5f,0.5f);

	[Range(-100f, 100f)]
	public float  sharpness  = 10.0f;

	[Range(0f, 100f)]
	public float  darkness = 30.0f;

	// Called by camera to apply image effect
	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		// Sharpness is scaled by 0.01, so the slider range -100..100 reaches the shader as -1..1
		// (10 becomes 0.1), while darkness is passed unscaled.
		material.SetVector("_Data",new Vector4( center.x, center.y,  sharpness * 0.01f, darkness));
		
		Graphics.Blit (source, destination, material, 0);
	}
}
