/*
 * Singleton component whose TakeScreenshot accepts any object and does nothing.
 */
using UnityEngine;
using com.ootii.Messages;
using Generic = System.Collections.Generic;

public class UIPanelScreenShot : SingletonMonoBehaviour<UIPanelScreenShot>
{
    public void TakeScreenshot(object name)
    {
    }
}
