using UnityEngine;

/// <summary>
/// Saturation depuis les options
/// </summary>
public class SaturationCorrection : ImageEffectBase
{
	public static float GeneralRatio; // Appliquera à chaque caméra la même saturation
	public bool			UseOwnSetting;
	public float		Ratio; // À mettre à jour au start du jeu
 
	void OnRenderImage(RenderTexture src, RenderTexture dst)
	{
		material.SetFloat("_Saturation", UseOwnSetting ? Ratio : GeneralRatio);
		Graphics.Blit(src, dst, material);
	}
}
