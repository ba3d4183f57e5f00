/*
 * Renders a camera into a temporary RenderTexture and copies the pixels into a Texture2D. The
 * three public entry points each adjust something first: the blur effect, the camera's aspect and
 * clear flags, or a UI panel's activation. Each then calls DoCapture and afterwards restores or
 * switches off what it changed. Passing an existing texture reuses it and its size instead of
 * allocating a new one.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class ScreenCapture : SingletonMonoBehaviour< ScreenCapture >
{
    public BlurOptimized m_BlurEffect;

    public Texture2D CaptureScreenshot(Camera lCamera, int lSize, Texture2D lTexture, bool lBlur)
    {
        // Blur is on only for this render and is left disabled afterwards, whatever its state
        // before the call.
        m_BlurEffect.enabled = lBlur;
        lTexture = DoCapture(lCamera, lTexture, lSize, lSize);
        m_BlurEffect.enabled = false;
        return lTexture;
    }

    public Texture2D CaptureScreenshot(Camera lCamera, int lSize, float lAspect)
    {
        m_BlurEffect.enabled = false;
        float lOriginalAspect = lCamera.aspect;
        CameraClearFlags lFlags = lCamera.clearFlags;
        lCamera.aspect = lAspect;
        // ResetProjectionMatrix makes the camera rebuild its projection from the new aspect; the
        // same call after restoring rebuilds it from the restored aspect.
        lCamera.ResetProjectionMatrix();
        // Depth-only clearing leaves the colour buffer uncleared for this render; the original
        // flags are put back afterwards.
        lCamera.clearFlags = CameraClearFlags.Depth;
        Texture2D lTexture = DoCapture(lCamera, null, lSize, lSize);
        lCamera.aspect = lOriginalAspect;
        lCamera.clearFlags = lFlags;
        lCamera.ResetProjectionMatrix();
        return lTexture;
    }

    public Texture2D CaptureScreenshotUI(Camera lCamera, UIPanel lPanel, int lSize, Texture2D lTexture)
    {
        lPanel.gameObject.SetActive(true);

        // A newly activated object does not get Start until later, so these broadcasts run the
        // panel's Start, Update and LateUpdate handlers now, before the render.
        lPanel.BroadcastMessage("Start");
        lPanel.BroadcastMessage("Update");
        lPanel.BroadcastMessage("LateUpdate");

        lTexture = DoCapture(lCamera, lTexture, lSize, lSize);
        // The panel is always left inactive, even if it was active before the call.
        lPanel.gameObject.SetActive(false);

        return lTexture;
    }

    /// <summary>
    /// The camera object is activated for the render and returned to its previous active state.
    /// ReadPixels copies from RenderTexture.active, which is why the temporary target is made
    /// active and the previous one is restored only after the copy.
    /// </summary>
    private Texture2D DoCapture(Camera lCamera, Texture2D lTexture, int lWidth, int lHeight)
    {
        GameObject lObject = lCamera.gameObject;
        bool lActive = lObject.activeSelf;
        lObject.SetActive(true);

        if (lTexture == null)
        {
            lTexture = new Texture2D(lWidth, lHeight, TextureFormat.ARGB32, false);            
        }
        else
        {
            // A supplied texture decides the capture size, so the lWidth and lHeight passed in are
            // ignored in that case.
            lWidth = lTexture.width;
            lHeight = lTexture.height;
        }
        RenderTexture lRT = RenderTexture.GetTemporary(lWidth, lHeight, 24);
        lRT.DiscardContents(true, true);
        RenderTexture lOld = RenderTexture.active;

        lCamera.targetTexture = lRT;
        RenderTexture.active = lRT;
        lCamera.Render();

        lTexture.ReadPixels(new Rect(0, 0, lWidth, lHeight), 0, 0, false);
        lTexture.Apply();
        lTexture.name = "ScreenCapture";

        RenderTexture.active = lOld;
        lCamera.targetTexture = null;
        // The temporary texture goes back to the pool and targetTexture is cleared, so the camera
        // renders to the screen again.
        RenderTexture.ReleaseTemporary(lRT);

        lObject.SetActive(lActive);
        return lTexture;
    }
}
