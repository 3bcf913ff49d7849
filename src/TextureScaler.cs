using UnityEngine;

public class TextureScaler
{
	public TextureScaler()
	{
	}
	
	/// <summary>
	/// Returns a new texture and leaves src's pixels as they are, though src.filterMode changes.
	/// The result is not Applied, so the caller must call Apply before GPU use.
	/// </summary>
	public static Texture2D scaled(Texture2D src, int width, int height, FilterMode mode = FilterMode.Trilinear)
	{
		Rect texR = new Rect(0,0,width,height);
		_gpu_scale(src,width,height,mode);
		
		//Create new texture:
		Texture2D result = new Texture2D(width,height,TextureFormat.ARGB32,true);
		result.Resize(width, height);
		// ReadPixels copies from the active render target, so _gpu_scale must run first.
		result.ReadPixels(texR,0,0,true);
		// Frees the RTT that _gpu_scale left as the render target.
		RenderTexture rtt = RenderTexture.active;
		RenderTexture.active = null;
		Object.Destroy(rtt);
		return result;
	}
	
	public static void scale(Texture2D tex, int width, int height, FilterMode mode = FilterMode.Trilinear)
	{
		Rect texR = new Rect(0,0,width,height);
		_gpu_scale(tex,width,height,mode);
		
		// Update new texture
		tex.Resize(width, height);
		tex.ReadPixels(texR,0,0,true);
		RenderTexture rtt = RenderTexture.active;
		RenderTexture.active = null;
		Object.Destroy(rtt);
		// Uploads the read pixels and regenerates mipmaps.
		tex.Apply(true);
	}
	
	// Internal utility that renders the source texture into the RTT - the scaling method itself.
	static private void _gpu_scale(Texture2D src, int width, int height, FilterMode fmode)
	{
		//We need the source texture in VRAM because we render with it
		src.filterMode = fmode;
		// Apply(true) also rebuilds src's mipmaps, which trilinear filtering samples.
		src.Apply(true);	
		
		//Using RTT for best quality and performance
		RenderTexture rtt = new RenderTexture(width, height, 32);
		
		//Set the RTT in order to render to it
		Graphics.SetRenderTarget(rtt);
		
		//Setup 2D matrix in range 0..1, so nobody needs to care about sized
		GL.LoadPixelMatrix(0,1,1,0);

		//Then clear & draw the texture to fill the entire RTT.
		GL.Clear(true,true,new Color(0,0,0,0));
		Graphics.DrawTexture(new Rect(0,0,1,1),src);
	}

}
