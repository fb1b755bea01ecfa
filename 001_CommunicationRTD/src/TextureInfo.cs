/// <summary>
/// Where one picture sits in a packed texture: the material tiling (its size as a share of the
/// texture) and offset (its corner) to show it.
/// </summary>
[System.Serializable]
public class TextureInfo
{
	public float offset_x;
	public float offset_y;
	public float tiling_x;
	public float tiling_y;
}
