using UnityEngine;
using System.Runtime.InteropServices;

public class TextureScaler
{
	public TextureScaler() {}
	public static Texture2D scaled( Texture2D src, int width, int height, [Optional, DefaultParameterValue( FilterMode.Bilinear )] FilterMode mode )
	{
		Rect r = new Rect( 0, 0, width, height );
		// The GPU pass leaves its render texture bound as the active target, and the ReadPixels
		// below copies from it, so the draw must come first.
		_gpu_scale( src, width, height, mode );

		Texture2D result = new Texture2D( width, height, TextureFormat.ARGB32, true );
		result.Resize( width, height );
		result.ReadPixels( r, 0, 0, true );
		result.Apply( true );
		Object.Destroy( RenderTexture.active );
		RenderTexture.active = null;
		return result;
	}

	public static void scale( Texture2D tex, int width, int height,
		[Optional, DefaultParameterValue( FilterMode.Bilinear )] FilterMode mode )
	{
		Rect r = new Rect( 0, 0, width, height );
		_gpu_scale( tex, width, height, mode );

		tex.Resize( width, height );
		tex.ReadPixels( r, 0, 0, true );
		tex.Apply( true );
		Object.Destroy( RenderTexture.active );
		RenderTexture.active = null;
	}

	/// <summary>
	/// Draws src stretched over a new width x height render target in a 0..1 pixel matrix; the
	/// result is read back by the caller, which then destroys the target and unbinds it.
	/// </summary>
	private static void _gpu_scale( Texture2D src, int width, int height, FilterMode fmode )
	{
		src.filterMode = fmode;
		src.Apply( true );	
		RenderTexture rtt = new RenderTexture( width, height, 32 );
		Graphics.SetRenderTarget( rtt );

		GL.LoadPixelMatrix( 0, 1, 1, 0 );
		GL.Clear( true, true, new Color( 0, 0, 0, 0 ) );
		Graphics.DrawTexture( new Rect( 0, 0, 1, 1 ), src );
	} // _gpu_scale
} // TextureScaler
