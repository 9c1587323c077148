using UnityEngine;

/// <summary>
/// Luminosité depuis les options
/// </summary>
public class GammaCorrection : ImageEffectBase
{
	public static float GeneralRatio; // Appliquera à chaque caméra la même luminosité
	public bool			UseOwnSetting;
	public float		Ratio; // À mettre à jour au start du jeu
 
	void OnRenderImage(RenderTexture src, RenderTexture dst)
	{
		material.SetFloat("_Gamma", UseOwnSetting ? Ratio : GeneralRatio);
		Graphics.Blit(src, dst, material);
	}
}
