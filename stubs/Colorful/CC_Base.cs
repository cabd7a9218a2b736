// Stand-in for Colorful (image effects on a camera): the effect base with its material, and the
// fast vignette with its darkness. Nothing is drawn; the values are held.
using UnityEngine;

public class CC_Base : MonoBehaviour
{
	Material effectMaterial;

	protected Material material
	{
		get
		{
			if (effectMaterial == null)
			{
				effectMaterial = new Material(Shader.Find("Hidden/" + GetType().Name));
			}
			return effectMaterial;
		}
	}
}

public class CC_FastVignette : CC_Base
{
	public float darkness = 30f;
}
