/*
 * Groups the three textures a gauge draws with a meter type value.
 */
using UnityEngine;

[System.Serializable]
public class MeterAsset {
	public Texture background;
	public Texture bottom;
	public Texture bar;
	public MeterType type;
}
