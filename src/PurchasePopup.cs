/*
 * Shows and hides a popup that sells the full-version unlock item and can also ask a reward server
 * for granted items. Opening and closing only move the popup vertically, and PlayerInput routes
 * button commands to the purchase, close and reward paths. A purchase goes through
 * PurchaseSystemMgr and ends in one of two static events, ItemPurchased or PurchaseFailed, which
 * Start subscribes to and OnDestroy removes. A reward request is signed, sent through the REST
 * helper, and its reply is handled in FlurryRewardResponse, which grants the first returned item
 * through the same success handler and also notifies the main menu scripts directly.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Purchase popup class for android purchase system.
/// </summary>
public class PurchasePopup : MonoBehaviour
{
    /// <summary>
    /// Base address of the reward request; the query string built in SendRequestToRewardServer is
    /// appended to it as is, with no separator added.
    /// </summary>
    private const string REWARD_SERVER_ADRESS = "http://www.reward-server.example/flrpro/FlurryReward.php?";
    private const string GAMEID = "10";
    /// <summary>
    /// Only used as the last part of the hashed text in SendRequestToRewardServer; the query string
    /// itself never contains it.
    /// </summary>
    private const string REWARD_SECRET = "REWARD_SECRET_PLACEHOLDER";

    public bool IsOpen{ get; set; }

    [SerializeField]
    private Transform m_flurryOfferButton;

    [SerializeField]
    private Transform m_flurryRewardButton;

    [SerializeField]
    private LocalizedTextMeshScript m_infoLine1;

    [SerializeField]
    private LocalizedTextMeshScript m_infoLine2;

    [SerializeField]
    private LocalizedTextMeshScript m_infoLine3;

    [SerializeField]
    private LocalizedTextMeshScript m_infoLine4;

    [SerializeField]
    private ButtonScript m_PurchaseButton;

    [SerializeField]
    private GameObject m_AppCircleText;

    /// <summary>
    /// True from a successful PurchaseItem call until ItemPurchased or PurchaseFailed arrives;
    /// while set, further "buy" input is ignored.
    /// </summary>
    private bool m_purchaseLoading = false;
    /// <summary>
    /// Mirrors whether the popup is open, so the debug unlock button in OnGUI appears only while
    /// the popup is shown.
    /// </summary>
    private bool m_showCheat = false;
    /// <summary>
    /// Update polls the reward server only while this is false; FlurryRewardResponse sets it back
    /// to true once an item arrives.
    /// </summary>
    private bool m_rewardReceived = true;
    /// <summary>
    /// Seconds until the next poll; the first poll waits this initial 5 seconds, and Update resets
    /// it to 10 after each poll.
    /// </summary>
    private float m_rewardCheckTimer = 5;
    private int m_rewardChecks = 0;

    /// <summary>
    /// Static, so one value is shared by every instance; its x and y are cast to int and used as
    /// width and height when the resolution is restored.
    /// </summary>
    internal static Vector2 m_OldRes = new Vector2();

    public void Start()
    {
        // Registers this popup on the Runner singleton so other code can reach it there.
        Runner.Instance.m_PurchasePopup = this;
        // These subscriptions are to static events, so they must stay paired with the removals in
        // OnDestroy, or the events would keep calling a destroyed popup.
        PurchaseSystemBase.ItemPurchased += PurchaseSystemBase_ItemPurchased;
        PurchaseSystemBase.PurchaseFailed += PurchaseSystemBase_PurchaseFailed;
        SettingsMenu.LanguageChange += LanguageChange;
        IsOpen = false;
        MoveButtonsOutIfNecessary();

        // Makes the purchase button send "buy", which is the string PlayerInput matches to start a
        // purchase.
        m_PurchaseButton.m_CallbackParameter = "buy";

        if (m_AppCircleText != null)
        {
            m_AppCircleText.active = false;
        }
    }

    private string GetUniqueDeviceId()
    {
        // Goes through Unity's Android Java bridge and calls a static Java method, so this only
        // works when running on an Android device.
        var jSystemInfo = new AndroidJavaObject("de.fenvatia.tools.SystemInfo");
        var sGetUniqueDeviceId = jSystemInfo.CallStatic<string>("GetUniqueDeviceId");
        return sGetUniqueDeviceId;
    }

    private void MoveButtonsOutIfNecessary()
    {
    }

    void OnDestroy()
    {
        PurchaseSystemBase.ItemPurchased -= PurchaseSystemBase_ItemPurchased;
        PurchaseSystemBase.PurchaseFailed -= PurchaseSystemBase_PurchaseFailed;
        SettingsMenu.LanguageChange -= LanguageChange;
    }

    private void LanguageChange()
    {
        // GetComponentsInChildren without the includeInactive flag only returns components on
        // active objects, so texts on inactive children are not reloaded here.
        LocalizedTextMeshScript[] localActiveText = gameObject.transform.GetComponentsInChildren<LocalizedTextMeshScript>();
        foreach (LocalizedTextMeshScript localText in localActiveText)
        {
            Debug.Log("setting new text for: " + localText.m_LocaIdent);
            localText.ReloadLoca();
        }
    }

    private void PurchaseSystemBase_PurchaseFailed()
    {
        // A failed purchase closes the popup and clears the loading flag so the player can try
        // "buy" again.
        Debug.Log("purchase of last item failed.");
        FadeOut();
        m_purchaseLoading = false;
    }

    void PurchaseSystemBase_ItemPurchased(PurchaseArgs purchaseArgs)
    {
        Debug.Log("item purchase success: " + purchaseArgs.m_PurchasedItem);
        // reset resolution, because it gets totally messed up on android device through purchase view
        Screen.SetResolution((int) m_OldRes.x, (int) m_OldRes.y, true);

        // The banner is looked up by name each time; if it is not in the scene, the step is simply
        // skipped.
        GameObject banner = GameObject.Find("AnchorButtonPurchaseBanner");
        if (banner != null)
        {
            banner.SetActiveRecursively(false);
        }
        // Records the purchased item as a statistic with value 1 and saves at once, so the unlock
        // persists even if the app closes right after.
        SingletonPlayer.Instance.Track(purchaseArgs.m_PurchasedItem, 1, true);
        SingletonPlayer.Instance.SaveStatistics();
        FadeOut();
        // Cleared last, after the popup is closed, which allows a new purchase to be started.
        m_purchaseLoading = false;
    }

    public void PlayerInput(string param)
    {
        switch (param)
        {
            case "buy":
                // Blocks a second purchase request while the first is still waiting for its result
                // event.
                if (!m_purchaseLoading)
                {
                    TryPurchaseFullContent();
                }
                break;
            case "purchaseback":
                FadeOut();
                break;
            case "getreward":
                SendRequestToRewardServer();
                break;
            // Any other string, including unknown commands, is ignored.
            default:
                break;
        }
    }

    private void TryPurchaseFullContent()
    {
        // init purchase with advanced purchase system...
        string superFunJourneyItemId = string.Empty;
        Debug.Log(PurchaseSystemMgr.m_ActivePurchaseWrapperType.ToString());

        // The item id comes from the active purchase system's config; PurchaseItem returns false
        // when no purchase can be started, and true means the result arrives later through the
        // static events.
        bool isPurchaseAvailable = PurchaseSystemMgr.GetPurchaseSystem().PurchaseItem(PurchaseSystemMgr.GetPurchaseSystem().GetConfig().GetFullVersionContentUnlockItemId(), 1);
        if (isPurchaseAvailable)
        {
            m_purchaseLoading = true;
        }
        else
        {
            // When no purchase can be started, the no-internet popup is shown instead and the
            // loading flag stays unset.
            Runner.Instance.m_NoInternetPopup.PlayInAnim();
        }
    }

    /// <summary>
    /// DEBUG: cheat to enable premium content without purchase
    /// </summary>
    void OnGUI()
    {
        // Shown only when cheats are enabled on the Runner and the popup is open; pressing it
        // fakes a success with source "cheat" through the normal success handler.
        if (Runner.CheatEnabled && m_showCheat && GUI.Button(new Rect(100, 100, 120, 60), "Unlock content"))
        {
            PurchaseSystemBase_ItemPurchased(new PurchaseArgs(PurchaseSystemMgr.GetPurchaseSystem().GetConfig().GetFullVersionContentUnlockItemId(), "cheat", 1));
        }
    }

    public void FadeIn()
    {
        m_showCheat = true;

        Vector3 localPos = transform.localPosition;
        // Opening is done by moving the popup to local y 0 instead of activating it, so the object
        // stays active and Update keeps running while closed.
        localPos.y = 0;
        transform.localPosition = localPos;
        IsOpen = true;
    }

    public void FadeOut()
    {
        m_showCheat = false;

        Vector3 localPos = transform.localPosition;
        // Closing moves it to local y 1000, off the visible area; calling this when already closed
        // changes nothing.
        localPos.y = 1000;
        transform.localPosition = localPos;
        IsOpen = false;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape always closes the popup, even when it is already closed.
            PlayerInput("purchaseback");
        }

        // incoming reward not received? try to query again
        if (!m_rewardReceived)
        {
            // Counts down only while a reward is pending; for example, 5 seconds after the flag
            // goes false the first poll fires, then one every 10 seconds.
            m_rewardCheckTimer -= Time.deltaTime;

            // try every 10 seconds to query flurry reward server for incoming reward
            if (m_rewardCheckTimer <= 0)
            {
                SendRequestToRewardServer();
                m_rewardCheckTimer = 10;
            }
        }
    }

    private void SendRequestToRewardServer()
    {
        // The signature is the SHA-1 hash of the device id, the timestamp and REWARD_SECRET joined
        // in that order; the same id and timestamp are also sent, in fields udid and timestamp,
        // along with gameid 10.
        uint timestamp = TimestampHelper.GetTimestamp(DateTime.UtcNow);
        string userId = GetUniqueDeviceId();
        string authSignature = EncryptionService.GetSHA1Hash(userId + timestamp + REWARD_SECRET);
        string dataContent = "udid=" + userId + "&gameid=" + GAMEID
                                                  + "&timestamp=" + timestamp
                                                  + "&signature=" + authSignature;

        // FlurryRewardResponse is passed as the async callback and the popup as the state object.
        IAsyncResult result = BeginGetFlurryAppCircleReward(dataContent, FlurryRewardResponse, this);

        if(result == null)
        {
            Debug.LogError("request was not sucessful!");
        }

        // When the request finished synchronously, the response handler is also called directly
        // here.
        if (result.CompletedSynchronously)
            FlurryRewardResponse(result);
    }

    private IAsyncResult BeginGetFlurryAppCircleReward(string userToken, AsyncCallback callback, object state)
    {
        // Sends a GET request whose reply is read as an ArrayList; the signed query string is
        // passed as userToken and appended to the base address.
        return DIContainer.GetRestWebRequest().DoRestRequest<ArrayList>(REWARD_SERVER_ADRESS + userToken, "GET", callback, state, null);
    }

    public void FlurryRewardResponse(IAsyncResult result)
    {
        Debug.Log("FlurryRewardResponse");
        ArrayList rewardItems = null;
        try
        {
            // Any exception while reading the reply is only logged and leaves rewardItems null,
            // which ends the method below.
            rewardItems = EndGetFlurryAppCircleReward(result);
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }

        if (rewardItems == null)
        {
            Debug.Log("FlurryRewardResponse is: null");
            return;
        }

        // An empty list changes nothing, so m_rewardReceived stays as it was and polling
        // continues; only the first item's string is used as the item id.
        if (rewardItems.Count > 0)
        {
            Debug.Log("player rewarded");
            m_rewardReceived = true;
            SingletonPlayer.Instance.Track((string)rewardItems[0], 1, true);
            SingletonPlayer.Instance.SaveStatistics();
            // Besides raising the static success path, the reward goes through this popup's own
            // handler, which tracks and saves the item again, restores the resolution and closes
            // the popup.
            PurchaseSystemBase.ItemPurchasedSuccess((string)rewardItems[0], (string)rewardItems[0], 1);
            PurchaseSystemBase_ItemPurchased(new PurchaseArgs((string)rewardItems[0], (string)rewardItems[0], 1));

            // Each main menu script is notified directly, and each is skipped when the Runner, the
            // main menu or that script is null.
            if (Runner.Instance != null && Runner.Instance.m_MainMenu != null)
            {
                if (Runner.Instance.m_MainMenu.m_GameModesScript != null)
                {
                    Runner.Instance.m_MainMenu.m_GameModesScript.PurchaseSystemBase_ItemPurchased(new PurchaseArgs((string)rewardItems[0], (string)rewardItems[0], 1));
                }
                if (Runner.Instance.m_MainMenu.m_StageMenuScript != null)
                {
                    Runner.Instance.m_MainMenu.m_StageMenuScript.PurchaseSystemBase_ItemPurchased(new PurchaseArgs((string)rewardItems[0], (string)rewardItems[0], 1));
                }
                if (Runner.Instance.m_MainMenu.m_StageSelectScript != null)
                {
                    Runner.Instance.m_MainMenu.m_StageSelectScript.PurchaseSystemBase_ItemPurchased(new PurchaseArgs((string)rewardItems[0], (string)rewardItems[0], 1));
                }
            }
        }
    }

    public ArrayList EndGetFlurryAppCircleReward(IAsyncResult result)
    {
        // Takes the parsed reply for this request from the REST helper's queue.
        var canceledItemList = DIContainer.GetRestWebRequest().GetFromQueue<ArrayList>(result);
        return canceledItemList;
    }
}
