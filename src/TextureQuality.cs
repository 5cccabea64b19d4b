/// <summary>
/// Texture set; the lower-cased name is the Resources sub-folder.
/// </summary>
public enum TextureQuality
{
	High,
	Low
}
