/*
 * Runs the landing scene. On Awake it shows the splash texture and, if a target size is set, grows
 * the Mono heap by allocating and dropping one byte array up to that size, then forces a
 * collection. On Start it initializes billing, then either loads the race track scene or, on a
 * device with too little system memory, shows a warning popup first. The popup appears on at most
 * a set number of launches, counted across runs in PlayerPrefs. Dismissing it hides it and loads
 * the scene half a second later.
 */
using UnityEngine;
using System;

public class LandingSceneController : MonoBehaviour
{
    //Preload memory at the start to avoid device performance issues (Ex. Need to make new lightmaps and allocate all the memory (Can take a lot of time))
    public int preallocateMegabytes;


    /// <summary>
    /// List assets here that should be stored in the APK instead of the OBB.
    /// </summary>
    [Header("~ Android Expansion OBB Setup~ ")]
    [Tooltip("List assets here that should be in the APK instead of the OBB. This can ensure the OBB is as small as possible. \nNOTE: No streaming assets allowed, they will stop it from building, this includes streaming audio.")]
    public UnityEngine.Object[] APKResources;

    [Header("-= Screen =-")]
   
	[SerializeField]
	UITexture m_ScreenTexture;

	[SerializeField]
	Texture2D m_WorldScreen;

	[SerializeField]
	Texture2D m_ChinaScreen;

    #region Low End Device Popup Settings
    [Header("-= Low-end Device Warning =-")]

    [SerializeField]
    int m_MaxPopupDisplayCount;

    [SerializeField]
    [Tooltip("System ram won't be as big as the ram size on the spec sheet, because some is taken up with graphics memory")]
    int m_MinimumRamRequired;

    [SerializeField]
    GameObject m_PotatoPopup;

    #endregion

    public int raceTrackSceneIndex = 1;

    void Awake()
    {
		m_ScreenTexture.mainTexture = m_ChinaScreen;

        if (preallocateMegabytes > 0)
        {
            PreallocateMonoHeap();
        }
    }

    void PreallocateMonoHeap()
    {
        int currentUsage = (int)UnityEngine.Profiler.GetMonoHeapSize();

        // For example, 64 MB gives 67108864 bytes; with 20 MB already in use, 44 MB are allocated
        // below.
        int targetSize = preallocateMegabytes * 1024 * 1024;
        int bytesToAllocate = targetSize - currentUsage;

        if (bytesToAllocate > 0)
        {
            // The allocation alone forces the heap to grow; the logged resulting size shows how
            // far it actually grew.
            byte[] tempMemory = new byte[bytesToAllocate];

            //Clear the memory, the GC will have to do more work if we don't.
            tempMemory = null;

            int newMonoSize = (int)UnityEngine.Profiler.GetMonoHeapSize();

            Debug.Log("[LandingScene] Preallocating mono heap to Target Size: " + formatMegabytes(targetSize)
                + "\n Before:" + formatMegabytes(currentUsage)
                + "\n Delta:" + formatMegabytes(bytesToAllocate)
                + "\n Resulting: " + formatMegabytes(newMonoSize)
                + "\n Error:" + formatMegabytes(newMonoSize - targetSize)
                );

            GC.Collect();
        }
        else
        {
            Debug.LogWarning("[LandingScene] Skipped Preallocating mono heap to Target Size: " + formatMegabytes(targetSize) + " as it was already: " + formatMegabytes(currentUsage) + ". Preallocation size may need to be increased for this platform?");
        }
    }

    string formatMegabytes(int pBytes)
    {
        // For example, 1572864 bytes gives "1.50mb".
        return ((float)pBytes / 1024f / 1024f).ToString("f2") + "mb";
    }

    void Start()
    {
        MySDKCaller.Billing.Instance.InitializeApp();

        // GetInt returns 0 when the key has never been saved, so the first launch starts at 0.
        int lowEndDeviceCheckCount = PlayerPrefs.GetInt("LE_DEVICE_CHECK_COUNT");
        // The count rises only when the popup is shown, so with a maximum of 3 a low-memory device
        // sees it on three launches.
        if (lowEndDeviceCheckCount < m_MaxPopupDisplayCount)
        {
            // systemMemorySize is in megabytes, so m_MinimumRamRequired must be set in megabytes
            // too.
            if (SystemInfo.systemMemorySize < m_MinimumRamRequired)
            {
                lowEndDeviceCheckCount++;
                PlayerPrefs.SetInt("LE_DEVICE_CHECK_COUNT", lowEndDeviceCheckCount);

                m_PotatoPopup.SetActive(true);
                // Returning here leaves the scene load to OnPotatoDevicePopupDismissed.
                return;
            }
        }

        LoadNextLevel();
    }


    //Button Callback
    public void OnPotatoDevicePopupDismissed()
    {
        m_PotatoPopup.SetActive(false);

        // Invoke finds the method by its name string, so renaming LoadNextLevel stops the scene
        // from loading without any compile error.
        Invoke("LoadNextLevel", 0.5f);
    }

    void LoadNextLevel()
    {
        // This is a build-settings scene index, not a scene name.
        Application.LoadLevel(raceTrackSceneIndex);
    }
}
